/*
 * Splits a numeric loot amount into sprites taken from ranks of fixed value, filling the largest
 * ranks first. The counts are then scaled down to fit the limit the caller passes in. Each sprite
 * gets the floored even share of its rank's amount, and what flooring leaves is added to the last
 * sprite made so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class SpriteRankLootType : LootType
{
    private class RankDivvyInfo
    {
        public LootTypeSpriteRank rank;
        public double count;
        public double amountForRank;
    }
    
    [Serializable]
    public class LootTypeSpriteRank
    {
        [SerializeField]
        private Sprite _sprite;

        [SerializeField]
        [Tooltip("The value of this sprite - games are often exponential in growth, so this gets multiplied by lootFactor.")]
        private double _amount;

        public Sprite sprite
        {
            get
            {
                return _sprite;
            }
        }

        public double amount
        {
            get
            {
                return _amount;
            }
        }
    }

    [SerializeField]
    private List<LootTypeSpriteRank> _lootSpriteRanks;

    private List<LootTypeSpriteRank> _sortedSpriteRanks;

    public override LootSprite[] GetSprites(object amountOrData, double maxSpriteCount)
    {
        // sort the sprite ranks from high to low (we're iterating downwards)
        var amount = (double) amountOrData;

        // The sorted order is cached on the first call and rebuilt only while the cache is empty,
        // so later edits to _lootSpriteRanks are not seen.
        if (_sortedSpriteRanks == null || _sortedSpriteRanks.Count == 0)
        {
            _sortedSpriteRanks = _lootSpriteRanks.ToList();
            _sortedSpriteRanks.Sort((x, y) => Math.Sign(y.amount - x.amount));
        }

        var sprites = new List<LootSprite>();
        var divviedRanks = new List<RankDivvyInfo>();

        // figure out how many of each sprite we can get
        var totalSpriteCount = 0.0;
        var amountRemaining = amount;
        foreach (var rank in _sortedSpriteRanks)
        {
            // This is a greedy split: ranks 100, 10 and 1 with an amount of 257 give counts 2, 5
            // and 7, covering 200, 50 and 7 with nothing left over.
            var rankCount = Math.Floor(amountRemaining / rank.amount);
            var divviedAmount = rankCount * rank.amount;
            amountRemaining -= divviedAmount;
            divviedRanks.Add(new RankDivvyInfo() {rank = rank, count = rankCount, amountForRank = divviedAmount});
            totalSpriteCount += rankCount;
        }

        if (amountRemaining > 0)
        {
            // leave the rest to the lowest ranking sprite
            var lastRank = divviedRanks.LastOrDefault();
            // With no ranks at all, the leftover has no rank to go to and an empty array is
            // returned.
            if (lastRank != null)
            {
                lastRank.amountForRank += amountRemaining;
                amountRemaining -= amountRemaining;
            }
        }

        if (totalSpriteCount > maxSpriteCount)
        {
            // Counts shrink by one ratio and are floored: with a limit of 7, the 14 sprites above
            // become 1, 2 and 3, a total of 6.
            var countRatio = maxSpriteCount / totalSpriteCount;
            totalSpriteCount = 0;
            foreach (var divvyInfo in divviedRanks)
            {
                divvyInfo.count = Math.Floor(divvyInfo.count * countRatio);
                totalSpriteCount += divvyInfo.count;
            }
            if (totalSpriteCount == 0 && maxSpriteCount >= 1)
            {
                // keep at least one sprite so the amount has somewhere to go
                var firstRank = divviedRanks.FirstOrDefault(d => d.amountForRank > 0);
                if (firstRank != null)
                {
                    firstRank.count = 1;
                    totalSpriteCount = 1;
                }
            }
        }

        // an amount left over before any sprite exists goes with the next rank's sprites
        var amountCarried = 0.0;
        foreach (var divvyInfo in divviedRanks)
        {
            var amountRemainingForRank = divvyInfo.amountForRank + amountCarried;
            // In the example this gives 200, 25 and 2 per sprite, the last being 7 split over 3
            // sprites. A rank whose count is 0 adds no sprite, and its amount goes to the
            // remainder handling below.
            var amountPerSprite = Math.Floor(divvyInfo.amountForRank / divvyInfo.count);
            for (var i = 0; i < divvyInfo.count; i++)
            {
                amountRemainingForRank -= amountPerSprite;
                sprites.Add(new LootSprite(this, divvyInfo.rank.sprite, amountPerSprite));
            }
            // What flooring left goes to the last sprite made so far, here turning the last 2 into
            // 3 so the sprites total 257. It is carried to the next rank only while no sprite
            // exists yet.
            if (amountRemainingForRank > 0)
            {
                var lastSprite = sprites.LastOrDefault();
                if (lastSprite != null)
                {
                    lastSprite.amountOrData = (double) lastSprite.amountOrData + amountRemainingForRank;
                }
                amountCarried = lastSprite == null ? amountRemainingForRank : 0;
            }
        }
        
        return sprites.ToArray();
    }
}
