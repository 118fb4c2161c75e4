/*
 * Loot type for cards: Give casts the data to LootCardData and adds its amount of that card type
 * to the user's cards, and the loot appears as one sprite with no collection sound.
 */
using System;
using UnityEngine;

public class CardLootType : LootType
{
    public override void Give(object amountOrData)
    {
        var data = (LootCardData) amountOrData;
        UserData.current.cards.AddCards(data.cardData.cardType, (int) data.amount, false);
    }

    public override void RemoveOffset(object amountOrData)
    {
        throw new NotImplementedException();
    }

    public override AudioClip GetCollectedSound()
    {
        return null;
    }

    public override LootSprite[] GetSprites(object amountOrData, double maxSpriteCount)
    {
        return new [] { new LootSprite(this, displaySprite, amountOrData) };
    }
}
