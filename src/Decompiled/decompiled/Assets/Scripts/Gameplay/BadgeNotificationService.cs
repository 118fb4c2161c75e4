/*
 * Keeps badge flags telling menus whether the player can afford character or business upgrades,
 * has trunks ready, can buy a store card, or has new characters or refreshed store cards to look
 * at. Setup must run once after UserData.current exists: it subscribes to user, card, crate and
 * store events and computes the affordability flags before marking the service initialized.
 * Currency changes re-run the trunk, store-card and upgrade checks, and most updates end by
 * raising OnAffordableItemChanged so listeners re-read the flags. The new-character and
 * refreshed-card flags stay set until the screen showing them calls the matching reset method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BadgeNotificationService : ServiceBase
{
    private static BadgeNotificationService _instance;
    private bool _hasAffordableCharacters;
    private bool _hasAffordableBusinessUpgrades;
    private bool _hasTimedTrunks;
    private bool _hasAffordableNonTimedTrunks;
    private bool _hasAffordableTrunks;
    private bool _hasAffordableStoreCards;
    private bool _storeCardsRefreshed;
    private bool _isInitialized;
    private bool _newCharacterAdded;
    /// <summary>
    /// One trigger that re-runs UpdateTrunkStatus when the timed trunk cooldown ends; it is created
    /// on first need and amended afterwards.
    /// </summary>
    private TimerService.TimerEventRequest _timerTrunks;
    private List<Character> _newCharacterList = new List<Character>();

    /// <summary>
    /// Searches the scene on first access and caches the result; if no instance exists it returns
    /// null and searches again on every access.
    /// </summary>
    public static BadgeNotificationService instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<BadgeNotificationService>();
            }
            return _instance;
        }
    }
    private event System.Action _onAffordableItemChanged;
    /// <summary>
    /// Subscribers get no values and must re-read the Has... properties when this fires.
    /// </summary>
    public event System.Action OnAffordableItemChanged {
        add { _onAffordableItemChanged += value; }
        remove { _onAffordableItemChanged -= value; }
    }
    public bool isInitialized {
        get {
            return _isInitialized;
        }
    }
    public bool HasBreakpoints {
        get {
            return false;
        }
    }
    public bool HasAffordableBusinessUpgrades {
        get {
            return _hasAffordableBusinessUpgrades;
        }
    }
    public bool HasAffordableCharacterUpgrades {
        get {
            return _hasAffordableCharacters;
        }
    }
    public bool HasTimedTrunks {
        get {
            return _hasTimedTrunks;
        }
    }
    public bool HasAffordableNonTimedTrunks {
        get {
            return _hasAffordableNonTimedTrunks;
        }
    }
    public bool HasAffordableTrunks {
        get {
            return _hasAffordableTrunks;
        }
    }
    public bool HasAffordableStoreCards {
        get {
            return _hasAffordableStoreCards;
        }
    }
    public bool IsNotificationRegisteredForBusinessUpgradeScreen {
        get {
            return HasAffordableBusinessUpgrades;
        }
    }
    public bool IsNotificationRegisteredForCharacterScreen {
        get {
            // The character badge also shows for newly added characters until
            // ResetNewCharacterFlag clears them.
            return HasAffordableCharacterUpgrades || _newCharacterAdded;
        }
    }
    public bool IsNotificationRegisteredForStore {
        get {
            // Combines trunk availability with refreshed store cards; HasAffordableStoreCards is
            // not part of it.
            return HasAffordableTrunks || HasAffordableNonTimedTrunks || _storeCardsRefreshed;
        }
    }
    /// <summary>
    /// Needs UserData.current and its storeState already loaded; isInitialized turns true only
    /// after all checks below have run.
    /// </summary>
    public void Setup()
    {
        UserData.current.onCharacterAdded += HandleCharacterAdded;
        UserData.current.onCashChanged += UserCurrencyChanged;
        UserData.current.onHashCoinsChanged += UserCurrencyChanged;
        UserData.current.onLiquorsChanged += UserCurrencyChanged;
        UserData.current.onAscensionStarted += NewSeasonStarted;
        UserData.current.cards.onCardsChanged += CardsChanged;
        UserData.current.onCrateOpened += TrunkOpened;
        UserData.current.storeState.onCardsUpdated += HandleCardsUpdated;
        CheckNotifications();
        UpdateTrunkStatus();
        UpdateStoreCardNotification();
        CheckCardsRefreshed();
        _isInitialized = true;
    }
    /// <summary>
    /// Compares with == against the characters recorded by HandleCharacterAdded since the last
    /// reset.
    /// </summary>
    public bool IsNewCharacter(Character character)
    {
        for (int i = 0; i < _newCharacterList.Count; i++) {
            if (_newCharacterList[i] == character) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Moves the store's refreshed-cards flag into the local badge flag and clears it in the store,
    /// so the badge then lasts until ResetCardsUpdatedFlag.
    /// </summary>
    private void CheckCardsRefreshed()
    {
        if (UserData.current.storeState.cardsRefreshed) {
            HandleCardsUpdated();
            UserData.current.storeState.ResetCardsFlag();
        }
    }
    private void HandleCardsUpdated()
    {
        _storeCardsRefreshed = true;
        RaiseAffordableItemChanged();
    }
    public void ResetCardsUpdatedFlag()
    {
        _storeCardsRefreshed = false;
        RaiseAffordableItemChanged();
    }
    private void HandleCharacterAdded(Character character)
    {
        // Special characters never set the badge; the same character added twice is listed twice.
        if (character.characterData.specialCharacter == SpecialCharacterType.None) {
            _newCharacterAdded = true;
            _newCharacterList.Add(character);
            RaiseAffordableItemChanged();
        }
    }
    public void ResetNewCharacterFlag()
    {
        _newCharacterAdded = false;
        _newCharacterList.Clear();
        RaiseAffordableItemChanged();
    }
    private void NewSeasonStarted()
    {
        CheckNotifications();
        // Runs UpdateTrunkStatus again after the full check, using no crate type.
        TrunkOpened(CrateType.None);
    }
    public void CheckNotifications()
    {
        UserData user = UserData.current;
        // Cash is passed only to fit the handler signature; UserCurrencyChanged ignores the value,
        // so every currency triggers the same full recheck.
        UserCurrencyChanged(user, user.cash);
    }
    private void UserCurrencyChanged(UserData user, double newValue)
    {
        UpdateTrunkStatus();
        UpdateStoreCardNotification();
        CardsChanged();
    }
    private void CardsChanged()
    {
        // Each search stops at the first affordable item; with no characters or businesses the
        // flags stay false.
        _hasAffordableCharacters = false;
        List<Character> characters = UserData.current.characters.ToList();
        for (int i = 0; i < characters.Count; i++) {
            if (UserData.current.CanAffordUpgrade(characters[i])) {
                _hasAffordableCharacters = true;
                break;
            }
        }
        _hasAffordableBusinessUpgrades = false;
        List<Business> businesses = UserData.current.businesses.ToList();
        for (int i = 0; i < businesses.Count; i++) {
            // Skips unpurchased businesses and, when season data exists, those the current season
            // marks inactive; with no season data every purchased business counts.
            if (!businesses[i].purchased || SeasonService.instance.currentSeasonData != null && !SeasonService.instance.currentSeasonData.IsBusinessActive(businesses[i].businessData)) {
                continue;
            }
            if (UserData.current.CanAffordUpgrade(businesses[i])) {
                _hasAffordableBusinessUpgrades = true;
                break;
            }
        }
        RaiseAffordableItemChanged();
    }
    private void TrunkOpened(CrateType crateType)
    {
        UpdateTrunkStatus();
    }
    private void UpdateTrunkStatus()
    {
        if (null != SeasonService.instance && null != SeasonService.instance.currentSeasonData && SeasonService.instance.currentSeasonData.HasTimedCrates()) {
            // Time left is last collect time plus the configured interval, truncated to whole
            // seconds, minus now. With an interval of 3600 s and a collect 1000 s ago, remaining
            // is 2600 s, so a timer fires in 2600 s and this method runs again.
            TimeSpan remaining = UserData.current.lastCrateCollectTime.Add(new TimeSpan(0, 0, (int)SoltaVex.Singleton<DataManager>.instance.storeConfigurationData.timerTrunkIntervalSeconds)) - TimerService.instance.now;
            if (remaining.TotalSeconds <= 0d) {
                _hasTimedTrunks = true;
            } else {
                _hasTimedTrunks = false;
                // Amends the existing trigger rather than creating another, so repeated checks
                // keep one scheduled timer.
                if (_timerTrunks != null) {
                    TimerService.instance.AmendTrigger(_timerTrunks, TimerService.instance.now, TimerService.instance.now.AddSeconds(remaining.TotalSeconds), UpdateTrunkStatus, false, true);
                } else {
                    _timerTrunks = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(remaining.TotalSeconds), UpdateTrunkStatus, false);
                    _timerTrunks.id = "TRUNK TIMER";
                }
            }
            _hasAffordableNonTimedTrunks = SeasonService.instance.currentSeasonData.HasAffordableCrates();
            _hasAffordableTrunks = _hasTimedTrunks || _hasAffordableNonTimedTrunks;
        } else {
            // Without season data or timed crates no timer is scheduled and timed trunks stay off.
            _hasTimedTrunks = false;
        }
        // Recomputed whatever the branch above did; false when there is no season data.
        _hasAffordableNonTimedTrunks = false;
        if (null != SeasonService.instance && null != SeasonService.instance.currentSeasonData) {
            _hasAffordableNonTimedTrunks = SeasonService.instance.currentSeasonData.HasAffordableCrates();
        }
        _hasAffordableTrunks = _hasTimedTrunks || _hasAffordableNonTimedTrunks;
        RaiseAffordableItemChanged();
    }
    public bool CanAffordStoreCard(CardData cardData)
    {
        // Rarity decides which currency pays and the store config gives the cost; a balance of 500
        // against a cost of 500 counts as affordable.
        IUpgradeable upgradeable = UserData.current.GetCardUpgradeableFromCardData(cardData);
        ItemRarity rarity = upgradeable.GetRarity();
        UserData.Currency currency = SoltaVex.Singleton<DataManager>.instance.storeConfigurationData.GetCurrencyForCardRarity(rarity);
        double cost = SoltaVex.Singleton<DataManager>.instance.storeConfigurationData.GetCostForUpgradeable(upgradeable);
        return UserData.current.GetCurrencyQuantity(currency) >= cost;
    }
    /// <summary>
    /// Checks slots 1 to 3 in order and stops at the first non-empty affordable one; empty slots
    /// are skipped and if none passes the flag is false. Raises no event itself, so callers that
    /// raise afterwards publish the result.
    /// </summary>
    public void UpdateStoreCardNotification()
    {
        if (UserData.current.storeState.slot1CardData != null && CanAffordStoreCard(UserData.current.storeState.slot1CardData)) {
            _hasAffordableStoreCards = true;
            return;
        }
        if (UserData.current.storeState.slot2CardData != null && CanAffordStoreCard(UserData.current.storeState.slot2CardData)) {
            _hasAffordableStoreCards = true;
            return;
        }
        if (UserData.current.storeState.slot3CardData != null && CanAffordStoreCard(UserData.current.storeState.slot3CardData)) {
            _hasAffordableStoreCards = true;
            return;
        }
        _hasAffordableStoreCards = false;
    }
    private void RaiseAffordableItemChanged()
    {
        if (_onAffordableItemChanged != null) {
            _onAffordableItemChanged();
        }
    }
}
