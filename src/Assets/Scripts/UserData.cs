using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SoltaVex.GenericStore;
using SoltaVex.Services.Debugging;
using SoltaVex.Services.Mentor;
using SoltaVex.ThirdParty.TaskManager;
using UnityEngine;
using Debug = SoltaVex.Services.Debugging.Debug;

public partial class UserData : GSObject, INotifyPropertyChanged, IEconomyBindingProvider
{
    #region Events
    /// <summary>
    /// Occurs when this UserData instance has changed
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Singleton Access

    /// <summary>
    /// Provides quick access to the static singleton instance of <see cref="UserData"/>.
    /// </summary>
    public static UserData current
    {
        get
        {
            return (BaseGameController.instance.user != null) ? BaseGameController.instance.user.userData : null;
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// The backing field for the <see cref="cashPerSecond"/> property.
    /// </summary>
    private double _cashPerSecond = 0.0d;

    /// <summary>
    /// The task thats icrements the time since the last timer trunk for the tutorial.
    /// </summary>
    private TaskManager.TaskState _timerTrunkUpdateTask;
    #endregion

    #region Nested Types

    /// <summary>
    /// An enum of the characters unlock state
    /// </summary>
    private enum CharacterState 
    {
        /// <summary>
        /// The character has been owned by the player's account at some point during their playthrough
        /// </summary>
        Owned, 

        /// <summary>
        /// The character has not been owned by the player's account during their playthrough
        /// </summary>
        Unowned,

        /// <summary>
        /// The character is availble to be owned by the player within the current season
        /// </summary>
        InSeason
    }

    /// <summary>
    /// An enum specifying the types of currency in the game
    /// </summary>
    public enum Currency
    {
        /// <summary>
        /// Represents the in-game cash currency
        /// </summary>
        Cash,

        /// <summary>
        /// Represents in-game premium currency to be used in Cory's Store
        /// </summary>
        HashCoins,

        /// <summary>
        /// Represents the in-game liquor currency
        /// </summary>
        Liquor = 3,

        /// <summary>
        /// Represents US currency
        /// </summary>
        USD = 4, 

        /// <summary>
        /// Represents a null currency (i.e. something that should not be consumed)
        /// </summary>
        None = -1
    }
    #endregion

    public UserData()
    {
    }

    public UserData(User user)
    {
        this.user = user;
    }

    #region Ascension
    public event Action onAscensionStarted;
    public event Action onAscensionFinished;
    #endregion

    #region Events
    public event Action onGlobalBonusChanged;
    public event Action<Character> onCharacterAdded;
    public event Action onFreeCrateCollected;
    public event Action<CrateType> onCrateOpened;
    public event Action<CrateType> onCrateClosed;

    public event Action<bool> onMusicChanged;
    public event Action<bool> onSfxChanged;
    #endregion

    #region Properties

    public User user { get; private set; }

    #region EconomyData

    public string clientVersion
    {
        get { return GetProperty<string>(TrackedBundleVersion.Current.version, "clientVersion"); }
        set { SetProperty(value); }
    }

    public bool isSignedIntoNativeGameServices
    {
        get { return GetProperty<bool>("signedIn"); }
        set { SetProperty(value, "signedIn"); }
    }

    /// <summary>
    /// The current season index for the user's account.
    /// </summary>
    [EconomySubscription("playerSeason")]
    public int seasonIndex
    {
        get { return GetProperty<int>(0, "season"); }
        set { SetPropertyAndNotify(value, "season"); }
    }

    /// <summary>
    /// The cash crate level for the user's account.
    /// </summary>
    [EconomySubscription("cashCrateLevel")]
    public int cashCrateLevel
    {
        get { return GetProperty<int>(1, "cashCrateLevel"); }
        set { SetPropertyAndNotify(value, "cashCrateLevel"); }
    }

    /// <summary>
    /// Formatted date/time that the user most recently collected the em free trunk
    /// </summary>
    public DateTime lastCrateCollectTime
    {
        get { return GetProperty<DateTime>(DateTime.MinValue, "lastCrateCollectTime"); }

        set
        {
            SetPropertyAndNotify(value, "lastCrateCollectTime");
            secondsSinceLastTimerTrunk = (TimerService.instance.now - value).TotalSeconds;
        }
    }

    /// <summary>
    /// The number of seconds since the last timer trunk
    /// </summary>
    [EconomySubscription("secondsSinceLastTimerTrunk")]
    public double secondsSinceLastTimerTrunk
    {
        get { return GetProperty<double>(0.0); }
        set { SetPropertyAndNotify(value, "secondsSinceLastTimerTrunk"); }
    }

    public GoalState easyGoalState
    {
        get { return GetProperty(() => new GoalState(), "easyGoalState"); }
        set { SetPropertyAndNotify(value, "easyGoalState"); }
    }

    public GoalState mediumGoalState
    {
        get { return GetProperty(() => new GoalState(), "mediumGoalState"); }
        set { SetPropertyAndNotify(value, "mediumGoalState"); }
    }

    public GoalState hardGoalState
    {
        get { return GetProperty(() => new GoalState(), "hardGoalState"); }
        set { SetPropertyAndNotify(value, "hardGoalState"); }
    }

    [EconomySubscription("playerGoal")]
    public int goal
    {
        get { return easyGoalState.numGoalsComplete + mediumGoalState.numGoalsComplete + hardGoalState.numGoalsComplete; }
    }

    /// <summary>
    /// Is the performance collapse menu open or closed ?
    /// </summary>
    [Obsolete("Took out collapse tab")]
    public bool goalsOpen
    {
        get { return true; }
        set { }
    }

    /// <summary>
    /// Music on/off for the user's account.
    /// </summary>
    public bool musicOn
    {
        get { return GetProperty<bool>(true); }
        set
        {
            SetProperty(value);

            if (onMusicChanged != null)
                onMusicChanged(value);
        }
    }

    /// <summary>
    /// Sfx on/off for the user's account.
    /// </summary>
    public bool sfxOn
    {
        get { return GetProperty<bool>(true); }
        set
        {
            SetProperty(value);

            if (onSfxChanged != null)
                onSfxChanged(value);
        }
    }

    /// <summary>
    /// The amount of cash that has been earned in the player's current play through. The value returns
    /// to zero after a game Ascension.
    /// </summary>
    [EconomySubscription("cashEarnedSinceAscension")]
    public double cashEarnedSinceAscension
    {
        get { return GetProperty<double>("cashEarnedSinceAscension"); }

        private set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// The amount of cash that has been earned in the player's all play throughs. The value never resets.
    /// </summary>
    [EconomySubscription("lifeTimeCashEarned")]
    public double lifeTimeCashEarned
    {
        get { return GetProperty<double>("lifeTimeCashEarned"); }

        private set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// The amout of cash per second that the player has active at the moment.
    /// </summary>
    [EconomySubscription("cashPerSecond")]
    public double cashPerSecond
    {
        get
        {
            return _cashPerSecond;
        }

        private set
        {
            _cashPerSecond = value;

            InvokePropertyChanged("cashPerSecond");
        }
    }

    /// <summary>
    /// The current amount of real-time cash that the player has balanced, converted, and floored at the moment.
    /// </summary>
    [EconomySubscription("cash")]
    public double cash
    {
        get { return GetProperty<double>("cash"); }

        private set
        {
            if (SetPropertyAndNotify(value) && onCashChanged != null)
                onCashChanged(this, value);
        }
    }

    /// <summary>
    /// The current amount of liquor currency that the player has balanced, converted, and floored at the moment
    /// </summary>
    [EconomySubscription("liquors")]
    public double liquors
    {
        get { return GetProperty<double>("liquors"); }

        private set
        {
            if(SetPropertyAndNotify(value) && onLiquorsChanged != null)
            {
                onLiquorsChanged(this, value);
            }
        }
    }

    /// <summary>
    /// The total amount of characters unlocked by the player
    /// </summary>
    [EconomySubscription("characterCount")]
    public double characterCount
    {
        get
        {
            return characters.Count<Character>();
        }
    }

    /// <summary>
    /// Is this the first time the User as started the application
    /// </summary>
    public bool isFirstStart
    {
        get { return GetProperty<bool>(true); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// The number of premium hash currency your player has balanced, converted, and floored at the moment.
    /// </summary>
    public double hashCoins
    {
        get { return GetProperty<double>("hashCoins"); }

        private set
        {
            if (SetPropertyAndNotify(value) && onHashCoinsChanged != null)
                onHashCoinsChanged(this, value);
        }
    }

    /// <summary>
    /// The current screen identifier for the user's activity.
    /// </summary>
    public ScreenID lastScreenID
    {
        get { return (ScreenID)GetProperty<int>(1, "lastScreenID"); }
        set { SetPropertyAndNotify((int)value, "lastScreenID"); }
    }

    /// <summary>
    /// The time (in seconds) since the last start of the game.
    /// </summary>
    [Obsolete("This property is no longer used because of Stacking Video Ads. See 'adBonusEndTime' instead.")]
    public DateTime adBonusStartTime
    {
        get { return DateTime.MinValue; }
        set { }
    }

    /// <summary>
    /// The time (in seconds) when the ad bonus ends
    /// </summary>
    public DateTime adBonusEndTime
    {
        get { return GetProperty<DateTime>(DateTime.MinValue); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// The time (in seconds) when the liquor ad will be available on the map.
    /// </summary>
    public DateTime liquorAdAvailableTime
    {
        get { return GetProperty<DateTime>(DateTime.MinValue); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// The amount of cash the player has collected while they were away.
    /// </summary>
    public double cashWhileAway
    {
        get { return GetProperty<double>(0); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// Information about the state of the player's Trade.
    /// </summary>
    public TradeState tradeState
    {
        get { return GetProperty(() => new TradeState(this)); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// Information about the state of the Boss System.
    /// </summary>
    public BossState bossState
    {
        get { return GetProperty(() => new BossState(this)); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// Information about the state of the player's Finale Boss
    /// </summary>
    public FinaleBossState finaleBossState
    {
        get { return GetProperty(() => new FinaleBossState(this)); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// Information about the current contents of the store.
    /// </summary>
    public StoreState storeState
    {
        get { return GetProperty(() => new StoreState(this)); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// Information about the current states of notifications.
    /// </summary>
    public NotificationState notificationState
    {
        get { return GetProperty(() => new NotificationState()); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// Information about the current state of the promotions
    /// </summary>
    public PromoState promoState
    {
        get { return GetProperty(() => new PromoState()); }
        private set { SetProperty(value); }
    }

    #endregion

    #region Current Gameplay Data

    /// <summary>
    /// Highest level character ever gotten
    /// </summary>
    [EconomySubscription("highestCharacterLevel")]
    public int highestCharacterLevel
    {
        get { return GetProperty<int>(1); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// Highest level business ever bought
    /// </summary>
    [EconomySubscription("highestBusinessLevel")]
    public int highestBusinessLevel
    {
        get { return GetProperty<int>(0); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// A read-only collection of business currently owned by the player.
    /// </summary>
    public IEnumerable<Business> businesses
    {
        get { return GetEnumerableForListProperty<Business>("businesses"); }
    }

    /// <summary>
    /// Whether or not the user has opted-in to App Event Tracking or not.
    /// </summary>
    public bool limitAppEventUsage
    {
        get { return GetProperty<bool>(false); }
        set { SetProperty(value); }
    }


    public void AddBusiness(Business business)
    {
        AddItemToListProperty(business, "businesses");
    }

    public void RemoveBusiness(Business business)
    {
        RemoveItemFromListProperty(business, "businesses");
    }

    /// <summary>
    /// Whether or not we should show the app store review pop as a reminder.
    /// </summary>
    public bool rateGameReminder
    {
        get { return GetProperty<bool>(true); }
        set { SetPropertyAndNotify(value); }
    }

    /// <summary>
    /// The individual collections of cards that the player owns based on their rarity (e.g. common)
    /// </summary>
    public Cards cards
    {
        get { return GetProperty(() => new Cards(this)); }
        set { SetPropertyAndNotify(value); }
    }

    public string hashCoinsTestGroup
    {
        get { return GetProperty<string>(string.Empty, "hashCoinsTestGroup"); }
        set { SetProperty(value, "hashCoinsTestGroup"); }
    }

    public string hashCoinsTestName
    {
        get { return GetProperty<string>(string.Empty, "hashCoinsTestName"); }
        set { SetProperty(value, "hashCoinsTestName"); }
    }

    /// <summary>
    /// Is the player able to own cards of this type
    /// </summary>
    /// <param name="cardData">The CardData to check against</param>
    /// <returns></returns>
    public bool CanAwardCard(CardData cardData)
    {
        Character character = current.GetCharacterForCardType(cardData.cardType);

        if (character != null && current.IsCharacterUnlocked(character))
        {
            return true;
        }

        Business business = current.GetBusinessForCardType(cardData.cardType);

        if (business != null && business.purchased && SeasonService.instance.currentSeasonData.IsBusinessActive(business.businessData))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does the player have enough resources to make this Trade?
    /// </summary>
    /// <param name="tradeData"></param>
    /// <returns></returns>
    public bool CanAffordTrade(TradeData tradeData)
    {
        if (tradeData.takesCardData != null && cards.GetCardAmount(tradeData.takesCardData.cardType) < (int)tradeData.takesQuantity)
            return false;

        if (tradeData.takesCurrency != Currency.None && GetCurrencyQuantity(tradeData.takesCurrency) < tradeData.takesQuantity)
            return false;

        return true;
    }

    /// <summary>
    /// Can the user afford to upgrade the specified collectable beyond its current level
    /// </summary>
    /// <param name="cardUpgradeable"></param>
    /// <returns></returns>
    public bool CanAffordUpgrade(IUpgradeable cardUpgradeable)
    {
        UpgradeCosts upgradeCosts = cardUpgradeable.GetUpgradeCosts();

        if (upgradeCosts == null)
            return false;

        if (upgradeCosts.cards > 0 && cardUpgradeable.GetNumberOfOwnedCards() < upgradeCosts.cards)
            return false;

        if (upgradeCosts.liquor > 0 && liquors < upgradeCosts.liquor)
            return false;

        if (upgradeCosts.cash > 0 && cash < upgradeCosts.cash)
            return false;

        return true;
    }

    /// <summary>
    /// Can the player afford to purchase something requiring a given amount of a particular currency?
    /// </summary>
    /// <param name="currencyType">Type of currency</param>
    /// <param name="currencyAmount">Amount of currency</param>
    /// <returns></returns>
    public bool CanAfford(Currency currencyType, double currencyAmount)
    {
        bool canAfford = false;

        switch (currencyType)
        {
            case Currency.Cash:
                if (currencyAmount <= UserData.current.cash)
                    canAfford = true;
                break;
            case Currency.HashCoins:
                if (currencyAmount <= UserData.current.hashCoins)
                    canAfford = true;
                break;
            case Currency.Liquor:
                if (currencyAmount <= UserData.current.liquors)
                    canAfford = true;
                break;
            default:
                Debug.LogWarning("Currency type not defined");
                break;
        }

        return canAfford;
    }

    public IEnumerable<string> claimedCreditIDs
    {
        get { return GetEnumerableForListProperty<string>("claimedCreditIDs"); }
    }

    public void AddClaimedCreditID(string id)
    {
        AddItemToListProperty(id, "claimedCreditIDs");
    }

    public void RemoveClaimedCreditID(string id)
    {
        RemoveItemFromListProperty(id, "claimedCreditIDs");
    }

    public IEnumerable<Character> characters
    {
        get { return GetEnumerableForListProperty<Character>("characters"); }
    }

    /// <summary>
    /// Adds a Character character to the list of character owned by the user.
    /// Lets any character spitting upgrade cards.
    /// </summary>
    /// <param name="character">Character to add</param>
    /// <param name="refreshStoreState">Whether we should refresh the store on this cards. (You should set this to false when you are doing bulk character adds.)</param>
    public void AddCharacter(Character character, bool refreshStoreState)
    {
        AddItemToListProperty(character, "characters");

        InvokePropertyChanged("characterCount");

        if (refreshStoreState)
        {
            storeState.UpdateCards();
        }

        if (onCharacterAdded != null)
        {
            onCharacterAdded(character);
        }
    }

    /// <summary>
    /// Removes a Character from the list of character the user currently owns.
    /// </summary>
    /// <param name="character">Character to remove</param>
    public void RemoveCharacter(Character character)
    {
        RemoveItemFromListProperty(character, "characters");

        InvokePropertyChanged("characterCount");
    }

    /// <summary>
    /// Does the user meet the requirements to unlock a character? (Meets the seasons requirement and has not already unlocked)
    /// </summary>
    /// <param name="characterData">CharacterData to check</param>
    /// <returns></returns>
    public bool CanUnlockCharacter(CharacterData characterData)
    {
        return !IsCharacterUnlocked(characterData) && characterData.unlockSeason - 1 <= seasonIndex;
    }

    /// <summary>
    /// Determines whether the specified Character has been unlocked by the user.
    /// </summary>
    /// <param name="character">Character to check.</param>
    /// <returns><c>true</c> if the Character is unlocked, otherwise, <c>false</c>.</returns>
    public bool IsCharacterUnlocked(Character character)
    {
        return characters.Contains<Character>(character);
    }

    /// <summary>
    /// Determines whether the specified CharacterData has been unlocked by the user.
    /// </summary>
    /// <param name="characterData">CharacterData to check.</param>
    /// <returns><c>true</c> if the CharacterData is unlocked, otherwise, <c>false</c>.</returns>
    public bool IsCharacterUnlocked(CharacterData characterData)
    {
        return IsCharacterUnlocked(GetCharacterFromCharacterData(characterData));
    }

    public bool IsBusinessUnlocked(Business business)
    {
        return businesses.Contains<Business>(business);
    }

    public bool IsBusinessUnlocked(BusinessData businessData)
    {
        return IsBusinessUnlocked(GetBusinessFromBusinessData(businessData));
    }

    public Business GetBusinessWithAssociatedCharacter(CharacterData characterData)
    {
        foreach (Business business in businesses)
        {
            if (business.businessData.associatedCharacters.Contains(characterData))
            {
                return business;
            }
        }

        return null;
    }

    /// <summary>
    /// The total amount of common rarity characters currently unlocked by the player
    /// </summary>
    [EconomySubscription("commonCharactersOwned")]
    public int commonCharactersOwned
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Common, CharacterState.Owned);
        }
    }

    /// <summary>
    /// The total number of rare rarity characters currently unlocked by the player
    /// </summary>
    [EconomySubscription("rareCharactersOwned")]
    public int rareCharactersOwned
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Rare, CharacterState.Owned);
        }
    }

    /// <summary>
    /// The total number of epic rarity characters currently unlocked by the player
    /// </summary>
    [EconomySubscription("epicCharactersOwned")]
    public int epicCharactersOwned
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Epic, CharacterState.Owned);
        }
    }

    /// <summary>
    /// The total number of legendary rarity characters currently unlocked by the player
    /// </summary>
    [EconomySubscription("legendaryCharactersOwned")]
    public int legendaryCharactersOwned
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Legendary, CharacterState.Owned);
        }
    }

    /// <summary>
    /// The total amount of common rarity characters not unlocked by the user
    /// </summary>
    [EconomySubscription("commonCharactersNotOwned")]
    public int commonCharactersNotOwned
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Common, CharacterState.Unowned);
        }
    }

    /// <summary>
    /// The total number of rare rarity characters not unlocked by the user
    /// </summary>
    [EconomySubscription("rareCharactersNotOwned")]
    public int rareCharactersNotOwned
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Rare, CharacterState.Unowned);
        }
    }

    /// <summary>
    /// The total number of epic rarity characters not unlocked by the user
    /// </summary>
    [EconomySubscription("epicCharactersNotOwned")]
    public int epicCharactersNotOwned
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Epic, CharacterState.Unowned);
        }
    }
    /// <summary>
    /// The total number of legendary rarity characters not unlocked by the user
    /// </summary>
    [EconomySubscription("legendaryCharactersNotOwned")]
    public int legendaryCharactersNotOwned
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Legendary, CharacterState.Unowned);
        }
    }

    /// <summary>
    /// The total number of characters of common rareity that are available for the user to unlock within the current season.
    /// </summary>
    [EconomySubscription("commonCharactersInSeason")]
    public int commonCharactersInSeason
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Common, CharacterState.InSeason);
        }
    }

    /// <summary>
    /// The total number of characters of rare rareity that are available for the user to unlock within the current season.
    /// </summary>
    [EconomySubscription("rareCharactersInSeason")]
    public int rareCharactersInSeason
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Rare, CharacterState.InSeason);
        }
    }

    /// <summary>
    /// The total number of characters of epic rareity that are available for the user to unlock within the current season.
    /// </summary>
    [EconomySubscription("epicCharactersInSeason")]
    public int epicCharactersInSeason
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Epic, CharacterState.InSeason);
        }
    }
    /// <summary>
    /// The total number of characters of legendary rareity that are available for the user to unlock within the current season.
    /// </summary>
    [EconomySubscription("legendaryCharactersInSeason")]
    public int legendaryCharactersInSeason
    {
        get
        {
            return GetNumberOfCharactersOfRarity(ItemRarity.Legendary, CharacterState.InSeason);
        }
    }

    /// <summary>
    /// The total number of common business levels
    /// </summary>
    [EconomySubscription("maxCommonBusinessLevel")]
    public int maxCommonBusinessLevel
    {
        get { return DataManager.instance.coreConfigurationData.commonBusinessUpgradeCosts.Count; }
    }

    /// <summary>
    /// The total number of rare business levels
    /// </summary>
    [EconomySubscription("maxRareBusinessLevel")]
    public int maxRareBusinessLevel
    {
        get { return DataManager.instance.coreConfigurationData.rareBusinessUpgradeCosts.Count; }
    }

    /// <summary>
    /// The total number of epic business levels
    /// </summary>
    [EconomySubscription("maxEpicBusinessLevel")]
    public int maxEpicBusinessLevel
    {
        get { return DataManager.instance.coreConfigurationData.epicBusinessUpgradeCosts.Count; }
    }

    /// <summary>
    /// The total number of common character levels
    /// </summary>
    [EconomySubscription("maxCommonCharacterLevel")]
    public int maxCommonCharacterLevel
    {
        get { return DataManager.instance.coreConfigurationData.commonCharacterUpgradeCosts.Count; }
    }

    /// <summary>
    /// The total number of rare character levels
    /// </summary>
    [EconomySubscription("maxRareCharacterLevel")]
    public int maxRareCharacterLevel
    {
        get { return DataManager.instance.coreConfigurationData.rareCharacterUpgradeCosts.Count; }
    }

    /// <summary>
    /// The total number of epic character levels
    /// </summary>
    [EconomySubscription("maxEpicCharacterLevel")]
    public int maxEpicCharacterLevel
    {
        get { return DataManager.instance.coreConfigurationData.epicCharacterUpgradeCosts.Count; }
    }

    /// <summary>
    /// The total number of legendary character levels
    /// </summary>
    [EconomySubscription("maxLegendaryCharacterLevel")]
    public int maxLegendaryCharacterLevel
    {
        get { return DataManager.instance.coreConfigurationData.legendaryCharacterUpgradeCosts.Count; }
    }

    /// <summary>
    /// Returns the Character from character unlocked by the player that are of the specified rarirty and character unlock state
    /// </summary>
    /// <param name="rarity">The filterded rarity</param>
    /// <param name="state">character unlock state</param>
    /// <returns>the total charcter of the specified parameters.</returns>
    private int GetNumberOfCharactersOfRarity(ItemRarity rarity, CharacterState state)
    {
        int numCharactersOfRarity = 0;

        if (state == CharacterState.Owned)
        {
            foreach (Character characterInstance in this.characters)
            {
                if (characterInstance.characterData.characterRarity == rarity)
                {
                    numCharactersOfRarity++;
                }
            }
        }
        else if (state == CharacterState.Unowned)
        {
            List<ActiveBusinessData> activeBusinesses = SeasonService.instance.currentSeasonData.activeBusinesses;

            for (int i = 0; i < activeBusinesses.Count; ++i)
            {
                for (int j = 0; j < activeBusinesses[i].businessData.associatedCharacters.Count; ++j)
                {
                    if (activeBusinesses[i].businessData.associatedCharacters[j].characterRarity == rarity
                        && !IsCharacterUnlocked(activeBusinesses[i].businessData.associatedCharacters[j]))
                    {
                        numCharactersOfRarity++;
                    }
                }
            }

        }
        else if (state == CharacterState.InSeason)
        {
            List<ActiveBusinessData> activeBusinesses = SeasonService.instance.currentSeasonData.activeBusinesses;

            for (int i = 0; i < activeBusinesses.Count; ++i)
            {
                for (int j = 0; j < activeBusinesses[i].businessData.associatedCharacters.Count; ++j)
                {
                    if (activeBusinesses[i].businessData.associatedCharacters[j].characterRarity == rarity)
                    {
                        numCharactersOfRarity++;
                    }
                }
            }
        }

        return numCharactersOfRarity;
    }
    
    #endregion

    #region Timer Trunk
    public TimeSpan timeUntilFreeCrate
    {
        get
        {
            TimeSpan t = UserData.current.lastCrateCollectTime.Add(new TimeSpan(0, 0, (int)DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds)) - TimerService.instance.now;

            if (t.TotalSeconds >= 0)
            {
                return t;
            }
            
            return TimeSpan.Zero;
        }
    }
    #endregion
    #endregion

    #region Methods

    #region Base Game Controller
    public int GetEconomyID()
    {
        return ("UserData").GetHashCode();
    }

    public void PreServicesInitialization()
    {
    }

    public void PostServicesInitialization()
    {
        foreach (Business business in businesses)
        {
            business.Initialize();

            business.onBusinessBuilt += (Business obj) => CalculateCashPerSecond();
            business.onAutoCollectPurchased += (Business obj) => CalculateCashPerSecond();
            business.onUpgraded += (IUpgradeable obj) => CalculateCashPerSecond();
            business.onCustomersAdded += (Business obj) => CalculateCashPerSecond();
            business.onBreakpointReached += (BusinessData.Breakpoint obj) => CalculateCashPerSecond();
        }

        foreach (BusinessData businessData in DataManager.instance.defaultBusinessDatas)
        {
            if (!IsBusinessInitialized(businessData))
            {
                Business newBusinessInstance = new Business();
                newBusinessInstance.dataName = businessData.name;

                AddBusiness(newBusinessInstance);

                newBusinessInstance.Initialize();

                newBusinessInstance.onBusinessBuilt += (Business obj) => CalculateCashPerSecond();
                newBusinessInstance.onAutoCollectPurchased += (Business obj) => CalculateCashPerSecond();
                newBusinessInstance.onUpgraded += (IUpgradeable obj) => CalculateCashPerSecond();
                newBusinessInstance.onCustomersAdded += (Business obj) => CalculateCashPerSecond();
                newBusinessInstance.onBreakpointReached += (BusinessData.Breakpoint obj) => CalculateCashPerSecond();
            }
        }

        foreach (Character character in characters)
        {
            character.Initialize();
        }

        foreach (CharacterData characterData in DataManager.instance.allCharacterDatas)
        {
            if (characterData.ownedByDefault && !IsCharacterUnlocked(characterData))
            {
                Character newCharacterInstance = new Character(characterData);

                AddCharacter(newCharacterInstance, false);

                newCharacterInstance.Initialize();
            }
        }

        foreach (Business business in businesses)
        {
            business.PostUserDataInitialized();
        }

        CalculateCashPerSecond();

        tradeState.Setup();
        bossState.Setup();
        storeState.Setup();
        GoalService.instance.Setup();
    }
    #endregion

    #region Businesses

    private bool IsBusinessInitialized(BusinessData businessData)
    {
        foreach (Business business in businesses)
        {
            if (business.businessData == businessData)
            {
                return true;
            }
        }

        return false;
    }

    private void CalculateCashPerSecond()
    {
        _cashPerSecond = 0d;

        foreach (Business business in businesses)
        {
            if (business.hasAutoCollect && business.isBuilt)
            {
                _cashPerSecond += business.GetCurrentCashPerSecond();
            }
        }

        InvokePropertyChanged("cashPerSecond");
    }

    public double AveragePotentialCashPerSecond()
    {
        double maxPotential = 0d;

        int numBusinessesBuilt = 0;

        foreach (Business business in businesses)
        {
            if (business.isBuilt)
            {
                maxPotential += business.GetPotentialCashPerSecond();
                numBusinessesBuilt++;
            }
        }

        return maxPotential / numBusinessesBuilt;
    }

    #endregion

    #region Resetting

    public void ResetToDefaultValues()
    {
        Debug.Log("Resetting user values");

        Deactivate();

        isFirstStart = true;
        isSignedIntoNativeGameServices = false;

        seasonIndex = 0;

        cash = 0;
        liquors = 0;
        cashEarnedSinceAscension = 0;
        lifeTimeCashEarned = 0;
        hashCoins = 0;

        lastScreenID = ScreenID.Map;

        highestCharacterLevel = 1;
        highestBusinessLevel = 0;

        cashWhileAway = 0;

        cashCrateLevel = 1;

        lastCrateCollectTime = DateTime.MinValue;

        easyGoalState.Reset();
        mediumGoalState.Reset();
        hardGoalState.Reset();

        cards.Reset();

        tradeState.Reset(true);

        bossState.Reset(true);

        finaleBossState.Reset();

        storeState.Reset();

        DataManager.instance.adBonusData.DeactivateAdBonus();

        ClearListProperty("characters");

        foreach (Business business in businesses)
        {
            business.ResetUserData();
        }

        foreach (CharacterData characterData in DataManager.instance.allCharacterDatas)
        {
            if (characterData.ownedByDefault && !IsCharacterUnlocked(characterData))
            {
                AddCharacter(new Character(characterData), false);
            }
        }

        CalculateCashPerSecond();

        TradeService.instance.UpdateTrade();

        BossEventService.instance.UpdateBossEvent();

        Activate();
    }

    public void ResetOnAscension()
    {
        Deactivate();

        if (bossState.isBossActive)
        {
            bossState.bossSpawningBusiness.RemoveBossEvent();
        }

        Mentor.Instance.SendEvent(new SeasonSummaryEvent(this));
        Mentor.Instance.SendEvent(new ELRIRAActionEvent("reset", string.Format("Season {0}", seasonIndex + 1)));

        seasonIndex++;

        cashEarnedSinceAscension = 0;

        easyGoalState.Reset();
        mediumGoalState.Reset();
        hardGoalState.Reset();

        foreach (Business business in businesses)
        {
            business.ResetOnAscension();
        }

        CoryManager.Instance.ResetOnAscension();

        SeasonService.instance.UpdateSeason();

        UpdateStartingCashOnSeasonChanged();

        CalculateCashPerSecond();

        finaleBossState.Reset();

        tradeState.Reset(true);

        storeState.UpdateCards();

        TradeService.instance.QueueForTrade(true);

        BossEventService.instance.QueueForBossEvent(true);

        GoalService.instance.UpdateGoals(true);

        if (onAscensionStarted != null)
        {
            onAscensionStarted();
        }

        Activate();

        if (onAscensionFinished != null)
        {
            onAscensionFinished();
        }
    }
    #endregion

    #region Global Modifier
    public void HandleGlobalBonusChanged()
    {
        if(onGlobalBonusChanged != null)
        {
            onGlobalBonusChanged();
        }
    }
    #endregion
    #region Timer Trunk
    public void ResetFreeTrunkCrateTimer()
    {
        lastCrateCollectTime = TimerService.instance.now;

        if(onFreeCrateCollected != null)
        {
            onFreeCrateCollected();
        }
    }
    #endregion

    #region Currency
    /// <summary>
    /// Gets the quantity of a given currency
    /// </summary>
    /// <param name="currencyType">currency reward type</param>
    /// <returns>The current quantity of the given type</returns>
    public double GetCurrencyQuantity(Currency currencyType)
    {
        switch (currencyType)
        {
            case Currency.Cash:
                return cash;

            case Currency.HashCoins:
                return hashCoins;

            case Currency.Liquor:
                return liquors;

            default:
                Debug.LogWarning("Cannot Get Currency Quantity for thie currency type");
                return 0;
        }
    }

    /// <summary>
    /// Adds an amount of a given currency for a given reward
    /// </summary>
    /// <param name="currencyType">currency reward type</param>
    /// <param name="amount">The amount of that currency to add</param>
    /// <param name="source">The source of this currency</param>
    /// <param name="subSource">The subsource of this currency</param>
    /// <param name="itemType">The type of that item</param>
    /// <param name="itemName">The Name of item</param>
    public void AddCurrency(Currency currencyType, double amount, bool sendMentorEvent,
        string source = "", string subSource = "", string itemType = "", string itemSubType = "", 
        string itemName = "", string itemDisplayName = "", int numPurchases = 0, int itemCountPerPurchase = 0)
    {
        switch (currencyType)
        {
            case Currency.Cash:
                AddCash(amount);
                break;

            case Currency.HashCoins:
                AddHashCoins(amount);
                break;

            case Currency.Liquor:
                AddLiquors(amount);
                break;
        }

        if (sendMentorEvent)
        {
            if (currencyType == Currency.Cash)
            {
                ELRIRACashInEvent eventData = new ELRIRACashInEvent(amount, source, subSource, itemType, itemName, itemCountPerPurchase);
                Mentor.Instance.SendEvent(eventData);
            }
            else
            {
                ELRIRACurrencyEvent eventData = new ELRIRACurrencyEvent();
                eventData.AddCurrencyIn(currencyType, amount, source, subSource, itemType, itemSubType, itemName, numPurchases, itemCountPerPurchase, itemDisplayName);
                Mentor.Instance.SendEvent(eventData);
            }
        }
    }

    /// <summary>
    /// Removes an amount of a given currency for a given reward
    /// </summary>
    /// <param name="currencyType">currency reward type</param>
    /// <param name="amount">The amount of that currency to add</param>
    /// <param name="source">The source of this currency</param>
    /// <param name="subSource">The subsource of this currency</param>
    /// <param name="itemType">The type of that item</param>
    /// <param name="itemName">The Name of item</param>
    public void RemoveCurrency(Currency currencyType, double amount, bool sendMentorEvent,
        string source = "", string subSource = "", string itemType = "", string itemSubType = "",
        string itemName = "", string itemDisplayName = "", int numPurchases = 0, int itemCountPerPurchase = 0)
    {
        switch (currencyType)
        {
            case Currency.Cash:
                RemoveCash(amount);
                break;

            case Currency.HashCoins:
                RemoveHashCoins(amount);
                break;

            case Currency.Liquor:
                RemoveLiquors(amount);
                break;
        }

        if (sendMentorEvent)
        {
            if (currencyType == Currency.Cash)
            {
                ELRIRACashOutEvent eventData = new ELRIRACashOutEvent(amount, source, subSource, itemType, itemName, itemCountPerPurchase);
                Mentor.Instance.SendEvent(eventData);
            }
            else
            {
                ELRIRACurrencyEvent eventData = new ELRIRACurrencyEvent();
                eventData.AddCurrencyOut(currencyType, amount, source, subSource, itemType, itemSubType, itemName, numPurchases, itemCountPerPurchase, itemDisplayName);
                Mentor.Instance.SendEvent(eventData);
            }
        }
    }

    private List<CurrencyOffset> _currencyOffsets = new List<CurrencyOffset>();
    public void AddCurrencyOffset(Currency currencyType, double amount)
    {
        _currencyOffsets.Add(new CurrencyOffset(currencyType, amount));

        if (onCurrencyOffsetChanged != null)
            onCurrencyOffsetChanged(this, currencyType, amount);
    }

    public void ClearCurrencyOffset(Currency currencyType)
    {
        double removedOffsetValue = GetCurrencyOffset(currencyType);

        _currencyOffsets.RemoveAll(offset => offset.currencyType == currencyType);

        if (onCurrencyOffsetChanged != null)
            onCurrencyOffsetChanged(this, currencyType, -removedOffsetValue);
    }

    public double GetCurrencyQuantityWithOffset(Currency currencyType)
    {
        return GetCurrencyQuantity(currencyType) + GetCurrencyOffset(currencyType);
    }

    public double GetCurrencyOffset(Currency currencyType)
    {
        double totalOffset = 0d;
        foreach (CurrencyOffset offset in _currencyOffsets)
        {
            if (offset.currencyType == currencyType)
            {
                totalOffset += offset.amount;
            }
        }

        return totalOffset;
    }

    public event UserDataValueChangedHandler<double> onCashChanged;

    public event UserDataValueChangedHandler<double> onProductChanged;

    public event UserDataValueChangedHandler<double> onHashCoinsChanged;

    public event UserDataValueChangedHandler<double> onLiquorsChanged;

    public event UserCurrencyOffsetChangedHandler<double> onCurrencyOffsetChanged;

    private void AddCash(double amount)
    {
        cashEarnedSinceAscension += amount;
        lifeTimeCashEarned += amount;

        easyGoalState.cashCollected += amount;
        mediumGoalState.cashCollected += amount;
        hardGoalState.cashCollected += amount;

        cash += amount;
    }

    private void RemoveCash(double amount)
    {
        cash -= amount;
    }

    private void RemoveHashCoins(double amount)
    {
        easyGoalState.hashCoinsSpent += amount;
        mediumGoalState.hashCoinsSpent += amount;
        hardGoalState.hashCoinsSpent += amount;

        hashCoins = hashCoins - amount;
    }

    private void AddHashCoins(double amount)
    {
        hashCoins = hashCoins + amount;
    }

    private void AddLiquors(double amount)
    {
        easyGoalState.liquorCollected += amount;
        mediumGoalState.liquorCollected += amount;
        hardGoalState.liquorCollected += amount;

        liquors = liquors + amount;
    }

    private void RemoveLiquors(double amount)
    {
        easyGoalState.liquorSpent += amount;
        mediumGoalState.liquorSpent += amount;
        hardGoalState.liquorSpent += amount;

        liquors = liquors - amount;
    }

    #endregion

    #region Season
    public void RoundCashUp()
    {
        cash = Math.Ceiling(cash);
    }

    public void UpdateStartingCashOnSeasonChanged()
    {
        cash = SeasonService.instance.currentSeasonData.startingCash;
    }
    #endregion

    #region Character

    public Character GetCharacterFromCharacterData(CharacterData characterData)
    {
        foreach (Character character in characters)
        {
            if (character.characterData == characterData)
            {
                return character;
            }
        }

        return null;
    }

    public Character GetCharacterForCardType(CardType cardType)
    {
        foreach (Character characterInstance in characters)
        {
            if (characterInstance.characterData.upgradeCardData != null && characterInstance.characterData.upgradeCardData.cardType == cardType)
            {
                return characterInstance;
            }
        }

        return null;
    }
    #endregion

    #region Business
    public Business GetBusinessForCardType(CardType cardType)
    {
        foreach (Business businessInstance in businesses)
        {
            if (businessInstance.businessData.upgradeCardData.cardType == cardType)
            {
                return businessInstance;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets either the business or the character from a card data
    /// </summary>
    /// <param name="cardData"></param>
    /// <returns></returns>
    public IUpgradeable GetCardUpgradeableFromCardData(CardData cardData)
    {
        IUpgradeable upgradeable = GetBusinessForCardType(cardData.cardType);

        if (upgradeable == null)
        {
            upgradeable = GetCharacterForCardType(cardData.cardType);
        }

        return upgradeable;
    }

    public Business GetBusinessFromBusinessData(BusinessData businessData)
    {
        return businesses.Where(business => business.businessData == businessData).SingleOrDefault();
    }

    public int GetTotalCustomers()
    {
        int totalCustomers = 0;

        foreach (Business business in businesses)
        {
            if (business.isBuilt)
            {
                totalCustomers += business.level;
            }
        }

        return totalCustomers;
    }

    #endregion

    #region Ad Bonus

    public void UpdateAdBonus()
    {
        if (adBonusEndTime > TimerService.instance.now)
        {
            DataManager.instance.adBonusData.ActivateAdBonus();
        }
        else
        {
            DataManager.instance.adBonusData.DeactivateAdBonus();
        }
    }
    #endregion

    #region Idle Reward

    /// <summary>
    /// Returns the total amount of earned cash (while away) from all businesses.
    /// </summary>
    public void BusinessAwayReward()
    {
        startTime = TimerService.instance.now;
        lastStartTime = GenericStore.instance.LastSavedTime;

        cashWhileAway = GetIdleRewardAmount(startTime);

        if (cashWhileAway > 0d)
        {
            this.AddCash(cashWhileAway);
        }
    }

    public System.DateTime lastStartTime = System.DateTime.MinValue;
    public System.DateTime startTime = System.DateTime.MinValue;

    /// <summary>
    /// Gets the amount of IDLE cash available at the time of last save.
    /// </summary>
    /// <returns></returns>
    public double BusinessCashPerSecond()
    {
        double cashPerSecond = 0;
        foreach (Business business in this.businesses)
        {
            cashPerSecond += business.GetCurrentCashPerSecond();
        }

        return cashPerSecond;
    }

    /// <summary>
    /// Gets the amount of cash earned since the last time the application was loaded.
    /// </summary>
    /// <param name="finishingTime"></param>
    /// <returns></returns>
    public double GetIdleRewardAmount(System.DateTime finishingTime)
    {
        double idleRewardAmount = 0;

        bool isAdBonusActive = DataManager.instance.adBonusData.GetBonusModifier().isActive;

        foreach (Business business in businesses)
        {
            if (business.hasAutoCollect)
            {
                int cyclesWithSilverBonus, cyclesWithoutBonus;

                business.GetMissedCyclesInfos(finishingTime, out cyclesWithSilverBonus, out cyclesWithoutBonus);

                if (cyclesWithSilverBonus > 0)
                {
					DataManager.instance.adBonusData.GetBonusModifier().Activate(null);

                    double cashReward = business.GetCurrentPayout() * cyclesWithSilverBonus;

                    idleRewardAmount += cashReward;

                    DataManager.instance.adBonusData.GetBonusModifier().Deactivate();
                }

                if (cyclesWithoutBonus > 0)
                {
					DataManager.instance.adBonusData.GetBonusModifier().Deactivate();

                    double cashReward = business.GetCurrentPayout() * cyclesWithoutBonus;

                    idleRewardAmount += cashReward;
                }
            }
        }

        if (isAdBonusActive)
        {
			DataManager.instance.adBonusData.GetBonusModifier().Activate(null);
        }

        return idleRewardAmount;
    }

    #endregion

    #region Time Hacking
    public void BusinessSkipTime(double timeInHours)
    {
        foreach (Business business in this.businesses)
        {
            business.SkipTime(timeInHours);
        }
    }

    public void StoreSkipTime(double timeInHours)
    {
        if (UserData.current.storeState.lastStoreResetTime != System.DateTime.MinValue)
        {
            UserData.current.storeState.lastStoreResetTime = TimerService.instance.now.AddHours(-timeInHours);

            UserData.current.storeState.Refresh();
        }
    }

    public void LiquorAdSkipTime(double timeInHours)
    {
        ScreenManager.instance.mapScreen.liquorAdController.SkipTime(timeInHours);
    }

    public void SkipTime(double timeInHours)
    {
        BusinessSkipTime(timeInHours);

        StoreSkipTime(timeInHours);

        LiquorAdSkipTime(timeInHours);

        TradeService.instance.SkipTime(timeInHours);
    }

    #endregion

    #region Activation / Deactivation
    public void Activate()
    {
        foreach (Business business in businesses)
        {
            foreach (BusinessData.Breakpoint unlockedBreakpoint in business.unlockedBreakpoints)
            {
                foreach (UnlockAction unlockAction in unlockedBreakpoint.unlockActions)
                {
                    unlockAction.Perform();
                }
            }
        }

        BusinessAwayReward();

        UpdateAdBonus();

        if (_timerTrunkUpdateTask != null)
            _timerTrunkUpdateTask.Stop();

        _timerTrunkUpdateTask = TaskManager.CreateTask(UpdateSecondsSinceTimerTrunk());
        _timerTrunkUpdateTask.Start();
    }

    public void Deactivate()
    {
        foreach (Business business in businesses)
        {
            foreach (BusinessData.Breakpoint unlockedBreakpoint in business.unlockedBreakpoints)
            {
                foreach (UnlockAction unlockAction in unlockedBreakpoint.unlockActions)
                {
                    unlockAction.Undo();
                }
            }
        }

        if (_timerTrunkUpdateTask != null)
            _timerTrunkUpdateTask.Stop();

        _timerTrunkUpdateTask = null;
    }
    #endregion

    #region CrateUnlocked
    public void AddCrate(CrateType crateType, int amount)
    {
        easyGoalState.cratesOpened.AddCrate(crateType, amount);
        mediumGoalState.cratesOpened.AddCrate(crateType, amount);
        hardGoalState.cratesOpened.AddCrate(crateType, amount);

        if (crateType == CrateType.Timer)
        {
            lastCrateCollectTime = TimerService.instance.now;

            if (notificationState.permissionRequested)
            {
                float timerTrunkInterval = DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds;

                LocalNotificationService.instance.ScheduleNotification("TimerTrunk", (long)timerTrunkInterval);
            }
        }

        if (onCrateOpened != null)
        {
            onCrateOpened(crateType);
        }
    }

    public void CloseCrate(CrateType crateType)
    {
        if (onCrateClosed != null)
        {
            onCrateClosed(crateType);
        }
    }
    #endregion

    #region Goals

    public bool IsGoalComplete(GoalTargetData goalTargetData)
    {
        if (SeasonService.instance.currentSeasonData.easyGoals.Contains(goalTargetData))
        {
            return easyGoalState.IsGoalIndexComplete(SeasonService.instance.currentSeasonData.easyGoals.IndexOf(goalTargetData));
        }
        else if (SeasonService.instance.currentSeasonData.mediumGoals.Contains(goalTargetData))
        {
            return mediumGoalState.IsGoalIndexComplete(SeasonService.instance.currentSeasonData.mediumGoals.IndexOf(goalTargetData));
        }
        else if (SeasonService.instance.currentSeasonData.hardGoals.Contains(goalTargetData))
        {
            return hardGoalState.IsGoalIndexComplete(SeasonService.instance.currentSeasonData.hardGoals.IndexOf(goalTargetData));
        }

        return false;
    }
    
    /// <summary>
    /// Returns the amount of a certain crate type opened on a certain cycle
    /// </summary>
    /// <param name="goalTargetData"></param>
    /// <param name="crateType"></param>
    /// <returns></returns>
    public int GetCrateTypeAmount(GoalTargetData goalTargetData, CrateType crateType)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.cratesOpened.GetCrateTypeAmount(crateType);
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.cratesOpened.GetCrateTypeAmount(crateType);
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.cratesOpened.GetCrateTypeAmount(crateType);
        }

        return 0;
    }

    public double GetGoalCashCollected(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.cashCollected;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.cashCollected;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.cashCollected;
        }

        return 0;
    }

    public double GetGoalDynamicCashRequired(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.currentDynamicCashCollectRequired;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.currentDynamicCashCollectRequired;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.currentDynamicCashCollectRequired;
        }

        return 0;
    }

    public double GetGoalLiquorCollected(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.liquorCollected;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.liquorCollected;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.liquorCollected;
        }

        return 0;
    }

    public double GetGoalLiquorSpent(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.liquorSpent;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.liquorSpent;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.liquorSpent;
        }

        return 0;
    }

    public double GetGoalHashCoinsSpent(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.hashCoinsSpent;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.hashCoinsSpent;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.hashCoinsSpent;
        }

        return 0;
    }

    public double GetGoalCardsCollected(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.cardsCollected;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.cardsCollected;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.cardsCollected;
        }

        return 0;
    }

    public int GetGoalTradesCompleted(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.tradesCompleted;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.tradesCompleted;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.tradesCompleted;
        }

        return 0;
    }

    public int GetGoalBusinessUpgradesCompleted(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.businessUpgradesCompleted;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.businessUpgradesCompleted;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.businessUpgradesCompleted;
        }

        return 0;
    }

    public int GetGoalCharacterUpgradesCompleted(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.characterUpgradesCompleted;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.characterUpgradesCompleted;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.characterUpgradesCompleted;
        }

        return 0;
    }

    public int GetGoalCustomersPurchased(GoalTargetData goalTargetData)
    {
        if (goalTargetData == GoalService.instance.easyGoalTargetData)
        {
            return easyGoalState.customersPurchased;
        }
        else if (goalTargetData == GoalService.instance.mediumGoalTargetData)
        {
            return mediumGoalState.customersPurchased;
        }
        else if (goalTargetData == GoalService.instance.hardGoalTargetData)
        {
            return hardGoalState.customersPurchased;
        }

        return 0;
    }

    #endregion

    #region Property Changed
    
    /// <summary>
    /// Sets the value and invokes the property changed event for this instance if there has been an actual change to the value
    /// </summary>
    /// <typeparam name="T">Type of property value</typeparam>
    /// <param name="value">The new value of this property</param>
    /// <param name="propertyName">The property name. Automatically set to the containing property name if called within the properties setter.</param>
    /// <returns></returns>
    private bool SetPropertyAndNotify<T>(T value, [CallerMemberName]string propertyName = null)
    {
        if (SetProperty(value, propertyName))
        {
            InvokePropertyChanged(propertyName);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Invokes the property changed event for this received instance
    /// </summary>
    /// <param name="propertyName">The property that has changed</param>
    private void InvokePropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion

    #region Tutorial
    /// <summary>
    /// Updates the property field keeping track of the total number of seconds that have passed since the user fell the timer trunk.
    /// </summary>
    /// <returns>just here to satisfy the Task syntax</returns>
    private IEnumerator UpdateSecondsSinceTimerTrunk()
    {
        while (true)
        {
            if (TimerService.instance != null)
                secondsSinceLastTimerTrunk = (TimerService.instance.now - lastCrateCollectTime).TotalSeconds;

            yield return new WaitForSeconds(1f);
        }
    }
    #endregion
    #endregion
}
