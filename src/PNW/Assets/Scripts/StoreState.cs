/*
 * Keeps the store's three offered card slots and per-card purchase counts in GSObject-backed
 * properties, and rerolls the slots on a fixed interval. Setup rebuilds the candidate pool from
 * the current season's store cards the user can be awarded. It rerolls at once if no reset was
 * recorded or the interval has passed, then starts the reset timer. When that timer fires,
 * UpdateCards rerolls the slots, clears purchase counts and stamps a new reset time, and the
 * trigger is moved to the next interval. Slots are stored as card type names and resolved back to
 * CardData on every read, and property writes raise PropertyChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SoltaVex;
using SoltaVex.GenericStore;
using SoltaVex.Core;

public class StoreState : GSObject, INotifyPropertyChanged
{

	/// <summary>
	/// Set when Setup rerolls the cards; stays true until ResetCardsFlag clears it.
	/// </summary>
	private bool _cardsRefreshed = false;

	private TimerService.TimerEventRequest _resetTimer;

	/// <summary>
	/// Pool that GetAvailableCardData draws from and shrinks; UpdateAvailableCardDatas refills it.
	/// </summary>
	private List<CardData> _availableCardDatas;

	public StoreState() : base() {}

	public StoreState(UserData userData) : base()
	{
	}

	public event PropertyChangedEventHandler PropertyChanged;
	public event System.Action onCardsUpdated;

	public bool cardsRefreshed {
		get {
			return _cardsRefreshed;
		}
	}

	public System.DateTime lastStoreResetTime
	{
		get {
			return this.GetProperty<System.DateTime>( System.DateTime.MinValue );
		}
		set {
			this.SetPropertyAndNotify<System.DateTime>( value );
		}
	}

	/// <summary>
	/// Stored as the card type name, and each read parses it and searches DataManager's character
	/// and business data, so an empty value yields null.
	/// </summary>
	public CardData slot1CardData
	{
		get {
			return GetCardData( this.GetProperty<string>( string.Empty, "slot1CardData" ) );
		}
		set {
			// CallerMemberName supplies "slot1CardData" as the key, matching the getter's explicit
			// key; assigning null stores an empty string.
			this.SetPropertyAndNotify<string>( value != null ? value.cardType.ToString() : string.Empty );
		}
	}

	public CardData slot2CardData
	{
		get {
			return GetCardData( this.GetProperty<string>( string.Empty, "slot2CardData" ) );
		}
		set {
			this.SetPropertyAndNotify<string>( value != null ? value.cardType.ToString() : string.Empty );
		}
	}

	public CardData slot3CardData
	{
		get {
			return GetCardData( this.GetProperty<string>( string.Empty, "slot3CardData" ) );
		}
		set {
			this.SetPropertyAndNotify<string>( value != null ? value.cardType.ToString() : string.Empty );
		}
	}

	public class CardPurchaseData : GSObject
	{
		public CardPurchaseData() : base() {}

		public CardPurchaseData( string cardType, int amount ) : base()
		{
			this.cardType = cardType;
			this.amount = amount;
		}

		public string cardType
		{
			get {
				return this.GetProperty<string>();
			}
			set {
				this.SetProperty<string>( value );
			}
		}

		public int amount
		{
			get {
				return this.GetProperty<int>( 0 );
			}
			set {
				this.SetProperty<int>( value );
			}
		}
	}

	/// <summary>
	/// Backed by the "cardPurchases" list property, which UpdateCards clears, so counts cover only
	/// the current store cycle.
	/// </summary>
	private IEnumerable<CardPurchaseData> _cardPurchases
	{
		get {
			return GetEnumerableForListProperty<CardPurchaseData>( "cardPurchases" );
		}
	}

	/// <summary>
	/// Linear search by card type name: an existing record is incremented in place, otherwise a new
	/// record starts at 1, so two purchases of the same card leave one record with amount 2.
	/// </summary>
	public void AddCardPurchase( CardData cardData )
	{
		foreach( CardPurchaseData data in _cardPurchases )
		{
			if( data.cardType == cardData.cardType.ToString() )
			{
				data.amount ++;
				return;
			}
		}
		AddItemToListProperty<CardPurchaseData>( new CardPurchaseData( cardData.cardType.ToString(), 1 ), "cardPurchases" );
	}
		
	/// <summary>
	/// Returns 0 when the card has no record in the current cycle.
	/// </summary>
	public int GetCardPurchases( CardData cardData )
	{
		foreach( CardPurchaseData data in _cardPurchases )
		{
			if( data.cardType == cardData.cardType.ToString() )
			{
				return data.amount;
			}
		}
		return 0;
	}

	public bool IsCardAvailableForPurchase( CardData cardData )
	{
		// Each slot read re-resolves the stored name, so this can do up to three lookups.
		return cardData != null && ( slot1CardData == cardData || slot2CardData == cardData || slot3CardData == cardData );
	}

	public TimerService.TimerEventRequest resetTimer {
		get {
			return _resetTimer;
		}
	}

	public void Setup()
	{
		UpdateAvailableCardDatas();
		// Rerolls when no reset was ever recorded or the interval has passed; with an interval of
		// 3600 seconds and a last reset two hours ago, 7200 > 3600, so the slots are rerolled.
		if( lastStoreResetTime == System.DateTime.MinValue || ( TimerService.instance.now - lastStoreResetTime ).TotalSeconds > Singleton<DataManager>.instance.storeConfigurationData.cardResetIntervalSeconds )
		{
			_cardsRefreshed = true;
			ScreenManager.instance.storeScreen.ShowCardRefreshNotification();
			UpdateCards();
		}
		// Runs after any reroll so the trigger window starts at the updated lastStoreResetTime.
		CreateResetTimer();
	}

	public void CreateResetTimer()
	{
		// The trigger window runs from the last reset to one interval after it.
		_resetTimer = TimerService.instance.CreateTrigger( lastStoreResetTime, lastStoreResetTime.AddSeconds( Singleton<DataManager>.instance.storeConfigurationData.cardResetIntervalSeconds ), HandleResetTimerComplete, false );
		_resetTimer.id = "RESET STORE STATE";
		ScheduleNotification();
	}

	public void AmendTriggerTimer()
	{
		// Moves the existing trigger to the window built from the current lastStoreResetTime
		// instead of creating a second trigger.
		TimerService.instance.AmendTrigger( _resetTimer, lastStoreResetTime, lastStoreResetTime.AddSeconds( Singleton<DataManager>.instance.storeConfigurationData.cardResetIntervalSeconds ), HandleResetTimerComplete, false, true );
		ScheduleNotification();
	}

	private void ScheduleNotification()
	{
		// The cast to long drops the fractional part, so 59.9 seconds remaining schedules the
		// notification at 59.
		double seconds = _resetTimer.remainingTime.TotalSeconds;
		LocalNotificationService.instance.ScheduleNotification( "StoreCardsRefreshed", (long)seconds );
	}

	/// <summary>
	/// Clearing the slots lets GetAvailableCardData treat every pool card as unused.
	/// </summary>
	public void Reset()
	{
		lastStoreResetTime = System.DateTime.MinValue;
		slot1CardData = null;
		slot2CardData = null;
		slot3CardData = null;
	}

	public void Refresh()
	{
		if( _resetTimer == null )
		{
			CreateResetTimer();
		}
		else
		{
			AmendTriggerTimer();
		}
	}

	public void UpdateCards()
	{
		Reset();
		// Must follow Reset, which sets the time back to MinValue.
		lastStoreResetTime = TimerService.instance.now;
		UpdateAvailableCardDatas();
		// Each draw excludes cards already placed in earlier slots, so the three slots differ
		// while candidates remain.
		slot1CardData = GetAvailableCardData();
		slot2CardData = GetAvailableCardData();
		slot3CardData = GetAvailableCardData();
		ClearListProperty( "cardPurchases" );
		if( onCardsUpdated != null )
		{
			onCardsUpdated();
		}
	}

	private void UpdateAvailableCardDatas()
	{
		// Rebuilt from scratch; only season store cards that UserData.current.CanAwardCard accepts
		// enter the pool.
		_availableCardDatas = new List<CardData>();
		for( int i = 0; i < SeasonService.instance.currentSeasonData.storeCards.Count; i ++ )
		{
			if( UserData.current.CanAwardCard( SeasonService.instance.currentSeasonData.storeCards[i] ) )
			{
				_availableCardDatas.Add( SeasonService.instance.currentSeasonData.storeCards[i] );
			}
		}
	}

	private void HandleResetTimerComplete()
	{
		// UpdateCards stamps a new reset time, so the amended or new trigger covers the next
		// interval.
		UpdateCards();
		if( _resetTimer != null )
		{
			AmendTriggerTimer();
		}
		else
		{
			CreateResetTimer();
		}
	}

	private CardData GetAvailableCardData()
	{
		CardData returnValue = null;
		// Every drawn index is removed whether or not it is accepted, so the loop ends after at
		// most as many draws as the pool holds; with pool [A, B] and A already in slot 1, drawing
		// A discards it and the next draw can only give B.
		while( _availableCardDatas.Count > 0 )
		{
			int index = Random.Range( 0, _availableCardDatas.Count );
			if( _availableCardDatas[index] != slot1CardData && _availableCardDatas[index] != slot2CardData && _availableCardDatas[index] != slot3CardData )
			{
				returnValue = _availableCardDatas[index];
			}
			_availableCardDatas.RemoveAt( index );
			if( returnValue != null )
			{
				break;
			}
		}
		// With the pool exhausted, falls back to an unlocked character or a purchased,
		// season-active business card not already in a slot, and this can still be null.
		if( returnValue == null )
		{
			returnValue = GetRandomCardData();
		}
		return returnValue;
	}

	private CardData GetRandomCardData()
	{
		List<CardData> cardDatas = new List<CardData>();

		foreach( Character character in UserData.current.characters )
		{
			if( character != null && UserData.current.IsCharacterUnlocked( character ) && slot1CardData != character.GetCardData() && slot2CardData != character.GetCardData() && slot3CardData != character.GetCardData() )
			{
				cardDatas.Add( character.GetCardData() );
			}
		}

		foreach( Business business in UserData.current.businesses )
		{
			if( business != null && business.purchased && SeasonService.instance.currentSeasonData.IsBusinessActive( business.businessData ) && slot1CardData != business.GetCardData() && slot2CardData != business.GetCardData() && slot3CardData != business.GetCardData() )
			{
				cardDatas.Add( business.GetCardData() );
			}
		}

		if( cardDatas.Count > 0 )
		{
			return cardDatas[Random.Range( 0, cardDatas.Count )];
		}
		return null;
	}

	private CardData GetCardData( string cardTypeID )
	{
		if( string.IsNullOrEmpty( cardTypeID ) )
		{
			return null;
		}
		// Enum.Parse throws if the stored name is not a CardType member.
		CardType cardType = (CardType)System.Enum.Parse( typeof( CardType ), cardTypeID );
		// Character cards are searched before business cards, and the first matching
		// upgradeCardData is returned.
		List<CharacterData> characterDatas = Singleton<DataManager>.instance.allCharacterDatas.ToList();
		for( int i = 0; i < characterDatas.Count; i ++ )
		{
			if( characterDatas[i].upgradeCardData != null && characterDatas[i].upgradeCardData.cardType == cardType )
			{
				return characterDatas[i].upgradeCardData;
			}
		}

		List<BusinessData> businessDatas = Singleton<DataManager>.instance.allBusinessDatas.ToList();
		for( int i = 0; i < businessDatas.Count; i ++ )
		{
			if( businessDatas[i].upgradeCardData != null && businessDatas[i].upgradeCardData.cardType == cardType )
			{
				return businessDatas[i].upgradeCardData;
			}
		}

		return null;
	}

	private bool SetPropertyAndNotify<T>( T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "" )
	{
		// PropertyChanged is raised only when SetProperty reports true.
		if( SetProperty<T>( value, propertyName ) )
		{
			InvokePropertyChanged( propertyName );
			return true;
		}
		return false;
	}

	private void InvokePropertyChanged( string propertyName )
	{
		if( PropertyChanged != null )
		{
			PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
		}
	}

	public void ResetCardsFlag()
	{
		_cardsRefreshed = false;
	}
}
