/*
 * Picks a random character of this asset's rarity for a crate slot and returns it as a new
 * CharacterCrateItemData. GenerateReward stores that pick in _lastGeneratedReward, and
 * GetRewardName, GetRewardIcon and RewardPlayer read it. RewardPlayer then clears it, so
 * GenerateReward must come first. The GetAvailable methods list candidates without picking one.
 */
using SoltaVex;
using SoltaVex.Services.Debugging;

using System;
using System.Collections.Generic;
using System.Linq;

[UnityEngine.CreateAssetMenu]
public class RandomCharacterCrateItemData : CrateItemDataBase
{
  [UnityEngine.SerializeField] private ItemRarity _rarity;
  private CharacterCrateItemData _lastGeneratedReward;

  public ItemRarity rarity
  {
    get { return _rarity; }
  }

  public override ItemRarity GetRarity()
  {
    return _rarity;
  }

  public override bool IsRarityEqualOrBetter(ItemRarity rarity)
  {
    return _rarity >= rarity;
  }

  public override CrateContentType GetCrateContentType()
  {
    return CrateContentType.Character;
  }

  /// <summary>
  /// Lists characters of this asset's _rarity that are still locked and that the user can unlock;
  /// the rarity argument is not read.
  /// </summary>
  public IList<CharacterData> GetAvailableUnlocks(ItemRarity rarity)
  {
    List<CharacterData> availableUnlocks = new List<CharacterData>();

    List<CharacterData> characterDatas = DataManager.instance.allCharacterDatas.ToList();
    for (int i = 0; i < characterDatas.Count; ++i)
    {
      bool isUnlocked = UserData.current.IsCharacterUnlocked(characterDatas[i]);
      if (characterDatas[i].characterRarity == _rarity && !isUnlocked && UserData.current.CanUnlockCharacter(characterDatas[i]))
      {
        availableUnlocks.Add(characterDatas[i]);
      }
    }

    return availableUnlocks;
  }

  /// <summary>
  /// Lists characters of this asset's _rarity that the user has already unlocked.
  /// </summary>
  public IList<CharacterData> GetAvailableCards(ItemRarity rarity)
  {
    List<CharacterData> availableCards = new List<CharacterData>();

    List<CharacterData> characterDatas = DataManager.instance.allCharacterDatas.ToList();
    for (int i = 0; i < characterDatas.Count; ++i)
    {
      if (characterDatas[i].characterRarity == _rarity && UserData.current.IsCharacterUnlocked(characterDatas[i]))
      {
        availableCards.Add(characterDatas[i]);
      }
    }

    return availableCards;
  }

  public override CrateItemDataBase GenerateReward()
  {
    List<CharacterData> availableUnlocks = new List<CharacterData>();

    List<CharacterData> characterDatas = DataManager.instance.allCharacterDatas.ToList();
    for (int i = 0; i < characterDatas.Count; ++i)
    {
      // The pool uses CanUnlockCharacter and the rarity only, without the separate
      // IsCharacterUnlocked check that GetAvailableUnlocks adds.
      if (UserData.current.CanUnlockCharacter(characterDatas[i]) && characterDatas[i].characterRarity == _rarity)
      {
        availableUnlocks.Add(characterDatas[i]);
      }
    }

    if (availableUnlocks.Count > 0)
    {
      CharacterCrateItemData characterReward = UnityEngine.ScriptableObject.CreateInstance<CharacterCrateItemData>();
      // The generated reward keeps this asset's quantity equations.
      characterReward.SetRewardQuantityEquations(_rewardQuantityMin, _rewardQuantityMax);

      // Integer Range excludes its maximum, so with 3 candidates the index is 0, 1 or 2, each
      // equally likely.
      characterReward.characterData = availableUnlocks[UnityEngine.Random.Range(0, availableUnlocks.Count)];
      _lastGeneratedReward = characterReward;
      return characterReward;
    }

    // With an empty pool, it returns null and leaves any earlier _lastGeneratedReward untouched.
    Debug.LogWarning("No available rewards in RandomCharacterCrateItemData");
    return null;
  }

  public override string GetRewardName()
  {
    if (_lastGeneratedReward != null)
    {
      return _lastGeneratedReward.GetRewardName();
    }

    throw new Exception("Tried to get reward name before generating reward");
  }

  public override UnityEngine.Sprite GetRewardIcon()
  {
    if (_lastGeneratedReward != null)
    {
      return _lastGeneratedReward.GetRewardIcon();
    }

    throw new Exception("Tried to get reward icon before generating reward");
  }

  public override void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0)
  {
    if (_lastGeneratedReward != null)
    {
      _lastGeneratedReward.RewardPlayer(quantity, source, subsource, itemType, itemName, itemAmount);
    }
    else
    {
      Debug.LogError("Tried rewarding player without generating reward! Call GenerateReward() first!");
    }

    // The field is cleared even when nothing was pending, so a generated character pays out at
    // most once. After this, the name and icon getters throw.
    _lastGeneratedReward = null;
  }
}
