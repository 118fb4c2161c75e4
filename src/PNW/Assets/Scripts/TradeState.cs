/*
 * Tracks the active trade and the names of completed trades in GSObject-backed properties. Only
 * the trade's name and spawn time are stored as properties, and the TradeData object lives in a
 * field. Setup must therefore call UpdateCurrentTrade to rebuild it by matching the stored name
 * against the current season's available trades. Setting currentTradeData keeps the stored name in
 * step, and property writes raise PropertyChanged.
 */
using System.ComponentModel;
using System.Collections.Generic;
using SoltaVex.GenericStore;

public class TradeState : GSObject, INotifyPropertyChanged 
{
	private TradeData _currentTradeData;

	/// <summary>
	/// Called when a property changes value.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;

	public TradeState() : base() {}

	public TradeState( UserData userData ) : base()
	{
		// Clears the completed-trades list as well as the active trade.
		Reset( true );
	}

	/// <summary>
	/// Trade time
	/// </summary>
	public System.DateTime tradeSpawnTime
	{
		get {
			return this.GetProperty<System.DateTime>( System.DateTime.MinValue );
		}
		set {
			this.SetPropertyAndNotify<System.DateTime>( value );
		}
	}

	/// <summary>
	/// Current trade data name
	/// </summary>
	public string currentTradeDataName
	{
		get {
			return this.GetProperty<string>();
		}
		set {
			this.SetPropertyAndNotify<string>( value );
		}
	}

	public TradeData currentTradeData
	{
		get {
			return _currentTradeData;
		}
		// Writes the name first so the stored property and the field agree; null stores an empty
		// string.
		set {
			if( value != null )
			{
				currentTradeDataName = value.name;
			}
			else
			{
				currentTradeDataName = string.Empty;    
			}
			_currentTradeData = value;
		}
	}

	public IEnumerable<string> completedTrades
	{
		get {
			return this.GetEnumerableForListProperty<string>( "completedTrades" );
		}
	}

	/// <summary>
	/// Resets trade properties
	/// </summary>
	public void Reset( bool clearList = false )
	{
		tradeSpawnTime = System.DateTime.MinValue;
		currentTradeData = null;
		// Without clearList the completed-trades history is kept.
		if( clearList )
		{
			ClearListProperty( "completedTrades" );
		}
	}

	public void Setup()
	{
		UpdateCurrentTrade();
	}

	public void UpdateCurrentTrade()
	{
		// Skips the lookup when no trade name is stored or no season is loaded; if no trade
		// matches, the cached object is left unchanged.
		if( currentTradeDataName != string.Empty && SeasonService.instance.currentSeasonData != null )
		{
			foreach( TradeData tradeData in SeasonService.instance.currentSeasonData.availableTradeData )
			{
				if( tradeData.name == currentTradeDataName )
				{
					currentTradeData = tradeData;
					break;
				}
			}
		}
	}

	public void CancelTrade()
	{
		// Only the field is cleared: currentTradeDataName keeps its value, so a later
		// UpdateCurrentTrade can resolve the trade again.
		_currentTradeData = null;
	}

	public void CompleteTrade( TradeData tradeData )
	{
		// Records the name before clearing the active trade; HasCompletedTrade later matches by
		// this same name.
		AddItemToListProperty<string>( tradeData.name, "completedTrades" );
		currentTradeData = null;
	}

	public bool HasCompletedTrade( TradeData tradeData )
	{
		return ListPropertyContains<string>( tradeData.name, "completedTrades" );
	}

	private bool SetPropertyAndNotify<T>( T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "" )
	{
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
}
