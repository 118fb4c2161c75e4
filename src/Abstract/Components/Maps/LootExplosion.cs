/*
 * Turns a bundle of loot into a burst of on-screen items that fly to HUD targets, crediting the
 * loot as each one arrives. The static factories can report cash and hashcoin income to Mentor,
 * then start the SpawnItems coroutine through TaskManager. SpawnItems picks a sprite count per
 * loot type, spawns one LootItemDisplay per sprite, and waits until each sprite's collected
 * handler has removed it from this explosion's list. A static list of live sprites is shared by
 * every explosion and limits how many can exist at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex;
using SoltaVex.Services.Mentor;
using SoltaVex.ThirdParty.TaskManager;
using UnityEngine;

public sealed class LootExplosion
{
    private LootExplosion()
    {
        _spawnedItems = new List<LootItemDisplay>();
    }

    public static LootExplosion ExplodeCash(double amount, Vector2 worldPoint, bool sendMentorEvent, string source = "", string subsource = "",
        Action onExplosionComplete = null, Action onAllItemsCollected = null, bool isOffset = false)
    {
        return Explode(new LootSet(LootType.cash, amount), worldPoint, sendMentorEvent, source, subsource, onExplosionComplete,
            onAllItemsCollected, isOffset);
    }

    public static LootExplosion ExplodeHashcoins(double amount, Vector2 worldPoint, bool sendMentorEvent, string source = "", string subsource = "",
        Action onExplosionComplete = null, Action onAllItemsCollected = null, bool isOffset = false)
    {
        return Explode(new LootSet(LootType.hashcoins, amount), worldPoint, sendMentorEvent, source, subsource, onExplosionComplete,
            onAllItemsCollected, isOffset);
    }

    public static LootExplosion ExplodeCards(CardData cardData, double amount, Vector2 worldPoint, bool sendMentorEvent, string source = "",
        string subsource = "", Action onExplosionComplete = null, Action onAllItemsCollected = null, bool isOffset = false)
    {
        var lootCardData = new LootCardData(cardData, amount);
        return Explode(new LootSet(LootType.card, lootCardData), worldPoint, sendMentorEvent, source, subsource, onExplosionComplete,
            onAllItemsCollected, isOffset);
    }

    public static LootExplosion Explode(LootSet lootSet, Vector2 worldPoint, bool sendMentorEvent, string source = "", string subsource = "",
        Action onExplosionComplete = null, Action onAllItemsCollected = null, bool isOffset = false)
    {
        if (sendMentorEvent)
        {
            var currencyEvent = new ELRIRACurrencyEvent();
            // Each cash entry becomes its own cash-in event, while all hashcoin entries share one
            // currency event, which is sent after the loop even if it holds nothing.
            foreach (var pair in lootSet.loot)
            {
                if (pair.Key == LootType.cash)
                {
                    var cashInEvent = new ELRIRACashInEvent((double) pair.Value, source, subsource, string.Empty, string.Empty, 0);
                    Mentor.Instance.SendEvent(cashInEvent);
                }
                else if (pair.Key == LootType.hashcoins)
                {
                    currencyEvent.AddCurrencyIn(UserData.Currency.HashCoins, (double) pair.Value, source, subsource, string.Empty, string.Empty, string.Empty, 0, 0, string.Empty);
                }
            }
            Mentor.Instance.SendEvent(currencyEvent);
        }

        var lootExplosion = new LootExplosion();
        // The coroutine keeps running after this returns, so the caller gets the instance before
        // any item exists and can later call RecycleItemsNow on it.
        TaskManager.CreateTask(lootExplosion.SpawnItems(lootSet, worldPoint, isOffset, onExplosionComplete, onAllItemsCollected)).Start();
        return lootExplosion;
    }

    private IEnumerator SpawnItems(LootSet lootSet, Vector3 worldPoint, bool isOffset, Action onExplosionComplete, Action onAllItemsCollected)
    {
        var pairs = lootSet.loot;
        var totalDesiredSprites = lootSet.totalDesiredSpriteCount;
        var minSprites = pairs.Count;
        var maxSprites = Singleton<DataManager>.instance.lootConfigurationData.maxSingleExplosionSprites;
        var maxTotalSprites = Singleton<DataManager>.instance.lootConfigurationData.maxExplosionSprites;
        var actualExtraSprites = maxSprites - minSprites;
        var desiredExtraSprites = totalDesiredSprites - minSprites;
        // When there are no desired extras the ratio is 0 and each loot type gets exactly one
        // sprite.
        var actualVsDesiredRatio = desiredExtraSprites != 0 ? actualExtraSprites / desiredExtraSprites : 0;
        // Each type keeps one sprite and only its extras are scaled: with a cap of 20 and two
        // types each desiring 10, actual and desired extras are both 18, the ratio is 1, and each
        // type asks for 10 sprites.
        var countDictionary = pairs.Select(pair => new {pair, desiredSprites = (pair.Key.desiredSpriteCount - 1) * actualVsDesiredRatio + 1}).ToDictionary(x => x.pair, y => y.desiredSprites);
        var explodingSprites = new List<LootSprite>();
        foreach (var pair in countDictionary)
        {
            var lootType = pair.Key.Key;
            var amount = pair.Key.Value;
            var sprites = lootType.GetSprites(amount, pair.Value);
            explodingSprites.AddRange(sprites);
        }

        // A copy is iterated because collected handlers remove entries from explodingSprites, and
        // they can run during the yields below.
        foreach (var lootSprite in explodingSprites.ToList())
        {
            _lootSprites.Add(lootSprite);
            var collectedHandler = GetHandleSpriteCollectedHandler(lootSprite, explodingSprites, isOffset);
            // Declared before it is assigned so the callback can refer to its own display and drop
            // it from _spawnedItems.
            LootItemDisplay spawned = null;
            spawned = LootItemDisplay.SpawnLootItem(
                lootSprite.sprite, 
                worldPoint, 
                lootSprite.lootType.GetLootTarget(), 
                () =>
                {
                    _spawnedItems.Remove(spawned);
                    collectedHandler();
                });
            _spawnedItems.Add(spawned);
            // Spawning pauses while the live sprites of all explosions together reach
            // maxExplosionSprites, and resumes as others are collected.
            while (_lootSprites.Count >= maxTotalSprites)
                yield return null;
        }

        if (onExplosionComplete != null)
            onExplosionComplete();

        var totalSprites = explodingSprites.Count;
        var hasPlayedSound = false;
        // The loop polls once per frame until every handler has emptied the list, and plays the
        // collected sound once, after the first arrival; with no sprites it is skipped and
        // onAllItemsCollected fires at once.
        while (explodingSprites.Count > 0)
        {
            if (explodingSprites.Count < totalSprites && hasPlayedSound == false)
            {
                var sound = lootSet.GetCollectedSound();
                if (sound != null)
                    Singleton<AudioController>.instance.PlayOneShot(sound);
                hasPlayedSound = true;
            }
            yield return null;
        }

        if (onAllItemsCollected != null)
            onAllItemsCollected();
    }

    /// <summary>
    /// The callback credits the sprite's share, or removes an offset instead when isOffset is set,
    /// then frees room in the shared throttle list and removes the sprite from the list whose
    /// emptying ends SpawnItems.
    /// </summary>
    private Action GetHandleSpriteCollectedHandler(LootSprite lootSprite, List<LootSprite> currentExplosion, bool isOffset)
    {
        return () =>
        {
            if (isOffset)
            {
                lootSprite.lootType.RemoveOffset(lootSprite.amountOrData);
            }
            else
            {
                lootSprite.lootType.Give(lootSprite.amountOrData);
            }
            _lootSprites.Remove(lootSprite);
            currentExplosion.Remove(lootSprite);
        };
    }


    private void FixedUpdate()
    {
        
    }

    /// <summary>
    /// Lands every item still in flight: each one credits its loot before it is recycled. A copy is
    /// iterated because the collected callback removes the item from _spawnedItems.
    /// </summary>
    public void RecycleItemsNow()
    {
        if (_spawnedItems != null)
        {
            foreach (var spawnedItem in _spawnedItems.ToList())
            {
                if (spawnedItem != null)
                {
                    spawnedItem.InvokeOnCollected();
                    spawnedItem.gameObject.Recycle();
                }
            }
        }
    }

    private static List<LootSprite> _lootSprites = new List<LootSprite>();

    /// <summary>
    /// The query is deferred, so it reflects later changes, and enumerating it while sprites are
    /// added or removed throws InvalidOperationException.
    /// </summary>
    public static IEnumerable<LootSprite> GetItemsOfType(LootType lootType)
    {
        return _lootSprites.Where(x => x.lootType == lootType);
    }

    public static void CollectAllItems()
    {
    }

    /// <summary>
    /// This only empties the shared list, which lifts the spawn throttle; items already flying are
    /// not touched and still credit their loot.
    /// </summary>
    public static void DestroyAllItems()
    {
        _lootSprites.Clear();
    }

    private List<LootItemDisplay> _spawnedItems;
}
