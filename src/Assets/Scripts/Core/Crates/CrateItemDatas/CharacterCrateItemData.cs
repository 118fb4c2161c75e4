/*
 * Wraps a character as a crate reward. The character is the one set through the setter if there is
 * one, otherwise the one from the serialized asset reference. Rarity, name and icon come from that
 * character, and rewarding hands the current user a newly built Character.
 */
using UnityEngine;
using SoltaVex.Core;

[CreateAssetMenu]
public class CharacterCrateItemData : CrateItemDataBase
{
    [WeakReference][SerializeField] private AssetReferenceCharacterData _characterAssetReference;
    private CharacterData _generatedCharacterData;

    public CharacterData characterData
    {
        get { return _generatedCharacterData != null ? _generatedCharacterData : _characterAssetReference.asset; }
        set { _generatedCharacterData = value; }
    }

    public override ItemRarity GetRarity()
    {
        return characterData.characterRarity;
    }

    public override bool IsRarityEqualOrBetter (ItemRarity rarity)
    {
        // Uses the same comparison as GetRarity, based on the order of the ItemRarity enum.
        return characterData.characterRarity >= rarity;
    }

    public override CrateContentType GetCrateContentType()
    {
        return CrateContentType.Character;
    }

    public override CrateItemDataBase GenerateReward()
    {
        return this;
    }

    public override void RewardPlayer( double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0 )
    {
        // Each call passes AddCharacter a newly constructed Character.
        Character character = new Character( characterData );
        UserData.current.AddCharacter( character, true );
    }

    public override string GetRewardName()
    {
        return characterData.displayName;
    }

    public override Sprite GetRewardIcon()
    {
        return characterData.largeSprite;
    }
}
