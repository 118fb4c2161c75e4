/*
 * Store configuration asset that groups display assets per crate type, time-skip, liquor and
 * hash-coin card lists, and the cost equation and currency for each card rarity. The crate getters
 * map a CrateType onto one of five asset groups, falling back to the low crate. Card costs come
 * from evaluating the rarity's equation with the player's purchase count for that card. Several
 * lookups go through Singleton<DataManager>.instance.storeConfigurationData instead of this
 * instance's fields, so their results follow whichever asset DataManager holds.
 */
using System;
using UnityEngine;
using SoltaVex;
using SoltaVex.ThirdParty.TypeReferences;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Settings/Store")]
public class StoreConfigurationData : ScriptableObject
{
    /// <summary>
    /// Each crate group holds a panel backing sprite, a background color and a text color, selected
    /// by the three GetTrunk methods below.
    /// </summary>
    [SerializeField, Header("Low Crate")]
    private Sprite _lowTrunkPanelBacking;
    [SerializeField]
    private Color _lowTrunkBackgroundColor;
    [SerializeField]
    private Color _lowTrunkTextColor;

    [SerializeField, Header("Mid Crate")]
    private Sprite _midTrunkPanelBacking;
    [SerializeField]
    private Color _midTrunkBackgroundColor;
    [SerializeField]
    private Color _midTrunkTextColor;

    [SerializeField, Header("High Crate")]
    private Sprite _highTrunkPanelBacking;
    [SerializeField]
    private Color _highTrunkBackgroundColor;
    [SerializeField]
    private Color _highTrunkTextColor;

    [Header("Legendary Crate")]
    [SerializeField]
    private Sprite _legendaryTrunkPanelBacking;
    [SerializeField]
    private Color _legendaryTrunkBackgroundColor;
    [SerializeField]
    private Color _legendaryTrunkTextColor;

    /// <summary>
    /// The timer interval is also read through DataManager by NotificationConfigurationData to time
    /// the "TimerTrunk" notification.
    /// </summary>
    [SerializeField, Header("Timer Crate")]
    private float _timerTrunkIntervalSeconds;
    [SerializeField]
    private Sprite _timerTrunkPanelBacking;
    [SerializeField]
    private Color _timerTrunkBackgroundColor;
    [SerializeField]
    private Color _timerTrunkTextColor;

    [SerializeField, Header("Default Crate Assets")]
    private Sprite[] _epicCrateHeadSprites;
    [SerializeField, Header("Time Skip Card")]
    private List<TimeSkipCardData> _timeSkipList;

    [Header("Liquor Card")]
    [SerializeField]
    private List<StoreLiquorCardData> _liquorCardList;

    [SerializeField]
    private Sprite _smallLiquorImage;
    [SerializeField]
    private Sprite _mediumLiquorImage;
    [SerializeField]
    private Sprite _largeLiquorImage;

    [SerializeField, Header("Hash Coins Cards")]
    private string _hashCoinsAbTestName;
    [SerializeField]
    private List<HashCoinsCardData> _hashCoinsCardList;
    /// <summary>
    /// Prefabs for the hash-coin cards, keyed by a concrete HashCoinsCardData subclass and looked
    /// up by GetHashCoinCardPrefabForType.
    /// </summary>
    [SerializeField]
    private List<HashCoinDisplayPrefab> _hashCoinCardPrefabs;

    [SerializeField, Header("Card Costs")]
    private double _cardResetIntervalSeconds;

    /// <summary>
    /// The "numberPurchased" parameter named in each cost attribute is the key GetCostForCard puts
    /// in its dictionary, so the two names must match.
    /// </summary>
    [EconomyDisplay("commonCardCost", "numberPurchased")]
    [SerializeField]
    private EconomyEquation _commonCardCost;

    [SerializeField]
    private UserData.Currency _commonCardCurrency;

    [EconomyDisplay("rareCardCost", "numberPurchased")]
    [SerializeField]
    private EconomyEquation _rareCardCost;

    [SerializeField]
    private UserData.Currency _rareCardCurrency;

    [EconomyDisplay("epicCardCost", "numberPurchased")]
    [SerializeField]
    private EconomyEquation _epicCardCost;

    [SerializeField]
    private UserData.Currency _epicCardCurrency;

    [EconomyDisplay("legendaryCardCost", "numberPurchased")]
    [SerializeField]
    private EconomyEquation _legendaryCardCost;

    [SerializeField]
    private UserData.Currency _legendaryCardCurrency;

    public Sprite lowTrunkPanelBacking { get { return _lowTrunkPanelBacking; } }
    public Color lowTrunkBackgroundColor { get { return _lowTrunkBackgroundColor; } }
    public Color lowTrunkTextColor { get { return _lowTrunkTextColor; } }

    public Sprite midTrunkPanelBacking { get { return _midTrunkPanelBacking; } }
    public Color midTrunkBackgroundColor { get { return _midTrunkBackgroundColor; } }
    public Color midTrunkTextColor { get { return _midTrunkTextColor; } }

    public Sprite highTrunkPanelBacking { get { return _highTrunkPanelBacking; } }
    public Color highTrunkBackgroundColor { get { return _highTrunkBackgroundColor; } }
    public Color highTrunkTextColor { get { return _highTrunkTextColor; } }

    public Sprite legendaryTrunkPanelBacking { get { return _legendaryTrunkPanelBacking; } }
    public Color legendaryTrunkBackgroundColor { get { return _legendaryTrunkBackgroundColor; } }
    public Color legendaryTrunkTextColor { get { return _legendaryTrunkTextColor; } }

    public float timerTrunkIntervalSeconds { get { return _timerTrunkIntervalSeconds; } }
    public Sprite timerTrunkPanelBacking { get { return _timerTrunkPanelBacking; } }
    public Color timerTrunkBackgroundColor { get { return _timerTrunkBackgroundColor; } }
    public Color timerTrunkTextColor { get { return _timerTrunkTextColor; } }

    /// <summary>
    /// An index outside 0..Length-1, including a negative one, returns null instead of throwing.
    /// </summary>
    public Sprite GetEpicHeadSprite(int index)
    {
        if(index >= 0 && index < _epicCrateHeadSprites.Length)
        {
            return _epicCrateHeadSprites[index];
        }

        return null;
    }

    public List<TimeSkipCardData> timeSkipList { get { return _timeSkipList; } }
    public List<StoreLiquorCardData> liquorCardList { get { return _liquorCardList; } }

    public Sprite smallLiquorImage { get { return _smallLiquorImage; } }
    public Sprite mediumLiquorImage { get { return _mediumLiquorImage; } }
    public Sprite largeLiquorImage { get { return _largeLiquorImage; } }

    public string hashCoinsAbTestName { get { return _hashCoinsAbTestName; } }
    public List<HashCoinsCardData> hashCoinsCardList { get { return _hashCoinsCardList; } }

    public double cardResetIntervalSeconds { get { return _cardResetIntervalSeconds; } }
    public EconomyEquation commonCardCost { get { return _commonCardCost; } }
    public UserData.Currency commonCardCurrency { get { return _commonCardCurrency; } }
    public EconomyEquation rareCardCost { get { return _rareCardCost; } }
    public UserData.Currency rareCardCurrency { get { return _rareCardCurrency; } }
    public EconomyEquation epicCardCost { get { return _epicCardCost; } }
    public UserData.Currency epicCardCurrency { get { return _epicCardCurrency; } }
    public EconomyEquation legendaryCardCost { get { return _legendaryCardCost; } }
    public UserData.Currency legendaryCardCurrency { get { return _legendaryCardCurrency; } }

    /// <summary>
    /// Cash crates share the timer crate's backing, and any crate type not listed falls back to the
    /// low crate.
    /// </summary>
    public Sprite GetTrunkPanelBackingFromTrunkType(CrateType crateType)
    {
        switch (crateType)
        {
            case CrateType.StoreBronze:
                return _lowTrunkPanelBacking;
            case CrateType.StoreSilver:
                return _midTrunkPanelBacking;
            case CrateType.StoreGold:
                return _highTrunkPanelBacking;
            case CrateType.StoreLegendary:
                return _legendaryTrunkPanelBacking;
            case CrateType.Timer:
                return _timerTrunkPanelBacking;
            case CrateType.Cash:
                return _timerTrunkPanelBacking;
            default:
                return _lowTrunkPanelBacking;
        }
    }

    /// <summary>
    /// Uses the same mapping as the panel backing: Cash uses the timer color, and unlisted types
    /// get the low crate color.
    /// </summary>
    public Color GetTrunkBackgoundColorFromTrunkType(CrateType crateType)
    {
        switch (crateType)
        {
            case CrateType.StoreBronze:
                return _lowTrunkBackgroundColor;
            case CrateType.StoreSilver:
                return _midTrunkBackgroundColor;
            case CrateType.StoreGold:
                return _highTrunkBackgroundColor;
            case CrateType.StoreLegendary:
                return _legendaryTrunkBackgroundColor;
            case CrateType.Timer:
                return _timerTrunkBackgroundColor;
            case CrateType.Cash:
                return _timerTrunkBackgroundColor;
            default:
                return _lowTrunkBackgroundColor;
        }
    }

    /// <summary>
    /// Text colors follow the same mapping again, so a new crate type has to be added to all three
    /// switches to stay consistent.
    /// </summary>
    public Color GetTrunkTextColorFromTrunkType(CrateType crateType)
    {
        switch (crateType)
        {
            case CrateType.StoreBronze:
                return _lowTrunkTextColor;
            case CrateType.StoreSilver:
                return _midTrunkTextColor;
            case CrateType.StoreGold:
                return _highTrunkTextColor;
            case CrateType.StoreLegendary:
                return _legendaryTrunkTextColor;
            case CrateType.Timer:
                return _timerTrunkTextColor;
            case CrateType.Cash:
                return _timerTrunkTextColor;
            default:
                return _lowTrunkTextColor;
        }
    }

    /// <summary>
    /// Any value other than Small, Medium or Large gives the small image.
    /// </summary>
    public Sprite GetLiquorImageFromLiquorImageType(LiquorImageType liquorImageType)
    {
        switch (liquorImageType)
        {
             case LiquorImageType.Small:
                 return _smallLiquorImage;
            case LiquorImageType.Medium:
                 return _mediumLiquorImage;     
            case LiquorImageType.Large:
                 return _largeLiquorImage;
             default:
                 return _smallLiquorImage;
        }
    }

    /// <summary>
    /// Each rarity's currency is read from DataManager's store configuration, not from this
    /// instance, and any rarity other than the four listed, such as None, gives Currency.None.
    /// </summary>
    public UserData.Currency GetCurrencyForCardRarity(ItemRarity rarity)
    {
        if(rarity == ItemRarity.Common)
        {
            return Singleton<DataManager>.instance.storeConfigurationData.commonCardCurrency;
        }
        else if (rarity == ItemRarity.Rare)
        {
            return Singleton<DataManager>.instance.storeConfigurationData.rareCardCurrency;
        }
        else if (rarity == ItemRarity.Epic)
        {
            return Singleton<DataManager>.instance.storeConfigurationData.epicCardCurrency;
        }
        else if(rarity == ItemRarity.Legendary)
        {
            return Singleton<DataManager>.instance.storeConfigurationData.legendaryCardCurrency;
        }
        return UserData.Currency.None;
    }

    /// <summary>
    /// Limits the editor's type picker to subclasses of HashCoinsCardData; IsSubclassOf is false
    /// for HashCoinsCardData itself, so the base type cannot be chosen.
    /// </summary>
    private class HashCoinCardDataConstraintAttribute : ClassTypeConstraintAttribute
    {
        public override bool IsConstraintSatisfied(Type type)
        {
            return type.IsSubclassOf(typeof(HashCoinsCardData));
        }
    }

    [Serializable]
    private class HashCoinDisplayPrefab
    {
        [HashCoinCardDataConstraint]
        [SerializeField]
        private ClassTypeReference _type;

        [SerializeField]
        private GameObject _prefab;

        public GameObject prefab { get { return _prefab; } }

        /// <summary>
        /// The types must match exactly, so a subclass of the stored type does not match.
        /// </summary>
        public bool TypeEquals(Type type)
        {
            return _type.Type == type;
        }
    }

    /// <summary>
    /// A null upgradeable costs 0; otherwise its rarity and card data pick the cost.
    /// </summary>
    public double GetCostForUpgradeable(IUpgradeable upgradeable)
    {
        if(upgradeable == null) { return 0; }
        return GetCostForCard(upgradeable.GetRarity(), upgradeable.GetCardData());
    }

    /// <summary>
    /// The purchase count for this card becomes numberPurchased; for example, a Rare card bought
    /// twice evaluates rareCardCost with numberPurchased = 2.
    /// </summary>
    public double GetCostForCard(ItemRarity rarity, CardData cardData)
    {
        var parameters = new Dictionary<string, double>(1);
        parameters.Add("numberPurchased", UserData.current.storeState.GetCardPurchases(cardData));

        EconomyEquation equation = null;
        // Rarities outside the four cases leave equation null, which ends in a cost of 0.
        switch (rarity)
        {
            case ItemRarity.Common:
                equation = Singleton<DataManager>.instance.storeConfigurationData.commonCardCost;
                break;
            case ItemRarity.Rare:
                equation = Singleton<DataManager>.instance.storeConfigurationData.rareCardCost;
                break;
            case ItemRarity.Epic:
                equation = Singleton<DataManager>.instance.storeConfigurationData.epicCardCost;
                break;
            case ItemRarity.Legendary:
                equation = Singleton<DataManager>.instance.storeConfigurationData.legendaryCardCost;
                break;
        }

        // A rarity whose equation is not set in the asset also costs 0.
        if(equation != null)
        {
            return equation.Evaluate(parameters);
        }

        return 0;
    }

    /// <summary>
    /// Returns the first hash-coin card with a matching store product name, or null if none
    /// matches.
    /// </summary>
    public IStoreCurrencyCardData GetStoreCurrencyData(string storeProductName)
    {
        foreach (var card in _hashCoinsCardList)
        {
            if (card.storeProductName == storeProductName)
            {
                return card;
            }
        }

        return null;
    }

    /// <summary>
    /// List.Find gives the first entry whose type equals exactly, or null, and a missing entry
    /// gives a null prefab.
    /// </summary>
    public GameObject GetHashCoinCardPrefabForType(Type type)
    {
        var data = _hashCoinCardPrefabs.Find(match => match.TypeEquals(type));

        return data != null ? data.prefab : null;
    }
}
