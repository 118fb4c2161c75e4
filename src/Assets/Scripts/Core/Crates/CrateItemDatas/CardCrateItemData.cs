/*
 * Wraps a card as a crate reward. The card is the one set through the setter if there is one,
 * otherwise the one from the serialized asset reference. Rarity, character and business lookups
 * scan the DataManager lists for the entry whose upgrade card is this card, and return the first
 * match. Rewarding adds the card count to the current user's card collection.
 */
using UnityEngine;
using System.Collections.Generic;
using SoltaVex.Core;

[CreateAssetMenu]
public class CardCrateItemData : CrateItemDataBase, ICardCrateItem
{
    [WeakReference][SerializeField] private AssetReferenceCardData _cardAssetReference;
    private CardData _generatedCardData;

    public CardData card
    {
        // A card assigned through the setter takes priority, and assigning null makes the getter
        // fall back to the asset reference again.
        get { return _generatedCardData != null ? _generatedCardData : _cardAssetReference.asset; }
        set { _generatedCardData = value; }
    }

    public CharacterData GetCharacterData()
    {
        IEnumerable<CharacterData> characterDatas = DataManager.instance.allCharacterDatas;

        foreach( CharacterData data in characterDatas )
        {
            if( card == data.upgradeCardData )
            {
                return data;
            }
        }
        return null;
    }

    public BusinessData GetBusinessData()
    {
        IEnumerable<BusinessData> businessDatas = DataManager.instance.allBusinessDatas;

        foreach( BusinessData data in businessDatas )
        {
            if( card == data.upgradeCardData )
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Characters are searched before businesses, so a card that is the upgrade card of both takes
    /// the character's rarity. A card linked to neither gives ItemRarity.None.
    /// </summary>
    public override ItemRarity GetRarity()
    {
        IEnumerable<CharacterData> characterDatas = DataManager.instance.allCharacterDatas;

        foreach( CharacterData data in characterDatas )
        {
            if( card == data.upgradeCardData )
            {
                return data.characterRarity;
            }
        }

        IEnumerable<BusinessData> businessDatas = DataManager.instance.allBusinessDatas;

        foreach( BusinessData data in businessDatas )
        {
            if( card == data.upgradeCardData )
            {
                return data.businessRarity;
            }
        }

        return ItemRarity.None;
    }

    public override bool IsRarityEqualOrBetter (ItemRarity rarity)
    {
        // Compares enum values, so "better" means a higher underlying ItemRarity value.
        return GetRarity() >= rarity;
    }

    public override CrateContentType GetCrateContentType()
    {
        return CrateContentType.Card;
    }

    public override void RewardPlayer( double quantity, string source, string subSource, string itemType = "", string itemName = "", int itemAmount = 0 )
    {
        // The double quantity is cast to int, which truncates, so 2.9 grants 2 cards.
        UserData.current.cards.AddCards( card.cardType, (int)quantity, true, source, card.displayName, subSource, itemName, itemAmount);
    }

    public override CrateItemDataBase GenerateReward()
    {
        // Returns this same instance without a copy, so a card set through the setter stays on the
        // reward.
        return this;
    }

    public override string GetRewardName()
    {
        return card.displayName;
    }

    public override Sprite GetRewardIcon()
    {
        return card.icon;
    }

    public CardType GetCardType()
    {
        return card.cardType;
    }
}
