/*
 * Tracks a player's business at runtime: whether it is bought, its level and its card upgrade
 * level, all kept as GSObject properties. Initialize binds the instance to its static
 * BusinessDataBase, looked up by dataName, and registers it with EconomyService.
 * PostUserDataInitialized must run after that, because it reads the bound data and subscribes to
 * new characters. Purchase, Upgrade and the reset methods change state, deduct currency and then
 * recompute the cached discount multiplier. Changes to level and purchased raise PropertyChanged,
 * and completed actions raise onPurchased and onUpgraded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SoltaVex;
using SoltaVex.GenericStore;
using SoltaVex.Services.Debugging;
using SoltaVex.Services.Analytics;
using SoltaVex.Services.Localization;
using UnityEngine;
using Debug = SoltaVex.Services.Debugging.Debug;

public abstract class BusinessBase : GSObject, INotifyPropertyChanged, IEconomyBindingProvider, IUpgradeable
{
    public event PropertyChangedEventHandler PropertyChanged;
    public event Action<IUpgradeable> onUpgraded;
    public event Action<BusinessBase> onPurchased;

    /// <summary>
    /// Raises PropertyChanged only when the stored value actually changes, through
    /// SetPropertyAndNotify.
    /// </summary>
    [EconomySubscription("level")]
    public int level
    {
        get => GetProperty<int>(1);
        protected set => SetPropertyAndNotify(value, "level");
    }

    public int cardUpgradeLevel
    {
        get => GetProperty<int>(1);
        // This setter raises no PropertyChanged event. It only raises the user's
        // highestBusinessLevel, so setting a lower value, as ResetUserData does, leaves that
        // record as it was.
        set
        {
            SetProperty(value);

            // Track the highest business level if needed
            if (value > UserData.current.highestBusinessLevel)
            {
                UserData.current.highestBusinessLevel = value;
            }
        }
    }

	public bool purchased
    {
        get => GetProperty<bool>(false);
        protected set => SetPropertyAndNotify(value, "purchased");
    }

    public string dataName
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }

    /// <summary>
    /// Example: with 3 upgrade bonuses, a card upgrade level of 3 or more counts as fully upgraded.
    /// </summary>
    public bool isFullyUpgraded => cardUpgradeLevel >= _businessDataBaseCache.upgradeBonuses.Count;
    public BusinessDataBase businessDataBase => _businessDataBaseCache;
    public float discountMultiplier => _discountMultiplier;

    protected BusinessDataBase _businessDataBaseCache;
    /// <summary>
    /// Cached result of GetDiscountMultiplier, refreshed by UpdateUpgradeMultipliers after each
    /// purchase, upgrade, reset or new character.
    /// </summary>
    protected float _discountMultiplier;

    /// <summary>
    /// Registration and the data's onBound event happen only on the first call, so calling this
    /// again does not register twice.
    /// </summary>
    public virtual void Initialize()
    {
        BusinessDataBase businessData = GetBusinessFromDataManager(dataName);
        SetBusinessData(businessData);

        if (!EconomyService.IsRegistered(this))
        {
            EconomyService.RegisterEconomyProvider(this);
            _businessDataBaseCache.InvokeOnBound();
        }
    }

    public virtual void PostUserDataInitialized()
    {
        UserData.current.onCharacterAdded += HandleCharacterAdded;
        UpdateUpgradeMultipliers();

        // A default-owned business is bought here when it is not yet owned. Purchase still needs
        // enough cash to cover buyingCost.
        if (businessDataBase.isPurchasedByDefault && !purchased)
        {
            Purchase();
        }
    }

    ~BusinessBase()
    {
        UnregisterBusinessData();
    }

    /// <summary>
    /// Any new character can change the multiplier, so it is recomputed instead of checking whether
    /// the character targets this business.
    /// </summary>
    private void HandleCharacterAdded(Character newCharacter)
    {
        UpdateUpgradeMultipliers();
    }

    public virtual void UpdateUpgradeMultipliers()
    {
        _discountMultiplier = GetDiscountMultiplier();
    }

    /// <summary>
    /// Unbinds from EconomyService and raises onUnbound only if the data was bound, then clears
    /// both the cached data and its name.
    /// </summary>
    private void UnregisterBusinessData()
    {
        if (_businessDataBaseCache != null && EconomyService.IsRegistered(this))
        {
            EconomyService.UnregisterEconomyProvider(this);
            _businessDataBaseCache.InvokeOnUnbound();
        }

        _businessDataBaseCache = null;
        dataName = null;
    }

    private BusinessDataBase GetBusinessFromDataManager(string name)
    {
        return DataManager.instance.GetBusinessDataFromName(name);
    }

    /// <summary>
    /// The data binds only once. Passing the same name again returns quietly, while a different
    /// name logs an error and keeps the existing binding.
    /// </summary>
    private void SetBusinessData(BusinessDataBase data)
    {
        if (data == null)
        {
            Debug.LogWarning("Business data to register is null, expecting [" + dataName + "]");
            return;
        }

        if (_businessDataBaseCache != null)
        {
            if (_businessDataBaseCache.name == data.name) return;
            Debug.LogError("Trying to register " + data.name + " instead of current " + _businessDataBaseCache.name);
            return;
        }

        if (_businessDataBaseCache == null)
        {
            _businessDataBaseCache = data;
            dataName = data.name;
        }
    }

    public int GetEconomyID()
    {
        return businessDataBase.name.GetHashCode();
    }
    
    public List<UpgradePerkType> GetUpgradePerkTypes()
    {
        return GetUpgradePerkTypes(cardUpgradeLevel);
    }

    /// <summary>
    /// Checks Payout, TimerReduction and Discount in that fixed order; TapPower is never added
    /// here. The capacity of 3 matches the three possible entries.
    /// </summary>
    public List<UpgradePerkType> GetUpgradePerkTypes(int level)
    {
        var perkTypes = new List<UpgradePerkType>(3);

        if (_businessDataBaseCache.HasUpgradePerkAtLevel(UpgradePerkType.Payout, level))
        {
            perkTypes.Add(UpgradePerkType.Payout);
        }

        if (_businessDataBaseCache.HasUpgradePerkAtLevel(UpgradePerkType.TimerReduction, level))
        {
            perkTypes.Add(UpgradePerkType.TimerReduction);
        }

        if (_businessDataBaseCache.HasUpgradePerkAtLevel(UpgradePerkType.Discount, level))
        {
            perkTypes.Add(UpgradePerkType.Discount);
        }

        return perkTypes;
    }

    public float GetDiscountMultiplier()
    {
        return GetDiscountMultiplier(cardUpgradeLevel);
    }

    /// <summary>
    /// Multiplies the discount factors of the first upgradeLevel bonuses, then those of every
    /// character that affects all businesses or targets this one. Example: with bonuses 1.1, 1.2
    /// and 1.5 at level 2, the result is 1.1 × 1.2 = 1.32, and a matching character with 1.05 makes
    /// it 1.386. A level of 0 or less skips every bonus.
    /// </summary>
    public float GetDiscountMultiplier(int upgradeLevel)
    {
        float payoutMultiplier = 1;

        // Upgrade bonuses
        for (int i = 0; i < _businessDataBaseCache.upgradeBonuses.Count; i++)
        {
            if (i >= upgradeLevel) break;
            payoutMultiplier *= _businessDataBaseCache.upgradeBonuses[i].discountMultiplier;
        }

        // Character bonuses
        foreach (Character character in UserData.current.characters)
        {
            if (character.characterData.affectAllBusinesses || character.characterData.upgradeBusinessData == _businessDataBaseCache)
            {
                payoutMultiplier *= character.GetDiscountMultiplier();
            }
        }

        return payoutMultiplier;
    }

    public virtual void Purchase()
    {
        // If the cash is short, nothing changes and no event is raised.
        if (UserData.current.cash >= _businessDataBaseCache.buyingCost)
        {
            purchased = true;
            level = 1;
            UpdateUpgradeMultipliers();
            BaseGameController.instance.user.userData.RemoveCurrency(
                UserData.Currency.Cash, 
                _businessDataBaseCache.buyingCost, 
                true,
                "Purchase Business", 
                _businessDataBaseCache.name, 
                "",
                "",
                "",
                "",
                0,
                0);

            if (onPurchased != null) onPurchased(this);
        }
    }

	/// <summary>
	/// Purchased is cleared first so that a default-owned business is bought again right away.
	/// Level and multipliers are then reset through ResetOnAscension.
	/// </summary>
	public virtual void ResetUserData()
    {
        purchased = false;
        cardUpgradeLevel = 1;

        if (_businessDataBaseCache.isPurchasedByDefault && !purchased)
        {
            Purchase();
        }

        ResetOnAscension();
    }

    public virtual void ResetOnAscension()
    {
        level = 1;
        UpdateUpgradeMultipliers();
    }

    public CardData GetCardData()
    {
        return _businessDataBaseCache.upgradeCardData;
    }

    public int GetNumberOfOwnedCards()
    {
        return UserData.current.cards.GetCardAmount(_businessDataBaseCache.upgradeCardData.cardType);
    }

    public UpgradeCosts GetUpgradeCosts()
    {
        // The cost table index is zero-based, so card upgrade level 1 reads the costs of the first
        // upgrade.
        return DataManager.instance.coreConfigurationData.GetUpgradeCostsByRarity(GetRarity(), cardUpgradeLevel - 1, false);
    }

    public string GetDisplayName()
    {
        return _businessDataBaseCache.displayName;
    }

    public string GetDescription()
    {
        return _businessDataBaseCache.description;
    }

    public int GetUpgradeLevel()
    {
        return cardUpgradeLevel;
    }

    public ItemRarity GetRarity()
    {
        return _businessDataBaseCache.businessRarity;
    }

    public Sprite GetCardSprite()
    {
        return _businessDataBaseCache.upgradeCardData.icon;
    }

    public UpgradeableType GetUpgradeableType()
    {
        return UpgradeableType.Business;
    }

    public void Upgrade()
    {
        // Costs are read before the level goes up, so they are the costs of the current step. A
        // null result means no upgrade happens.
        UpgradeCosts upgradeCosts = GetUpgradeCosts();
        if (upgradeCosts != null)
        {
            // The deductions below are logged with the new level, because the increment happens
            // first.
            cardUpgradeLevel += 1;

            if (upgradeCosts.cards > 0)
            {
                string cardName = businessDataBase.upgradeCardData.displayName;
                UserData.current.cards.RemoveCards(businessDataBase.upgradeCardData.cardType, upgradeCosts.cards, true, "Renovate Business", cardName, "business", businessDataBase.name, cardUpgradeLevel);
            }

            if (upgradeCosts.liquor > 0)
            {
                UserData.current.RemoveCurrency(UserData.Currency.Liquor, upgradeCosts.liquor, true, "Renovate Business", "", "business", "", _businessDataBaseCache.name, "", 0, cardUpgradeLevel);
            }

            if (upgradeCosts.cash > 0)
            {
                UserData.current.RemoveCurrency(UserData.Currency.Cash, upgradeCosts.cash, true, "Renovate Business", _businessDataBaseCache.name, "", "", "", "", cardUpgradeLevel, 0);
            }
            
            // Categorize business upgrades for Goal Tracking
            UserData.current.easyGoalState.businessUpgradesCompleted += 1;
            UserData.current.mediumGoalState.businessUpgradesCompleted += 1;
            UserData.current.hardGoalState.businessUpgradesCompleted += 1;
            
            // Recomputed after the level change so the discount includes the new bonus before
            // listeners hear of the upgrade.
            UpdateUpgradeMultipliers();

            if (onUpgraded != null) onUpgraded(this);
        }
    }
    
    /// <summary>
    /// Compares with the default equality comparer, so setting an equal value neither writes nor
    /// notifies.
    /// </summary>
    protected void SetPropertyAndNotify<T>(T value, string propertyName)
    {
        if (!EqualityComparer<T>.Default.Equals(GetProperty<T>(propertyName), value))
        {
            SetProperty(value, propertyName);
            InvokePropertyChanged(propertyName);
        }
    }

    protected void InvokePropertyChanged(string propertyName)
    {
        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
}
