/*
 * Holds game-wide configuration as a ScriptableObject asset: weak references to dialog, crate and
 * icon assets, economy equations, per-rarity upgrade cost tables, customer thresholds,
 * denominations, card weighting and HUD unlock rules. Callers read values through read-only
 * properties and lookup methods that map an enum (rarity, crate art, crate type, currency, screen)
 * to the matching field, usually returning null when nothing matches. Sprite and prefab getters
 * return the `.asset` of a weak reference. PreloadAssets loads the rarity settings, business card
 * settings, card backings and some of the crate and currency icons one after another. The small
 * serializable classes at the end are the entry types for the serialized lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SoltaVex.Core;
using SoltaVex.Services.Analytics;
using SoltaVex.Services.Debugging;
using SoltaVex.Services.Localization;
using SoltaVex.ThirdParty.TaskManager;

using Debug = SoltaVex.Services.Debugging.Debug;

/// <summary>
/// CreateAssetMenu lets instances of this asset be created from the editor's Create menu under
/// Settings/Core.
/// </summary>
[CreateAssetMenu(menuName = "Settings/Core")]
public class CoreConfigurationData : ScriptableObject
{
    /// <summary>
    /// Read through sceneSetupInputDelay; the 2.0 initializer only holds until the asset is saved
    /// with a different value.
    /// </summary>
    [SerializeField]
    private float _sceneSetupInputDelay = 2.0f;
    
    /// <summary>
    /// Dialog prefab references kept as an array; no method in this class reads them.
    /// </summary>
    [WeakReference]
    public AssetReferencePrefab[] assetReferenceDialogs;
    [WeakReference]
    public AssetReferencePrefab floatingFingerAssetReference;
    [WeakReference]
    public AssetReferencePrefab dimScreenAssetReference;

    /// <summary>
    /// Link strings are plain public fields, set in the asset and read directly by callers; no
    /// method here uses them.
    /// </summary>
    public string facebookUrl;
    public string twitterUrl;
    public string instagramUrl;

    public string androidMoreGamesUrl;
    public string iOSMoreGamesUrl;
    public string androidRateUrl;
    public string iOSRateUrl;
    public string androidRateFeedbackUrl;
    public string iOSRateFeedbackUrl;

    public string rewardsUrl;

    public string privacyPolicyUrl;
    public string tosUrl;

    public string zenDeskRootUrl;        

    // Units
    [Header("")]
    [WeakReference]
    public AssetReferenceSprite buyButtonEnabledIcon;
    [WeakReference]
    public AssetReferenceSprite buyButtonDisabledIcon;

    [WeakReference]
    public AssetReferenceSprite cashIcon;
    [WeakReference]
    public AssetReferenceSprite liqorsIcon;
    [WeakReference]
    public AssetReferenceSprite hashCoinsIcon;
    [WeakReference]
    public AssetReferenceSprite timedTrunkIcon;
    [WeakReference]
    public AssetReferenceSprite genericCardIcon;    
    [WeakReference]
    public AssetReferenceSprite breakpointTrunkIcon;
    [WeakReference]
    public AssetReferenceSprite seasonCompleteIcon;

    /// <summary>
    /// Timed crate art; GetChestIconForType returns timerCrateOpenenIcon for the opened Timed
    /// state.
    /// </summary>
    [WeakReference]
    public AssetReferenceSprite timerCrateClosedIcon;
    [WeakReference]
    public AssetReferenceSprite timerCrateOpenenIcon;

    [WeakReference]
    public AssetReferenceSprite bronzeCrateClosedIcon;
    [WeakReference]
    public AssetReferenceSprite bronzeCrateOpenedIcon;

    [WeakReference]
    public AssetReferenceSprite silverCrateClosedIcon;
    [WeakReference]
    public AssetReferenceSprite silverCrateOpenedIcon;

    [WeakReference]
    public AssetReferenceSprite goldCrateClosedIcon;
    [WeakReference]
    public AssetReferenceSprite goldCrateOpenedIcon;

    [WeakReference]
    public AssetReferenceSprite legendaryCrateClosedIcon;
    [WeakReference]
    public AssetReferenceSprite legendaryCrateOpenedIcon;
    
    /// <summary>
    /// Four police crate variants each have their own closed and opened sprites, while
    /// GetChestObjectForType gives all four the single policeCratePrefab.
    /// </summary>
    [WeakReference]
    public AssetReferenceSprite policeCrate01ClosedIcon;
    [WeakReference]
    public AssetReferenceSprite policeCrate01OpenedIcon;
    
    [WeakReference]
    public AssetReferenceSprite policeCrate02ClosedIcon;
    [WeakReference]
    public AssetReferenceSprite policeCrate02OpenedIcon;    

    [WeakReference]
    public AssetReferenceSprite policeCrate03ClosedIcon;
    [WeakReference]
    public AssetReferenceSprite policeCrate03OpenedIcon;

    [WeakReference]
    public AssetReferenceSprite policeCrate04ClosedIcon;
    [WeakReference]
    public AssetReferenceSprite policeCrate04OpenedIcon;    

    /// <summary>
    /// Crate prefabs returned by GetChestObjectForType; none of them is loaded by
    /// PreloadAssetsCoroutine.
    /// </summary>
    [WeakReference]
    public AssetReferencePrefab timeCratePrefab;
    [WeakReference]
    public AssetReferencePrefab bronzeCratePrefab;
    [WeakReference]
    public AssetReferencePrefab silverCratePrefab;
    [WeakReference]
    public AssetReferencePrefab goldCratePrefab;
    [WeakReference]
    public AssetReferencePrefab legendaryCratePrefab;
    [WeakReference]
    public AssetReferencePrefab policeCratePrefab;
    [WeakReference]
    public AssetReferencePrefab starterPackCratePrefab;

    /// <summary>
    /// Currency icons for crates. GetCurrencySpriteFromCurrency uses crateLiquorsIcon for liquor,
    /// while GetAltCurrencySpriteFromCurrency swaps in altCrateLiquorsIcon and keeps the same cash
    /// and hashcoin icons.
    /// </summary>
    [WeakReference]
    public AssetReferenceSprite crateCashIcon;
    [WeakReference]
    public AssetReferenceSprite crateHashCoinsIcon;
    [WeakReference]
    public AssetReferenceSprite cratePissJugsIcon;
    [WeakReference]
    public AssetReferenceSprite crateModifierIcon;
    [WeakReference]
    public AssetReferenceSprite crateLiquorsIcon;
    [WeakReference]
    public AssetReferenceSprite altCrateLiquorsIcon;

    [WeakReference]
    public AssetReferenceSprite allBusinessesIconSmall;
    [WeakReference]
    public AssetReferenceSprite allBusinessesIconLarge;
    [WeakReference]
    public AssetReferenceSprite allCharactersIconSmall;
    [WeakReference]
    public AssetReferenceSprite allCharactersIconLarge;
    
    [WeakReference]
    public AssetReferenceSprite fuckOffIcon;
    [WeakReference]
    public AssetReferenceSprite payoutPerkIcon;
    [WeakReference]
    public AssetReferenceSprite timerReductionPerkIcon;
    [WeakReference]
    public AssetReferenceSprite discountPerkIcon;
    [WeakReference]
    public AssetReferenceSprite tapPowerPerkIcon;

    [WeakReference]
    public AssetReferenceSprite tradeIconSmall;
    [WeakReference]
    public AssetReferenceSprite tradeIconLarge;

    [WeakReference]
    public AssetReferenceSprite starImageActive;
    [WeakReference]
    public AssetReferenceSprite starImageInactive;

    // Equations        
    [EconomyDisplay("businessPayout", "basePayout", "level", "bonus")]
    public EconomyEquation businessPayout;

    [EconomyDisplay("businessTimer", "baseTimerDuration", "timerReduction")]
    public EconomyEquation businessTimer;
    [EconomyDisplay("businessUpgradeCost", "baseUpgradeCost", "level", "rampingCoefficient")]
    public EconomyEquation businessUpgradeCost;

    /* Private Serialized Fields */
    [SerializeField]
    private List<RaritySettings> _raritySettings = new List<RaritySettings>();

    /// <summary>
    /// One RaritySettings used for business cards whatever their rarity. The three business backing
    /// getters and PreloadAssetsCoroutine read it with no null check, so the asset must assign it.
    /// </summary>
    [SerializeField]
    private RaritySettings _businessCardSettings = null;
    /// <summary>
    /// Private backings exposed through the Sprite properties below, which return each reference's
    /// `.asset`.
    /// </summary>
    [SerializeField, WeakReference]
    private AssetReferenceSprite _characterUnlockCardBacking = null;
    [SerializeField, WeakReference]
    private AssetReferenceSprite _hashCoinsCardBacking = null;
    [WeakReference, SerializeField]
    private AssetReferenceSprite _liquorCardBacking = null;
    [SerializeField, WeakReference]
    private AssetReferenceSprite _cashCardBacking = null;
    public Material grayScale;
    
    /// <summary>
    /// Each MissingResourceEquation is evaluated by the matching GetMissing...HashcoinCost method
    /// with the missing amount.
    /// </summary>
    [SerializeField, Header("Currency Hashcoin Prices")]
    private MissingResourceEquation _businessCardHashcoinCost = null;
    [SerializeField]
    private MissingResourceEquation _commonCharacterCardHashcoinCost = null;
    [SerializeField]
    private MissingResourceEquation _rareCharacterCardHashcoinCost = null;
    [SerializeField]
    private MissingResourceEquation _epicCharacterCardHashcoinCost = null;
    [SerializeField]
    private MissingResourceEquation _legendaryCharacterCardHashcoinCost = null;
    [SerializeField]
    private MissingResourceEquation _liquorHashcoinCost = null;
    
    /// <summary>
    /// HUD unlock rules keyed by screen; a null array makes CanHudButtonBeEnabled return true and
    /// GetHudButtonUnlockSeason return -1 for every screen.
    /// </summary>
    [SerializeField, Header("")]
    private HudButtonSettings[] _hudButtonSettings = null;

    /// <summary>
    /// Rarity-to-card-count entries searched in order by GetCardRewardForUnlockedCharacter.
    /// </summary>
    [SerializeField]
    private CharacterUnlockCardReward[] _unlockedCharacterCardRewards = null;

    /// <summary>
    /// One weighting per rarity, returned by GetRandomCardWeighting; this class only stores them.
    /// </summary>
    [SerializeField, Header("Random Card Crate Weighting")]
    private RandomCardWeighting _commonRandomCardWeighting = null;
    [SerializeField]
    private RandomCardWeighting _rareRandomCardWeighting = null;
    [SerializeField]
    private RandomCardWeighting _epicRandomCardWeighting = null;
    [SerializeField]
    private RandomCardWeighting _legendaryRandomCardWeighting = null;

    /// <summary>
    /// Upgrade cost tables are hidden from the default inspector. Each list is indexed by upgrade
    /// level, so entry 0 is level 0, through GetUpgradeCostsByRarity.
    /// </summary>
    [SerializeField, HideInInspector]
    private List<UpgradeCosts> _commonBusinessUpgradeCosts = null;
    [HideInInspector, SerializeField]
    private List<UpgradeCosts> _rareBusinessUpgradeCosts = null;
    [SerializeField, HideInInspector]
    private List<UpgradeCosts> _epicBusinessUpgradeCosts = null;
    
    [SerializeField, HideInInspector]
    private List<UpgradeCosts> _commonCharacterUpgradeCosts = null;
    [SerializeField, HideInInspector]
    private List<UpgradeCosts> _rareCharacterUpgradeCosts = null;
    [SerializeField, HideInInspector]
    private List<UpgradeCosts> _epicCharacterUpgradeCosts = null;
    [HideInInspector, SerializeField]
    private List<UpgradeCosts> _legendaryCharacterUpgradeCosts = null;
    
    /// <summary>
    /// GetCustomerLevel scans this list from the start and stops at the first threshold not
    /// reached, so entries are expected in ascending order.
    /// </summary>
    [SerializeField, HideInInspector]
    private List<CustomerThresholds> _customerAppearanceThresholds = null;
    
    /// <summary>
    /// Indexed by GetDenomination; position in the list is the denomination index.
    /// </summary>
    [SerializeField, HideInInspector]
    private List<Denomination> _denominations = null;


    [SerializeField]
    private float _maxGamePauseTime = 86400f;
    [SerializeField]
    private int _minWelcomeBackTime = 300; // just 5 minutes
    [SerializeField, Header("")]
    private int _dynamicCashCoefficient = 1;
    [SerializeField]
    private int _upsellDialogSeasonActivate = 3;

    /* Public Properites */
    public float sceneSetupInputDelay { get { return _sceneSetupInputDelay; } }

    /// <summary>
    /// Each property returns whatever the weak reference currently holds in `.asset`;
    /// PreloadAssetsCoroutine loads all four of these references.
    /// </summary>
    public Sprite characterUnlockCardBacking { get { return _characterUnlockCardBacking.asset; } }
    public Sprite hashCoinsCardBacking { get { return _hashCoinsCardBacking.asset; } }
    public Sprite liquorCardBacking { get { return _liquorCardBacking.asset; } }
    public Sprite cashCardBacking { get { return _cashCardBacking.asset; } }

    public float maxGamePauseTime
    {
        get { return _maxGamePauseTime; }
    }
    
    public int minWelcomeBackTime
    {
        get { return _minWelcomeBackTime; }
    }

    public int dynamicCashCoefficient
    {
        get { return _dynamicCashCoefficient; }
    }
    
    public List<UpgradeCosts> commonBusinessUpgradeCosts
    {
        get { return _commonBusinessUpgradeCosts; }
    }
    
    public List<UpgradeCosts> rareBusinessUpgradeCosts
    {
        get { return _rareBusinessUpgradeCosts; }
    }

    public List<UpgradeCosts> epicBusinessUpgradeCosts
    {
        get { return _epicBusinessUpgradeCosts; }
    }

    public List<UpgradeCosts> commonCharacterUpgradeCosts
    {
        get { return _commonCharacterUpgradeCosts; }
    }

    public List<UpgradeCosts> rareCharacterUpgradeCosts
    {
        get { return _rareCharacterUpgradeCosts; }
    }
    
    public List<UpgradeCosts> epicCharacterUpgradeCosts
    {
        get { return _epicCharacterUpgradeCosts; }
    }
    
    public List<UpgradeCosts> legendaryCharacterUpgradeCosts
    {
        get { return _legendaryCharacterUpgradeCosts; }
    }

    public int upsellDialogSeasonActivate { get { return _upsellDialogSeasonActivate; } }
    
    /* Public Methods */
    public UpgradeCosts GetUpgradeCostsByRarity(ItemRarity rarity, int upgradeLevel, bool isCharacter = false)
    {
        if (rarity == ItemRarity.Common)
        {
            return GetUpgradeCosts((isCharacter ? _commonCharacterUpgradeCosts : _commonBusinessUpgradeCosts), upgradeLevel);
        }
        else if (rarity == ItemRarity.Rare)
        {
            return GetUpgradeCosts((isCharacter ? _rareCharacterUpgradeCosts : _rareBusinessUpgradeCosts), upgradeLevel);
        }
        else if (rarity == ItemRarity.Epic)
        {
            return GetUpgradeCosts((isCharacter ? _epicCharacterUpgradeCosts : _epicBusinessUpgradeCosts), upgradeLevel);
        }
        else if (rarity == ItemRarity.Legendary)
        {
            return GetUpgradeCosts((isCharacter ? _legendaryCharacterUpgradeCosts : _legendaryCharacterUpgradeCosts), upgradeLevel);
        }
            
        return null;
    }
    
    /// <summary>
    /// Returns null when index is at or past Count. A negative index reaches the List indexer,
    /// which throws ArgumentOutOfRangeException.
    /// </summary>
    private UpgradeCosts GetUpgradeCosts(List<UpgradeCosts> list, int index)
    {
        if (list.Count > index)
        {
            return list[index];
        }
        
        return null;
    }
    
    /// <summary>
    /// Returns the closed or opened sprite for the crate art through the reference's `.asset`. Art
    /// values not listed fall through to null.
    /// </summary>
    public Sprite GetChestIconForType(CrateDialog.ChestArt chestType, bool isClosed)
    {
        if (chestType == CrateDialog.ChestArt.Bronze)
        {
            return ((isClosed) ? bronzeCrateClosedIcon.asset : bronzeCrateOpenedIcon.asset);
        }
        else if (chestType == CrateDialog.ChestArt.Silver)
        {
            return ((isClosed) ? silverCrateClosedIcon.asset : silverCrateOpenedIcon.asset);
        }
        else if (chestType == CrateDialog.ChestArt.Gold)
        {
            return ((isClosed) ? goldCrateClosedIcon.asset : goldCrateOpenedIcon.asset);
        }
        else if (chestType == CrateDialog.ChestArt.Legendary)
        {
            return ((isClosed) ? legendaryCrateClosedIcon.asset : legendaryCrateOpenedIcon.asset);
        }
        else if (chestType == CrateDialog.ChestArt.Police01)
        {
            return ((isClosed) ? policeCrate01ClosedIcon.asset : policeCrate01OpenedIcon.asset);
        }        
        else if (chestType == CrateDialog.ChestArt.Police02)
        {
            return ((isClosed) ? policeCrate02ClosedIcon.asset : policeCrate02OpenedIcon.asset);
        }
        else if (chestType == CrateDialog.ChestArt.Police03)
        {
            return ((isClosed) ? policeCrate03ClosedIcon.asset : policeCrate03OpenedIcon.asset);
        }        
        else if (chestType == CrateDialog.ChestArt.Police04)
        {
            return ((isClosed) ? policeCrate04ClosedIcon.asset : policeCrate04OpenedIcon.asset);
        }        
        else if (chestType == CrateDialog.ChestArt.Timed)
        {
            return ((isClosed) ? timerCrateClosedIcon.asset : timerCrateOpenenIcon.asset);
        }        
        
        return null;
    }
    
    /// <summary>
    /// Bronze, Silver, Gold, Legendary and Timed each map to their own prefab; Police01 to Police04
    /// all return policeCratePrefab. Any other art value gives null.
    /// </summary>
    public GameObject GetChestObjectForType(CrateDialog.ChestArt chestType, bool isClosed)
    {
        if (chestType == CrateDialog.ChestArt.Bronze)
        {
            return bronzeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Silver)
        {
            return silverCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Gold)
        {
            return goldCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Legendary)
        {
            return legendaryCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police01)
        {
            return policeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police02)
        {
            return policeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police03)
        {
            return policeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Police04)
        {
            return policeCratePrefab.asset;
        }
        else if (chestType == CrateDialog.ChestArt.Timed)
        {
            return timeCratePrefab.asset;
        }
        
        return null;
    }
    
    /// <summary>
    /// USD deliberately returns null without logging; only a currency value missing from the switch
    /// reaches the error log before returning null.
    /// </summary>
    public Sprite GetCurrencySpriteFromCurrency(UserData.Currency currencyType)
    {
        switch (currencyType)
        {
            case UserData.Currency.Cash:
            {
                return crateCashIcon.asset;
            }
            
            case UserData.Currency.HashCoins:
            {
                return crateHashCoinsIcon.asset;
            }
            
            case UserData.Currency.Liquor:
            {
                return crateLiquorsIcon.asset;
            }
            
            case UserData.Currency.USD:
            {
                return null;
            }
        }
        
        Debug.LogError("Does Not Support This Type Of Currency");
        return null;
    }
    
    /// <summary>
    /// Same mapping as GetCurrencySpriteFromCurrency except Liquor returns altCrateLiquorsIcon.
    /// </summary>
    public Sprite GetAltCurrencySpriteFromCurrency(UserData.Currency currencyType)
    {
        switch (currencyType)
        {
            case UserData.Currency.Cash:
            {
                return crateCashIcon.asset;
            }
            
            case UserData.Currency.HashCoins:
            {
                return crateHashCoinsIcon.asset;
            }
            
            case UserData.Currency.Liquor:
            {
                return altCrateLiquorsIcon.asset;
            }
            
            case UserData.Currency.USD:
            {
                return null;
            }
        }

        Debug.LogError("Does Not Support This Type Of Currency");
        return null;
    }
    
    /// <summary>
    /// List.Find returns the first entry with that rarity, so with duplicate entries the first
    /// wins; with no entry the result is null.
    /// </summary>
    public Sprite GetPanelBackingForRarity(ItemRarity rarity)
    {
        RaritySettings setting = _raritySettings.Find((RaritySettings s) => s.rarity == rarity);
        return (setting != null) ? setting.panelBackingSprite : null;
    }
    
    public Sprite GetCardBackingForRarity(ItemRarity rarity)
    {
        RaritySettings setting = _raritySettings.Find((RaritySettings s) => s.rarity == rarity);
        return (setting != null) ? setting.cardBackingSprite : null;
    }
    
    public Sprite GetCardBackingMiniForRarity(ItemRarity rarity)
    {
        RaritySettings setting = _raritySettings.Find((RaritySettings s) => s.rarity == rarity);
        return (setting != null) ? setting.cardBackingSpriteMini : null;
    }
    
    /// <summary>
    /// Maps crate tier to a rarity before the lookup: None, StoreBronze and any unlisted type use
    /// Common; Silver crates use Rare; Gold crates use Epic; Legendary crates use Legendary. Store
    /// and goal variants of a tier share one rarity. Example: GoalGold finds the Epic entry and
    /// returns its cardBackingSprite, or null if the list has no Epic entry.
    /// </summary>
    public Sprite GetCardBackingForCrateType(CrateType crateType)
    {
        RaritySettings setting = null;
    
        switch (crateType)
        {
            case CrateType.None:
            case CrateType.StoreBronze:
            default:
            {
                setting = _raritySettings.Find((RaritySettings s) => s.rarity == ItemRarity.Common);
            }
            break;
            
            case CrateType.StoreSilver:
            case CrateType.GoalSilver:
            {
                setting = _raritySettings.Find((RaritySettings s) => s.rarity == ItemRarity.Rare);
            }
            break;
            
            case CrateType.StoreGold:
            case CrateType.GoalGold:
            {
                setting = _raritySettings.Find((RaritySettings s) => s.rarity == ItemRarity.Epic);
            }
            break;
            
            case CrateType.StoreLegendary:
            case CrateType.GoalLegendary:
            {
                setting = _raritySettings.Find((RaritySettings s) => s.rarity == ItemRarity.Legendary);
            }
            break;
        }
        
        return (setting != null) ? setting.cardBackingSprite : null;
    }
    
    /// <summary>
    /// Uses the same crate-to-rarity mapping as GetCardBackingForCrateType but returns the mini
    /// backing.
    /// </summary>
    public Sprite GetCardBackingMiniForCrateType(CrateType crateType)
    {
        RaritySettings setting = null;
    
        switch (crateType)
        {
            case CrateType.None:
            case CrateType.StoreBronze:
            default:
            {
                setting = _raritySettings.Find((RaritySettings s) => s.rarity == ItemRarity.Common);
            }
            break;
            
            case CrateType.StoreSilver:
            case CrateType.GoalSilver:
            {
                setting = _raritySettings.Find((RaritySettings s) => s.rarity == ItemRarity.Rare);
            }
            break;
            
            case CrateType.StoreGold:
            case CrateType.GoalGold:
            {
                setting = _raritySettings.Find((RaritySettings s) => s.rarity == ItemRarity.Epic);
            }
            break;
            
            case CrateType.StoreLegendary:
            case CrateType.GoalLegendary:
            {
                setting = _raritySettings.Find((RaritySettings s) => s.rarity == ItemRarity.Legendary);
            }
            break;
        }
        
        return (setting != null) ? setting.cardBackingSpriteMini : null;
    }
    
    /// <summary>
    /// Business backings ignore rarity and come from _businessCardSettings alone.
    /// </summary>
    public Sprite GetPanelBackingForBusinesses()
    {
        return _businessCardSettings.panelBackingSprite;
    }
    
    public Sprite GetCardBackingForBusinesses()
    {
        return _businessCardSettings.cardBackingSprite;
    }
    
    public Sprite GetCardBackingMiniForBusinesses()
    {
        return _businessCardSettings.cardBackingSpriteMini;
    }

    /// <summary>
    /// Goes through the Sprite properties, so each result is the loaded `.asset`. USD and any other
    /// currency return null without logging, unlike the currency sprite getters.
    /// </summary>
    public Sprite GetCardBackingForCurrency(UserData.Currency currency)
    {
        switch (currency)
        {
            case UserData.Currency.Cash:
            {
                return cashCardBacking;
            }
            case UserData.Currency.HashCoins:
            {
                return hashCoinsCardBacking;
            }
            case UserData.Currency.Liquor:
            {
                return liquorCardBacking;
            }
            default:
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Counts how many thresholds from the start of the list businessLevel reaches. Example with
    /// thresholds [5, 10, 20]: level 12 passes 5 (level 1) and 10 (level 2), then stops at 20,
    /// giving 2. Level 3 gives 0, level 25 gives 3, and an empty list always gives 0. A lower
    /// threshold placed after an unmet one is never reached.
    /// </summary>
    public int GetCustomerLevel(int businessLevel)
    {
        CustomerThresholds threshold;
        int currentLevel = 0;
    
        for (int i = 0; i < _customerAppearanceThresholds.Count; i++)
        {
            threshold = _customerAppearanceThresholds[i];
            
            if (businessLevel >= threshold.threshold)
            {
                currentLevel = (i + 1);
            }
            else
            {
                break;
            }
        }
    
        return currentLevel;
    }
    
    /// <summary>
    /// Returns the localized short or long name for the index. An index at or past Count gives the
    /// literal "??" instead of throwing, while a negative index reaches the List indexer and
    /// throws.
    /// </summary>
    public string GetDenomination(int index, bool shortForm)
    {
        if (_denominations.Count > index)
        {
            if (shortForm)
            {
                return _denominations[index].shortForm.GetLocalized();
            }
            else
            {
                return _denominations[index].longForm.GetLocalized();
            }
        }
        
        return "??";
    }
    
    /// <summary>
    /// Returns the serialized weighting for the rarity, or null for any rarity not listed.
    /// </summary>
    public RandomCardWeighting GetRandomCardWeighting(ItemRarity rarity)
    {
        if (rarity == ItemRarity.Common)
        {
            return _commonRandomCardWeighting;
        }
        else if (rarity == ItemRarity.Rare)
        {
            return _rareRandomCardWeighting;
        }
        else if (rarity == ItemRarity.Epic)
        {
            return _epicRandomCardWeighting;
        }
        else if (rarity == ItemRarity.Legendary)
        {
            return _legendaryRandomCardWeighting;
        }
        
        return null;
    }

    /// <summary>
    /// The first setting whose screenId matches decides the result. The button is enabled in any
    /// season after unlockSeason, or in unlockSeason itself once the current goal reaches
    /// completedGoalsRequired. Example with unlockSeason 2 and completedGoalsRequired 3: season 3
    /// gives true; season 2 with goal 3 gives true; season 2 with goal 1 gives false; season 1
    /// gives false.
    /// </summary>
    public bool CanHudButtonBeEnabled(ScreenID screenId)
    {
        if (_hudButtonSettings != null)
        {
            foreach (var setting in _hudButtonSettings)
            {
                if (setting.screenId == screenId)
                {
                    if (UserData.current.seasonIndex > setting.unlockSeason)
                        return true;
                    
                    if (UserData.current.seasonIndex >= setting.unlockSeason && UserData.current.goal >= setting.completedGoalsRequired)
                        return true;
                    
                    return false;
                }
            }
        }
        
        // If there are no settings then default is true
        return true;
    }
    
    /// <summary>
    /// Returns the unlock season of the first setting matching screenId.
    /// </summary>
    public int GetHudButtonUnlockSeason(ScreenID screenId)
    {
        if (_hudButtonSettings != null)
        {
            foreach (var setting in _hudButtonSettings)
            {
                if (setting.screenId == screenId)
                {
                    return setting.unlockSeason;
                }
            }
        }

        // If there are no settings then default is very first season
        return -1;
    }

    /// <summary>
    /// A null character gives 0 cards. Otherwise the first reward entry whose rarity equals the
    /// character's rarity supplies cardCount, and no match gives 0.
    /// </summary>
    public int GetCardRewardForUnlockedCharacter(CharacterData characterData)
    {
        if (characterData == null)
        {
            return 0;
        }
        
        var rarity = characterData.characterRarity;
    
        foreach (var unlockSettings in _unlockedCharacterCardRewards)
        {
            if (rarity == unlockSettings.rarity)
            {
                return unlockSettings.cardCount;
            }
        }
        
        return 0;
    }
    
    /// <summary>
    /// Each GetMissing...HashcoinCost method passes the missing amount straight to its equation's
    /// Evaluate and returns the double result. Its equation field must be assigned in the asset.
    /// </summary>
    public double GetMissingBusinessCardHashcoinCost(int missingCards)
    {
        return _businessCardHashcoinCost.Evaluate(missingCards);
    }
    
    public double GetMissingCommonCharacterCardHashcoinCost(int missingCards)
    {
        return _commonCharacterCardHashcoinCost.Evaluate(missingCards);
    }
    
    public double GetMissingRareCharacterCardHashcoinCost(int missingCards)
    {
        return _rareCharacterCardHashcoinCost.Evaluate(missingCards);
    }

    public double GetMissingEpicCharacterCardHashcoinCost(int missingCards)
    {
        return _epicCharacterCardHashcoinCost.Evaluate(missingCards);
    }
    
    public double GetMissingLegendaryCharacterCardHashcoinCost(int missingCards)
    {
        return _legendaryCharacterCardHashcoinCost.Evaluate(missingCards);
    }
    
    /// <summary>
    /// Liquor is the only cost here that takes a double amount; the card methods take whole card
    /// counts.
    /// </summary>
    public double GetMissingLiquorHashcoinCost(double missingLiquor)
    {
        return _liquorHashcoinCost.Evaluate(missingLiquor);
    }
    
     /// <summary>
     /// Wraps PreloadAssetsCoroutine in a TaskManager task, starts it at once and returns the
     /// Coroutine from Start for the caller to yield on.
     /// </summary>
     public Coroutine PreloadAssets()
    {
        return TaskManager.CreateTask(PreloadAssetsCoroutine()).Start();
    }

    /// <summary>
    /// Loads strictly one after another, because each yield waits for the previous load: rarity
    /// settings in list order, business card settings, three card backings, then currency and
    /// closed crate icons, and last the character unlock backing. Opened crate icons, crate
    /// prefabs, perk and star sprites are not loaded here.
    /// </summary>
    IEnumerator PreloadAssetsCoroutine()
    {
        foreach (var rarity in _raritySettings)
        {
            yield return TaskManager.CreateTask(rarity.Preload()).Start();
        }
        yield return TaskManager.CreateTask(_businessCardSettings.Preload()).Start();
        yield return TaskManager.CreateTask(_hashCoinsCardBacking.LoadAsyncCoroutine()).Start();
        yield return TaskManager.CreateTask(_liquorCardBacking.LoadAsyncCoroutine()).Start();
        yield return TaskManager.CreateTask(_cashCardBacking.LoadAsyncCoroutine()).Start();

        // These loads yield the reference's load coroutine directly instead of wrapping it in a
        // TaskManager task as the loads above do.
        yield return crateCashIcon.LoadAsyncCoroutine();
        yield return crateHashCoinsIcon.LoadAsyncCoroutine();
        yield return crateLiquorsIcon.LoadAsyncCoroutine();
        yield return bronzeCrateClosedIcon.LoadAsyncCoroutine();
        yield return silverCrateClosedIcon.LoadAsyncCoroutine();
        yield return goldCrateClosedIcon.LoadAsyncCoroutine();
        yield return legendaryCrateClosedIcon.LoadAsyncCoroutine();
        yield return timerCrateClosedIcon.LoadAsyncCoroutine();

        yield return _characterUnlockCardBacking.LoadAsyncCoroutine();
    }    
}

/// <summary>
/// One entry per customer level; threshold is the minimum business level GetCustomerLevel needs
/// before it counts that entry.
/// </summary>
[System.Serializable]
public class CustomerThresholds
{
    [SerializeField]
    private int _threshold;

    public int threshold
    {
        get { return _threshold; }
    }
}

/// <summary>
/// Costs of one upgrade level in cards, liquor and cash, read-only once serialized; a list's
/// position gives the level.
/// </summary>
[System.Serializable]
public class UpgradeCosts
{
    [SerializeField]
    private int _cards;
    
    [SerializeField]
    private double _liquor;
    
    [SerializeField]
    private double _cash;
    
    public int cards
    {
        get { return _cards; }
    }

    public double liquor
    {
        get { return _liquor; }
    }

    public double cash
    {
        get { return _cash; }
    }
}

/// <summary>
/// Short and long localizable names for one denomination; GetDenomination returns the localized
/// text of one of them.
/// </summary>
[System.Serializable]
public class Denomination
{   
    [SerializeField]
    private LocalizableString _shortForm;

    [SerializeField]
    private LocalizableString _longForm;
    
    public LocalizableString shortForm
    {
        get { return _shortForm; }
    }
    
    public LocalizableString longForm
    {
        get { return _longForm; }
    }
}

/// <summary>
/// Six float parameters for one rarity's random card weighting, stored and exposed read-only with
/// no logic of their own.
/// </summary>
[System.Serializable]
public class RandomCardWeighting
{
    [SerializeField]
    private float _baseWeight;
    
    [SerializeField]
    private float _aboveWeight;

    [SerializeField]
    private float _belowWeight;
    
    [SerializeField]
    private float _aboveRampRate;

    [SerializeField]
    private float _belowRampRate;
    
    [SerializeField]
    private float _curveDegree;
    
    public float baseWeight
    {
        get { return _baseWeight; }
    }

    public float aboveWeight
    {
        get { return _aboveWeight; }
    }

    public float belowWeight
    {
        get { return _belowWeight; }
    }
    
    public float aboveRampRate
    {
        get { return _aboveRampRate; }
    }

    public float belowRampRate
    {
        get { return _belowRampRate; }
    }
    
    public float curveDegree
    {
        get { return _curveDegree; }
    }
}
