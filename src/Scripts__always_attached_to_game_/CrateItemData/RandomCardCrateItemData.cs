/*
 * Picks one upgrade card at random for a crate slot, weighting each candidate by how far its
 * owner's level sits from the average. GenerateReward collects weights from the current user's
 * characters and purchased businesses of this asset's rarity, makes a weighted pick, and stores a
 * new CardCrateItemData in _lastGeneratedReward. The name, icon, card type and displayName members
 * read that stored reward. RewardPlayer forwards the payout to it and then clears it, so
 * GenerateReward must run first each time. The two GetAvailable methods build the same kind of
 * weight table without picking.
 */
using SoltaVex;
using SoltaVex.Services.Debugging;

using System;
using System.Collections.Generic;
using System.Linq;

[UnityEngine.CreateAssetMenu]
public class RandomCardCrateItemData : CrateItemDataBase, ICardCrateItem
{
  [UnityEngine.SerializeField] private ItemRarity _rarity;
  [UnityEngine.SerializeField] private bool _includeBusinessCards;
  [UnityEngine.SerializeField] private bool _includeCharacterCards;
  /// <summary>
  /// Holds the result of the latest successful GenerateReward, and RewardPlayer sets it back to
  /// null. NonSerialized keeps Unity from saving it into the asset.
  /// </summary>
  [NonSerialized] private CardCrateItemData _lastGeneratedReward;

  public ItemRarity rarity
  {
    get { return _rarity; }
  }

  public bool includeBusinessCards
  {
    get { return _includeBusinessCards; }
  }

  public bool includeCharacterCards
  {
    get { return _includeCharacterCards; }
  }

  /// <summary>
  /// Returns an empty string when no reward is pending, instead of throwing as GetRewardName does.
  /// </summary>
  public string displayName
  {
    get { return _lastGeneratedReward != null ? _lastGeneratedReward.card.displayName : string.Empty; }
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
    return CrateContentType.Card;
  }

  /// <summary>
  /// Builds a weight table for character upgrade cards. Characters are filtered by the rarity
  /// argument, while the curve settings come from this asset's _rarity. The table is empty when
  /// character cards are excluded.
  /// </summary>
  public Dictionary<CardData, float> GetAvailableCharacterCards(ItemRarity rarity)
  {
    Dictionary<CardData, float> cardToWeight = new Dictionary<CardData, float>();
    RandomCardWeighting randomCardWeighting = DataManager.instance.coreConfigurationData.GetRandomCardWeighting(_rarity);

    if (this._includeCharacterCards)
    {
      // The average covers every character the user has, not only those of the matching rarity, so
      // each weight measures distance from the whole roster.
      float averageCharacterLevel = (float)UserData.current.characters.Cast<Character>().Average(character => character.level);
      List<Character> characters = UserData.current.characters.ToList();
      for (int i = 0; i < characters.Count; ++i)
      {
        if (characters[i].characterData.characterRarity == rarity)
        {
          // Only one of the two distances can be positive. For example, an average of 5 and a
          // level of 7 give an above distance of 2 and a below distance of 0.
          float levelAbove = UnityEngine.Mathf.Max(characters[i].level - averageCharacterLevel, 0);
          levelAbove = UnityEngine.Mathf.Pow(levelAbove / randomCardWeighting.aboveRampRate, randomCardWeighting.curveDegree);
          float levelBelow = UnityEngine.Mathf.Max(averageCharacterLevel - characters[i].level, 0);
          levelBelow = UnityEngine.Mathf.Pow(levelBelow / randomCardWeighting.belowRampRate, randomCardWeighting.curveDegree);
          // Worked example: an above distance of 2, aboveRampRate 2 and curveDegree 2 give (2/2)^2
          // = 1, so weight = baseWeight - aboveWeight. A level-3 character gives a below distance
          // of 2 and weight = baseWeight + belowWeight.
          float weight = randomCardWeighting.baseWeight - levelAbove * randomCardWeighting.aboveWeight + levelBelow * randomCardWeighting.belowWeight;

          CardData card = characters[i].characterData.upgradeCardData;
          // When several characters share one upgrade card, only the first weight computed is
          // kept.
          if (!cardToWeight.ContainsKey(card))
          {
            cardToWeight.Add(card, weight);
          }
        }
      }
    }

    return cardToWeight;
  }

  /// <summary>
  /// Applies the same weighting to businesses, keyed by BusinessData instead of by card. Only
  /// purchased businesses whose rarity equals this asset's _rarity are included; the rarity
  /// argument is not read.
  /// </summary>
  public Dictionary<BusinessData, double> GetAvailableBusinessCards(ItemRarity rarity)
  {
    Dictionary<BusinessData, double> cardToWeight = new Dictionary<BusinessData, double>();
    RandomCardWeighting randomCardWeighting = DataManager.instance.coreConfigurationData.GetRandomCardWeighting(_rarity);

    if (this._includeBusinessCards)
    {
      // This average covers purchased businesses only and uses their card upgrade level.
      float averageBusinessLevel = (float)UserData.current.businesses.Where((business) => business.purchased).Select((business) => business.cardUpgradeLevel).Average();
      List<Business> businesses = UserData.current.businesses.ToList();
      for (int i = 0; i < businesses.Count; ++i)
      {
        if (businesses[i].purchased && businesses[i].businessData.businessRarity == _rarity)
        {
          float levelAbove = UnityEngine.Mathf.Max(businesses[i].cardUpgradeLevel - averageBusinessLevel, 0);
          levelAbove = UnityEngine.Mathf.Pow(levelAbove / randomCardWeighting.aboveRampRate, randomCardWeighting.curveDegree);
          float levelBelow = UnityEngine.Mathf.Max(averageBusinessLevel - businesses[i].cardUpgradeLevel, 0);
          levelBelow = UnityEngine.Mathf.Pow(levelBelow / randomCardWeighting.belowRampRate, randomCardWeighting.curveDegree);
          float weight = randomCardWeighting.baseWeight - levelAbove * randomCardWeighting.aboveWeight + levelBelow * randomCardWeighting.belowWeight;

          if (!cardToWeight.ContainsKey(businesses[i].businessData))
          {
            cardToWeight.Add(businesses[i].businessData, weight);
          }
        }
      }
    }

    return cardToWeight;
  }

  /// <summary>
  /// Repeats the character and business weighting into one CardData table, with both filtered by
  /// _rarity, and then makes a cumulative weighted pick.
  /// </summary>
  public override CrateItemDataBase GenerateReward()
  {
    Dictionary<CardData, float> cardToWeight = new Dictionary<CardData, float>();
    RandomCardWeighting randomCardWeighting = DataManager.instance.coreConfigurationData.GetRandomCardWeighting(_rarity);

    if (this._includeCharacterCards)
    {
      float averageCharacterLevel = (float)UserData.current.characters.Cast<Character>().Average(character => character.level);
      List<Character> characters = UserData.current.characters.ToList();
      for (int i = 0; i < characters.Count; ++i)
      {
        if (characters[i].characterData.characterRarity == _rarity)
        {
          float levelAbove = UnityEngine.Mathf.Max(characters[i].level - averageCharacterLevel, 0);
          levelAbove = UnityEngine.Mathf.Pow(levelAbove / randomCardWeighting.aboveRampRate, randomCardWeighting.curveDegree);
          float levelBelow = UnityEngine.Mathf.Max(averageCharacterLevel - characters[i].level, 0);
          levelBelow = UnityEngine.Mathf.Pow(levelBelow / randomCardWeighting.belowRampRate, randomCardWeighting.curveDegree);
          float weight = randomCardWeighting.baseWeight - levelAbove * randomCardWeighting.aboveWeight + levelBelow * randomCardWeighting.belowWeight;

          CardData card = characters[i].characterData.upgradeCardData;
          if (!cardToWeight.ContainsKey(card))
          {
            cardToWeight.Add(card, weight);
          }
        }
      }
    }

    if (this._includeBusinessCards)
    {
      float averageBusinessLevel = (float)UserData.current.businesses.Where((business) => business.purchased).Select((business) => business.cardUpgradeLevel).Average();
      List<Business> businesses = UserData.current.businesses.ToList();
      for (int i = 0; i < businesses.Count; ++i)
      {
        if (businesses[i].purchased && businesses[i].businessData.businessRarity == _rarity)
        {
          float levelAbove = UnityEngine.Mathf.Max(businesses[i].cardUpgradeLevel - averageBusinessLevel, 0);
          levelAbove = UnityEngine.Mathf.Pow(levelAbove / randomCardWeighting.aboveRampRate, randomCardWeighting.curveDegree);
          float levelBelow = UnityEngine.Mathf.Max(averageBusinessLevel - businesses[i].cardUpgradeLevel, 0);
          levelBelow = UnityEngine.Mathf.Pow(levelBelow / randomCardWeighting.belowRampRate, randomCardWeighting.curveDegree);
          float weight = randomCardWeighting.baseWeight - levelAbove * randomCardWeighting.aboveWeight + levelBelow * randomCardWeighting.belowWeight;

          // Businesses contribute their upgrade card, and a card that is already present keeps its
          // earlier weight.
          CardData card = businesses[i].businessData.upgradeCardData;
          if (!cardToWeight.ContainsKey(card))
          {
            cardToWeight.Add(card, weight);
          }
        }
      }
    }

    // With no candidates, control falls through to the warning and returns null, and any earlier
    // _lastGeneratedReward stays in place.
    if (cardToWeight.Count > 0)
    {
      CardCrateItemData cardReward = UnityEngine.ScriptableObject.CreateInstance<CardCrateItemData>();
      // The generated reward carries over this asset's quantity equations, so the payout range is
      // unchanged.
      cardReward.SetRewardQuantityEquations(_rewardQuantityMin, _rewardQuantityMax);

      float totalWeight = cardToWeight.Values.Cast<float>().Select((weight) => weight).Sum();
      float diceRoll = UnityEngine.Random.Range(0f, totalWeight);

      // Cumulative walk: with weights 2, 3 and 5 (total 10) and a roll of 4.2, the running sums
      // are 2 and then 5. The sum 5 is the first to reach 4.2, so the second card is chosen.
      float weightedValue = 0;
      foreach (KeyValuePair<CardData, float> pair in cardToWeight)
      {
        weightedValue += pair.Value;
        if (weightedValue >= diceRoll)
        {
          cardReward.card = pair.Key;
          _lastGeneratedReward = cardReward;
          return cardReward;
        }
      }

      // Reached only when no running sum reaches the roll. It returns null without setting
      // _lastGeneratedReward.
      Debug.LogWarning("Dieroll was not matched in RandomCardCrateItemData");
      return null;
    }

    Debug.LogWarning("No available rewards in RandomCardCrateItemData");
    return null;
  }

  /// <summary>
  /// Delegates the payout to the generated card reward. Without a prior GenerateReward, it only
  /// logs an error.
  /// </summary>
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

    // The field is cleared even in the error branch, so one generated reward pays out at most
    // once. After this, the name, icon and card type getters throw.
    _lastGeneratedReward = null;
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

  /// <summary>
  /// Reads the card type of the pending reward and throws when none is pending.
  /// </summary>
  public CardType GetCardType()
  {
    if (_lastGeneratedReward != null)
    {
      return _lastGeneratedReward.card.cardType;
    }

    throw new Exception("Tried getting card type of random card before generating reward or after rewarding player!");
  }
}
