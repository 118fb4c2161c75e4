/*
 * Holds the player's persisted profile, with a lazily created UserData that is registered with
 * EconomyService as a provider, and a cached player ID. Construction queues a task on the main
 * thread that saves the store and logs queued errors every localSaveAttemptSeconds. Activate and
 * Deactivate register or unregister the UserData around its own activation, and GetUserStats packs
 * the id, level and cash into a Hashtable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SoltaVex;
using SoltaVex.GenericStore;
using SoltaVex.Unity.Editor;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.Debugging;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.Core;
using Debug = SoltaVex.Services.Debugging.Debug;

public class User : GSObject, IMentorUserData
{
	private string _playerId;
	private string _uid;

	public User() : base() 
	{
		// The save loop is started from the main thread and never exits, so it runs for as long as
		// the task is kept alive.
		ThreadUtility.QueueOnMainThread( () => {
			TaskManager.CreateTask( SaveUserTimer() ).Start();
		});
	}
	
	public bool isNew
	{
		get {
			return this.GetProperty<bool>( true );
		}
		set {
			this.SetProperty<bool>( value );
		}
	}

	public UserData userData
	{
		get {
			// Falls back to a factory that builds a UserData for this user when none is stored.
			return this.GetProperty<UserData>( () => { return new UserData( this ); } );
		}
		private set {
			// Unregisters the previous UserData before storing the new one, so only the current
			// one stays registered.
			if( userData != null )
			{
				EconomyService.UnregisterEconomyProvider( userData );
			}
			this.SetProperty<UserData>( value );
			EconomyService.RegisterEconomyProvider( userData );
		}
	}

	public string playerId
	{
		get {
			// Fetched once and cached in the field on first read.
			if( _playerId == null )
			{
				_playerId = PlayerIDHelper.GetPlayerID();
				Debug.Log( "Player ID is " + _playerId );
			}
			return _playerId;
		}
	}

	public string uid
	{
		get {
			return _uid;
		}
	}

	public string email
	{
		get {
			return this.GetProperty<string>( string.Empty, "email" );
		}
		set {
			this.SetProperty<string>( value );
		}
	}

	private IEnumerator SaveUserTimer()
	{
		while( true )
		{
			yield return new WaitForSeconds( BaseGameController.instance.settings.localSaveAttemptSeconds );
			SaveData();
			ProcessPendingErrors();
		}
	}

	public void SaveData()
	{
		// Skips saving while saving is blocked or DataManager is not yet initialized; this save is
		// asynchronous and targets both store types.
		if( !BaseGameController.instance.settings.blockSaving && Singleton<DataManager>.instance != null && Singleton<DataManager>.instance.isInitialized )
		{
			Debug.Log( "Saving UserData..." );
			GenericStore.instance.SaveAsync( null, StoreServiceType.Both );
		}
	}

	public void SaveDataLocalSync()
	{
		if( !BaseGameController.instance.settings.blockSaving && Singleton<DataManager>.instance != null && Singleton<DataManager>.instance.isInitialized )
		{
			Debug.Log( "Saving UserData (sync)..." );
			GenericStore.instance.SaveSync( StoreServiceType.Local );
		}
	}

	public void Activate()
	{
		// Registers only if not already registered, so repeated Activate calls don't register
		// twice.
		if( userData != null && !EconomyService.IsRegistered( userData ) )
		{
			EconomyService.RegisterEconomyProvider( userData );
		}
		userData.Activate();
		isNew = false;
	}

	public void Deactivate()
	{
		userData.Deactivate();
		if( userData != null && EconomyService.IsRegistered( userData ) )
		{
			EconomyService.UnregisterEconomyProvider( userData );
		}
		ScreenManager.instance.ClearBusinessPrefabs();
	}

	public void SetUid( string uid )
	{
		_uid = uid;
	}

	/// <summary>
	/// Errors queue here and are flushed by the save loop; the hash set remembers every formatted
	/// error already logged, so each distinct one is logged once per User.
	/// </summary>
	List<KeyValuePair<string, string>> _pendingErrors = new List<KeyValuePair<string, string>>();
	HashSet<string> _reportedErrors = new HashSet<string>();
	public void ReportErrorOnce (string stack, string message)
	{
		_pendingErrors.Add (new KeyValuePair<string, string>(stack, message));
	}

	void ProcessPendingErrors()
	{
		foreach (var error in _pendingErrors)
		{
			// For stack "A" and message "B" the key is "A: B", and a later report with the same
			// pair is dropped.
			string fullError = error.Key + ": " + error.Value;
			if (!_reportedErrors.Contains(fullError))
			{
				Debug.LogError (fullError);
				_reportedErrors.Add(fullError);
			}
		}
		_pendingErrors.Clear();
	}

	public Hashtable GetUserStats()
	{
		Hashtable returnValue = new Hashtable();
		int magnitude = 0;
		// cash is split into a value and a magnitude, which comes back through the ref argument.
		float value = ELRIRAMentorEvent.SplitDoubleIntoComponents( userData.cash, ref magnitude );
		returnValue[ "id" ] = string.IsNullOrEmpty( uid ) ? string.Empty : uid;
		// Reported as seasonIndex + 1, so index 0 gives level 1.
		returnValue[ "level" ] = userData.seasonIndex + 1;
		// Formatted to three decimals, so 1.5 becomes "1.500".
		returnValue[ "cashAmount" ] = string.Format( "{0:F3}", value );
		returnValue[ "cashMagnitude" ] = magnitude;
		return returnValue;
	}
}
