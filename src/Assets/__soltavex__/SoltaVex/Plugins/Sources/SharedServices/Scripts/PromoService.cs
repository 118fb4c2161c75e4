/*
 * Tracks at most one current promotion, saving it in UserData's promo state, arming a TimerService
 * expiration trigger and, for timed promos, scheduling reminder and last-chance local
 * notifications. Initialize restores a saved promo, either re-arming its timer or reporting
 * expiry. ActivatePromo first runs DeactivatePromo, so listeners see the old promo go inactive
 * before the new one becomes active. Expiry is announced by a coroutine that waits until the data,
 * game and screen singletons are initialized. The dialog coroutines load a prefab from the promo
 * data, show it through ScreenManager and then release the prefab reference; closing a crate
 * dialog ends the promo.
 */
using System.Collections;
using SoltaVex.Core;

public class PromoService : ServiceBase
{
	/// <summary>
	/// Handle for the pending expiration trigger; it is set to null when the trigger fires or is
	/// cancelled.
	/// </summary>
	private TimerService.TimerEventRequest _promoExpiresTimer;
	/// <summary>
	/// Null means no promo is current, and IsPromoActive checks only this field.
	/// </summary>
	private PromoData _currentPromoData;
	private UnityEngine.Coroutine _notifyExpireCoroutine;

	// Hook for promotion about to become active
	public event System.Action<PromoData> onPromoBecameActive;

	// Hook for promotion about to become expired
	public event System.Action<PromoData> onPromoExpired;

	// Hook for promotion about to become inactive
	public event System.Action<PromoData> onPromoBecameInactive;

    private static PromoService _instance;
    /// <summary>
    /// Set in Awake, so this returns null until Awake has run.
    /// </summary>
    public static PromoService instance
    {
        get
        {
            return _instance;
        }
    }

	//Unity MonoBehaviour Awake
	void Awake()
	{
		_instance = this;
	}

	//ServiceBase Override
	public override void Initialize()
	{
		// An empty name means no promo was saved, and nothing is restored.
		string promoReferenceName = UserData.current.promoState.currentPromoReferenceName;
		if(!string.IsNullOrEmpty(promoReferenceName))
		{
			_currentPromoData = DataManager.instance.promoConfigurationData.GetPromoData(promoReferenceName);
			if(_currentPromoData != null)
			{
				// Non-timed promos count as expired, so a restored non-timed promo gets the expiry
				// notice and no timer.
				if(!IsPromoExpired())
				{
					CreatePromoTimer();
				}
				else
				{
					_notifyExpireCoroutine = StartCoroutine(NotifyPromoExpired());
				}
			}
			else
			{
				SoltaVex.Services.Debugging.Debug.LogWarningFormat("Missing PromoData with reference name {0}", promoReferenceName);
			}
		}
	}

	//Public Methods
	public void ActivatePromo(PromoData promoData)
	{
		DeactivatePromo();

		_currentPromoData = promoData;

		// Must come before CreatePromoTimer, which reads the expiration time from the promo state.
		UserData.current.promoState.SetPromoData(promoData);

		CreatePromoTimer();
		ScheduleNotifications();

		SoltaVex.Services.Debugging.Debug.LogFormat("Promo is about to become active: {0}", _currentPromoData.referenceName);

		if(onPromoBecameActive != null)
		{
			onPromoBecameActive(promoData);
		}
	}

	public void DeactivatePromo()
	{
		if(_currentPromoData != null)
		{
			UserData.current.promoState.CancelPromo();

			CancelNotifications();
			CancelPromoTimer();

			// The inactive event is raised while _currentPromoData is still set and before its
			// assets are unloaded, so listeners can still read the promo.
			SoltaVex.Services.Debugging.Debug.LogFormat("Promo is about to become inactive: {0}", _currentPromoData.referenceName);

			if(onPromoBecameInactive != null)
			{
				onPromoBecameInactive(_currentPromoData);
			}

			_currentPromoData.UnloadAllAssetReferences();
			_currentPromoData = null;
		}
	}

	public bool IsPromoActive()
	{
		return _currentPromoData != null;
	}

	public bool IsPromoExpired()
	{
		// For example, now 12:00 against expiration 11:59 gives true, while an equal time gives
		// false.
		if(_currentPromoData != null && _currentPromoData is TimedPromoData)
		{
			System.DateTime now = TimerService.instance.now;
			System.DateTime expirationTime = UserData.current.promoState.promoExpirationTime;

			return now > expirationTime;
		}

		// With no promo, or a non-timed one, the promo is reported as expired.
		return true;
	}

	public void ShowPromoDialogAsync(System.Action<PromoDialog> onDialogLoaded)
	{
		StartCoroutine(LoadPromoDialogAsyc(onDialogLoaded));
	}

	public void ShowCrateDialogAsync(string sourceForMentor, string subsourceForMentor, string itemTypeForMentor, string itemNameForMentor, System.Action<CrateDialog> onDialogLoaded)
	{
		StartCoroutine(LoadCrateDialogAsync(sourceForMentor, subsourceForMentor, itemTypeForMentor, itemNameForMentor, onDialogLoaded));
	}

	public void SimulateTime(System.TimeSpan timeSpan)
	{
		if(_currentPromoData != null)
		{
			// Moves expiration earlier by timeSpan, for example 18:00 minus 2h gives 16:00, and a
			// negative span moves it later. The timer is then rebuilt so its remaining time
			// matches.
			UserData.current.promoState.promoExpirationTime = UserData.current.promoState.promoExpirationTime.Subtract(timeSpan);

			CancelPromoTimer();
			CreatePromoTimer();

			CancelNotifications();

			if(_currentPromoData is TimedPromoData)
			{
				TimedPromoData timedPromoData = _currentPromoData as TimedPromoData;
				string reminderNotificationReferenceName = timedPromoData.reminderNotificationReferenceName;
				string lastChanceNotificationReferenceName = timedPromoData.lastChanceNotificationReferenceName;

				// Remaining time is read from the rebuilt timer. For example, 3h remaining with a
				// 1h reminder time gives a last-chance notice in 10800 s and a reminder in 7200 s.
				System.TimeSpan fullDuration = _promoExpiresTimer.remainingTime;
				System.TimeSpan reminderDuration = fullDuration - timedPromoData.reminderNotificationTime;

				LocalNotificationService.instance.ScheduleNotification(lastChanceNotificationReferenceName, (long)fullDuration.TotalSeconds);
				LocalNotificationService.instance.ScheduleNotification(reminderNotificationReferenceName, (long)reminderDuration.TotalSeconds);
			}
		}
	}

	//Private Methods
	private void ScheduleNotifications()
	{
		if(_currentPromoData is TimedPromoData)
		{
			TimedPromoData timedPromoData = _currentPromoData as TimedPromoData;
			string reminderNotificationReferenceName = timedPromoData.reminderNotificationReferenceName;
			string lastChanceNotificationReferenceName = timedPromoData.lastChanceNotificationReferenceName;

			System.DateTime now = TimerService.instance.now;

			// Offsets come from the promo's full duration, not the stored expiration. A 24h
			// duration with a 2h reminder time gives 79200 s and 86400 s, and a reminder time
			// longer than the duration gives a negative reminder offset.
			System.TimeSpan fullDuration = timedPromoData.duration;
			System.TimeSpan reminderDuration = fullDuration - timedPromoData.reminderNotificationTime;

			LocalNotificationService.instance.ScheduleNotification(reminderNotificationReferenceName, (long)reminderDuration.TotalSeconds);
			LocalNotificationService.instance.ScheduleNotification(lastChanceNotificationReferenceName, (long)fullDuration.TotalSeconds);
		}
	}

	private void CancelNotifications()
	{
		// The notification names come from the current promo, so this must run before
		// _currentPromoData is cleared.
		if(_currentPromoData is TimedPromoData)
		{
			TimedPromoData timedPromoData = _currentPromoData as TimedPromoData;
			string reminderNotificationReferenceName = timedPromoData.reminderNotificationReferenceName;
			string lastChanceNotificationReferenceName = timedPromoData.lastChanceNotificationReferenceName;

			LocalNotificationService.instance.CancelNotification(reminderNotificationReferenceName);
			LocalNotificationService.instance.CancelNotification(lastChanceNotificationReferenceName);
		}
	}

    private void CreatePromoTimer()
    {
		System.DateTime startTime = TimerService.instance.now;
		System.DateTime expirationTime = UserData.current.promoState.promoExpirationTime;

		// The trigger runs from the current TimerService time to the saved expiration and calls
		// OnPromoTimerFinished when it ends.
		_promoExpiresTimer = TimerService.instance.CreateTrigger(startTime, expirationTime, OnPromoTimerFinished, false);
		_promoExpiresTimer.id = "PROMO EXPIRATION";
    }

    private void CancelPromoTimer()
    {
        if (_promoExpiresTimer != null)
            TimerService.instance.CancelTrigger(ref _promoExpiresTimer);
			_promoExpiresTimer = null;
    }

    private void OnPromoTimerFinished()
    {
		// The trigger has already fired, so the handle is cleared and a later CancelPromoTimer
		// does not cancel it again.
		_promoExpiresTimer = null;
		_notifyExpireCoroutine = StartCoroutine(NotifyPromoExpired());
    }

	private IEnumerator LoadPromoDialogAsyc(System.Action<PromoDialog> onDialogLoaded)
	{
		if(_currentPromoData != null)
		{
			UnityEngine.GameObject prefab = null;
			// Waits for the load coroutine to finish, and the callback copies the loaded prefab
			// into the local variable.
			yield return StartCoroutine(_currentPromoData.LoadPromoDialogPrefabAsync((dialog) =>
			{
				prefab = dialog;
			}));
			if(prefab != null)
			{
				PromoDialog promoDialog = ScreenManager.instance.ShowDialogSync<PromoDialog>(prefab, false, false);
				promoDialog.Setup(_currentPromoData);

				if(onDialogLoaded != null)
					onDialogLoaded(promoDialog);
			}

			// The prefab reference is released whether or not a dialog was shown.
			_currentPromoData.UnloadPromoDialogReference();
		}
	}

	private IEnumerator LoadCrateDialogAsync(string sourceForMentor, string subsourceForMentor, string itemTypeForMentor, string itemNameForMentor, System.Action<CrateDialog> onDialogLoaded)
	{
		if(_currentPromoData != null)
		{
			UnityEngine.GameObject prefab = null;
			yield return StartCoroutine(_currentPromoData.LoadCrateDialogPrefabAsync((dialog) =>
			{
				prefab = dialog;
			}));
			if(prefab != null)
			{
				CrateDialog crateDialog = ScreenManager.instance.ShowDialogSync<CrateDialog>(prefab, false, false);
				System.Collections.Generic.List<CrateItemDataBase> items = _currentPromoData.crateData.GetCrateContents();

				// The icons are supplied as delegates, so they are read from _currentPromoData
				// each time the dialog asks for them.
				crateDialog.SetClosedCrateIconDelegate(() =>
				{
					return _currentPromoData.closedCrateIcon;
				});

				crateDialog.SetOpenCrateIconDelegate(() =>
				{
					return _currentPromoData.openCrateIcon;
				});

				crateDialog.SetMentorItemType(itemTypeForMentor);
				crateDialog.SetMentorItemName(itemNameForMentor);

				crateDialog.Show(items, _currentPromoData.crateData, sourceForMentor, subsourceForMentor, true);

				if(onDialogLoaded != null)
					onDialogLoaded(crateDialog);

				// Closing the crate dialog unloads the crate sprites and then deactivates the
				// promo, which also cancels its timer and notifications.
				crateDialog.onClosed += (closedDialog) =>
				{
					_currentPromoData.UnloadCrateSpriteReferences();
					DeactivatePromo();
				};
			}

			_currentPromoData.UnloadCrateDialogReference();
		}
	}

	private IEnumerator NotifyPromoExpired()
	{
		// Checks IsGameFullyLoaded once per frame, and _currentPromoData is read only after the
		// wait ends.
		yield return new UnityEngine.WaitUntil(() => IsGameFullyLoaded());
		SoltaVex.Services.Debugging.Debug.LogFormat("Promo is about to expire: {0}", _currentPromoData.referenceName);

		if(onPromoExpired != null) 					
		{
			onPromoExpired(_currentPromoData);
		}
	}

	private bool IsGameFullyLoaded()
	{
		// All three singletons must exist and report initialized, so a missing one keeps the
		// expiry notice waiting.
		return DataManager.instance != null && DataManager.instance.isInitialized &&
			BaseGameController.instance != null && BaseGameController.instance.isInitialized &&
			ScreenManager.instance != null && ScreenManager.instance.isInitialized;
	}
}
