/*
 * Defines the data shared by all business assets: display text, rarity, buying cost, weakly
 * referenced art and characters, and the list of per-level upgrade perks. Upgrade cost comes from
 * a shared equation in the core configuration, fed with this asset's own coefficients. The onBound
 * and onUnbound events are raised by the runtime business when it registers with or leaves
 * EconomyService. Subclasses supply the provider that economy bindings resolve to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex;
using SoltaVex.Services.Debugging;
using SoltaVex.Services.Localization;
using UnityEngine;

public abstract class BusinessDataBase : ScriptableObject, IEconomyBindingProviderContainer
{
    public event Action<IEconomyBindingProviderContainer> onBound;
    public event Action<IEconomyBindingProviderContainer> onUnbound;

    public string displayName => (string)_displayName;
    public string description => (string)_description;
    public ItemRarity businessRarity => _businessRarity;
    /// <summary>
    /// Builds a new list from the references on every read, so the caller may change it without
    /// touching this asset.
    /// </summary>
    public List<CharacterData> associatedCharacters => _associatedCharactersAssetReference.Select(assetRefCharacterData => assetRefCharacterData.asset).ToList();
    public double buyingCost => _buyingCost;
    public bool isPurchasedByDefault => _isPurchasedByDefault;
    /// <summary>
    /// These properties return whatever each asset reference currently holds. BusinessData.Preload
    /// loads these references.
    /// </summary>
    public Sprite iconSprite => _iconSpriteAssetReference.asset;
    public GameObject businessPrefab => _businessPrefabAssetReference.asset;
    public Sprite smallIconSprite => _smallIconSpriteAssetReference.asset;
    public CardData upgradeCardData => _upgradeCardDataAssetReference.asset;
    public List<UpgradePerk> upgradeBonuses => _upgradeBonuses;
    public double baseUpgradeCost => _baseUpgradeCost;
    public double rampingCoefficient => _rampingCoefficient;
    public EconomyVariable baseUpgradeDiscount => _baseUpgradeDiscount;

    [Header("Base Settings")]
    [SerializeField] protected LocalizableString _displayName;
    [SerializeField] protected LocalizableString _description;
    [SerializeField] protected ItemRarity _businessRarity;
    [SerializeField] [SoltaVex.Core.WeakReference] protected AssetReferenceCharacterData[] _associatedCharactersAssetReference;
    [SerializeField] protected double _buyingCost;
    [SerializeField] protected bool _isPurchasedByDefault;

    [SoltaVex.Core.WeakReference] [SerializeField] protected AssetReferenceSprite _iconSpriteAssetReference;
    [SerializeField] [SoltaVex.Core.WeakReference] protected AssetReferencePrefab _businessPrefabAssetReference;
    [SoltaVex.Core.WeakReference] [SerializeField] protected AssetReferenceSprite _smallIconSpriteAssetReference;

    [Header("Renovation")]
    [SoltaVex.Core.WeakReference] [SerializeField] protected AssetReferenceCardData _upgradeCardDataAssetReference;
    /// <summary>
    /// Entry i holds the perks gained at card upgrade level i + 1, and its length sets the maximum
    /// upgrade level.
    /// </summary>
    [SerializeField] [HideInInspector] protected List<UpgradePerk> _upgradeBonuses;

    [Header("Discount")]
    [SerializeField] protected double _baseUpgradeCost;
    [SerializeField] protected double _rampingCoefficient;
    [SerializeField] protected EconomyVariable _baseUpgradeDiscount;

    public abstract IEconomyBindingProvider GetEconomyBindingProvider();

    /// <summary>
    /// The keys must match the variable names used in the businessUpgradeCost equation.
    /// UpgradeDiscount is evaluated fresh on each call.
    /// </summary>
    public double GetUpgradeCost(int level, int offset, float multiplier)
    {
        return DataManager.instance.coreConfigurationData.businessUpgradeCost.Evaluate(new Dictionary<string, double>()
        {
            { "level", level },
            { "offset", offset },
            { "BaseUpgradeCost", _baseUpgradeCost },
            { "RampingCoefficient", _rampingCoefficient },
            { "UpgradeDiscount", _baseUpgradeDiscount.Evaluate() },
            { "multiplier", multiplier }
        }, false);
    }

    /// <summary>
    /// The level is 1-based. A perk exists only if the list has at least that many entries and the
    /// matching multiplier is above 1. Example: level 2 reads entry 1, so with only one entry the
    /// result is false.
    /// </summary>
    public bool HasUpgradePerkAtLevel(UpgradePerkType upgradePerkType, int level)
    {
        switch (upgradePerkType)
        {
            case UpgradePerkType.Payout:
                return _upgradeBonuses.Count >= level && _upgradeBonuses[level - 1].payoutMultiplier > 1;
            case UpgradePerkType.TimerReduction:
                return _upgradeBonuses.Count >= level && _upgradeBonuses[level - 1].speedMultiplier > 1;
            case UpgradePerkType.Discount:
                return _upgradeBonuses.Count >= level && _upgradeBonuses[level - 1].discountMultiplier > 1;
            case UpgradePerkType.TapPower:
                return _upgradeBonuses.Count >= level && _upgradeBonuses[level - 1].tapPowerMultiplier > 1;
        }

        return false;
    }

    public void InvokeOnBound()
    {
        if (onBound != null) onBound(this);
    }

    public void InvokeOnUnbound()
    {
        if (onUnbound != null) onUnbound(this);
    }
}
