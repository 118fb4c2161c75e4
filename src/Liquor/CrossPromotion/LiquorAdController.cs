/*
 * Places a rewarded-video offer on the map as a camera-crew object and manages its cooldown. The
 * offer needs three checks to pass: the mediation layer reports an ad ready, the user's season is
 * at or above the unlock season, and the stored available time has been reached. When all pass, a
 * crew prefab is instantiated, registered with the map notification panel and handed to a randomly
 * chosen available parent. Otherwise a single timer trigger re-checks later in OnTimerComplete. A
 * completed video grants currency, removes the crew and pushes the available time forward by the
 * cooldown.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using SoltaVex;
using SoltaVex.Core;

public class LiquorAdController : MonoBehaviour, IVideoAdHandler, IRewardedVideoListener
{
  [Serializable]
  private class CameraCrewParent : SerializedInterface<ICameraCrewParent>
  {
    public CameraCrewParent(ICameraCrewParent parent) : base(parent) {}  
  }

  [SerializeField, WeakReference] private AssetReferencePrefab _cameraCrewPrefab;
  /// <summary>
  /// Candidate parents come from the inspector or AddCameraCrewParent, and each entry is unwrapped
  /// with AsInteface.
  /// </summary>
  [SerializeField] private List<CameraCrewParent> _cameraCrewParents = new List<CameraCrewParent>();

  /// <summary>
  /// CreateTimerTrigger cancels any existing request first, so this class holds at most one live
  /// trigger.
  /// </summary>
  private TimerService.TimerEventRequest _timerRequest;
  private LiquorAdCameraCrew _currentCameraCrew;
  private ICameraCrewParent _currentParent;
  private MapNotificationsPanel _notificationPanel;

  /// <summary>
  /// Must run before any crew exists, because registering the notification uses _notificationPanel.
  /// If the season is met but no ad is ready, a retry is scheduled. If the ad is ready but the time
  /// has not come, the timer waits for the stored time. Below the unlock season nothing is
  /// scheduled.
  /// </summary>
  public void Initialize()
  {
    _notificationPanel = ScreenManager.instance.mapScreen.notificationsPanel;

    UserData.current.onAscensionFinished += OnUserAscensionFinished;
    
    if (AllRequirementsMet()) {
      UpdateCameraCrew();
    }
    else if (!AdAvailable() && SeasonRequirementMet()) {
      RescheduleTimerTrigger();
    }
    else if (SeasonRequirementMet()) {
      CreateTimerTrigger();
    }
  }

  public void AddCameraCrewParent(ICameraCrewParent cameraCrewParent)
  {
    _cameraCrewParents.Add(new CameraCrewParent(cameraCrewParent));
  }

  public void RemoveCameraCrewParent(ICameraCrewParent cameraCrewParent)
  {
    // Matching is by reference to the unwrapped interface, and only the first match is removed.
    CameraCrewParent parent = _cameraCrewParents.Find(match => match.AsInteface() == cameraCrewParent);
    if (parent != null) { _cameraCrewParents.Remove(parent); }
  }

  public void OnCameraCrewDestroyed(LiquorAdCameraCrew cameraCrew)
  {
    // Unity defers Destroy, so when RemoveCameraCrew destroys the crew the field is already null
    // by the time OnDestroy calls back, and this check avoids a second teardown.
    if (cameraCrew == _currentCameraCrew) {
      RemoveCameraCrew();
    }
  }

  public void OnCameraCrewPressed()
  {
    ScreenManager.instance.ShowDialogAsync<LiquorAdConfirmDialog>("LiquorAdConfirmDialog", true, false, dialog => dialog.Initialize(this));
  }

  public void OnVideoWatchStarted()
  {
    string placementName = DataManager.instance.adMediationConfigurationData.GetAdPlacementName("LiquorAd");

    // The listener is added before showing so the reward callbacks reach this object.
    AdMediation.instance.AddVideoRewardListener(this);
    AdMediation.instance.ShowRewardedVideoAd(placementName);
  }

  public void OnVideoWatchDelayed() 
  {
  }

  /// <summary>
  /// A cancel ends the cycle like a reward does, minus the currency: the crew goes and the cooldown
  /// restarts.
  /// </summary>
  public void OnVideoWatchCanceled() {
    RemoveCameraCrew();
    UpdateAvailableAdTime();
    CreateTimerTrigger();
  }

  public void SimulateTime(float seconds)
  {
    UserData.current.liquorAdAvailableTime = UserData.current.liquorAdAvailableTime.AddSeconds(-seconds);
    CancelTimerTrigger();
    CreateTimerTrigger();
  }

  /// <summary>
  /// This only acts while the offer waits on time alone with a real stored time. It shifts the
  /// stored time and the pending trigger back by the same hours, e.g. three hours left and
  /// SkipTime(1) leaves two.
  /// </summary>
  public void SkipTime(double timeInHours) {
    if (AdAvailable() && SeasonRequirementMet() && UserData.current.liquorAdAvailableTime != DateTime.MinValue && !TimeRequirementMet()) {
      UserData.current.liquorAdAvailableTime = UserData.current.liquorAdAvailableTime.AddHours(-timeInHours);
      TimerService.instance.AmendTrigger(_timerRequest, _timerRequest.scheduledTime.AddHours(-timeInHours), UserData.current.liquorAdAvailableTime, OnTimerComplete, false);
    }
  }

  public void Hide()
  {
    if (_currentCameraCrew != null) {
      _currentCameraCrew.gameObject.SetActive(false);
    }
  }

  public void Show()
  {
    if (_currentCameraCrew != null) {
      _currentCameraCrew.gameObject.SetActive(true);
    }
  }

  private void UpdateCameraCrew()
  {
    // Removing first keeps at most one crew alive.
    RemoveCameraCrew();
    CreateCameraCrew();
    AssignCameraCrew();
  }

  private void UpdateAvailableAdTime()
  {
    double adCoolDown = DataManager.instance.adMediationConfigurationData.liquorVideoAdInterval;
    // The cooldown counts from now, not from the previous available time.
    UserData.current.liquorAdAvailableTime = TimerService.instance.now.AddSeconds(adCoolDown);
  }

  private bool AllRequirementsMet()
  {
    return AdAvailable() && SeasonRequirementMet() && TimeRequirementMet();
  }

  private bool AdAvailable()
  {
    return AdMediation.instance.isAdAvailable;
  }

  private bool SeasonRequirementMet()
  {
    int season = UserData.current.seasonIndex;
    int requiredSeasonForAd = DataManager.instance.adMediationConfigurationData.liquorVideoAdUnlockSeason;
    return season >= requiredSeasonForAd;
  }

  private bool TimeRequirementMet()
  {
    DateTime availableTime = UserData.current.liquorAdAvailableTime;
    DateTime currentTime = TimerService.instance.now;
    
    // A stored DateTime.MinValue always passes.
    return currentTime >= availableTime;
  }

  private void RescheduleTimerTrigger()
  {
    double scheduleDelayMinutes = DataManager.instance.adMediationConfigurationData.liquorVideoAdRetryInterval;
    // The retry value is added as seconds to now, so 300 re-checks after five minutes.
    DateTime scheduleTime = TimerService.instance.now.AddSeconds(scheduleDelayMinutes);
    CreateTimerTrigger(scheduleTime);
  }

  private void CreateTimerTrigger()
  {
    CreateTimerTrigger(UserData.current.liquorAdAvailableTime);
  }

  private void CreateTimerTrigger(DateTime end)
  {
    CancelTimerTrigger();
    DateTime now = TimerService.instance.now;
    _timerRequest = TimerService.instance.CreateTrigger(now, end, OnTimerComplete, false);
    _timerRequest.id = "LIQUOR AD TIMER";
  }

  private void CancelTimerTrigger()
  {
    if (_timerRequest != null) {
      TimerService.instance.CancelTrigger(ref _timerRequest);
      _timerRequest = null;
    }
  }

  private void RemoveCameraCrew()
  {
    // This runs before the crew field is cleared, because RemoveMapPanelNotification needs
    // _currentCameraCrew to find the entry.
    RemoveMapPanelNotification();

    if(_currentParent != null) {
      _currentParent.RemoveCameraCrew();
      _currentParent = null;
    }

    if(_currentCameraCrew != null) {
      Destroy(_currentCameraCrew.gameObject);
      _currentCameraCrew = null;
    }
  }

  private void CreateCameraCrew()
  {
    GameObject cameraCrew = GameObject.Instantiate(_cameraCrewPrefab.asset);
    _currentCameraCrew = cameraCrew.GetComponent<LiquorAdCameraCrew>();
    _currentCameraCrew.Initialize(this);
    // This comes after Initialize so rectTransform is set before the panel receives it.
    RegisterMapPanelNotification();
  }

  private void AssignCameraCrew()
  {
    if (_cameraCrewParents.Count > 0) {
      List<CameraCrewParent> availableParents = _cameraCrewParents.FindAll(parent => parent.AsInteface().IsAvailableForCameraCrew());

      // Range with ints excludes the maximum, so three available parents give index 0 to 2.
      int randomIndex = UnityEngine.Random.Range(0, availableParents.Count);
      _currentParent = availableParents[randomIndex].AsInteface();
      _currentParent.AssignCameraCrew(_currentCameraCrew);
    }
    else {
      // With no parents at all, the crew just created is torn down again.
      RemoveCameraCrew();
      Debug.LogWarning("Could not find a parent for the camera crew!");
    }
  }

  private void RegisterMapPanelNotification()
  {
    // The registration check stops the same crew from being added twice.
    if (_currentCameraCrew != null && !IsNotificationRegistered()) {
      _notificationPanel.AddNotification(_currentCameraCrew, _currentCameraCrew.gameObject, _currentCameraCrew.rectTransform);
    }
  }

  private void RemoveMapPanelNotification()
  {
    if (_currentCameraCrew != null && IsNotificationRegistered()) {
      _notificationPanel.RemoveNotification(_currentCameraCrew);
    }
  }

  private bool IsNotificationRegistered() { return _notificationPanel.IsNotificationRegistered(_currentCameraCrew); }

  private void GiveVideoReward()
  {
    double amount = DataManager.instance.adMediationConfigurationData.liquorVideoAdReward;
    UserData.current.AddCurrency(UserData.Currency.Liquor, amount, true, "Offer", "IronSource", string.Empty, string.Empty, string.Empty, string.Empty, 0, 0);
  }

  private void OnTimerComplete()
  {
    // Unlike Initialize, no branch here re-arms for the stored available time.
    if (AllRequirementsMet()) {
      UpdateCameraCrew();
    }
    else if (!AdAvailable() && SeasonRequirementMet()) {
      RescheduleTimerTrigger();
    }
  }

  private void OnUserAscensionFinished()
  {
    // Resetting to now makes the time check pass at once, so the offer is rebuilt from scratch
    // after ascension.
    UserData.current.liquorAdAvailableTime = TimerService.instance.now;
    CancelTimerTrigger();
    RemoveCameraCrew();
    
    if (AllRequirementsMet()) {
      CreateCameraCrew();
      AssignCameraCrew();
    }
    else if (!AdAvailable() && SeasonRequirementMet()) {
      RescheduleTimerTrigger();
    }
  }

  void IRewardedVideoListener.OnVideoOpened() {}

  void IRewardedVideoListener.OnVideoClosed()
  {
    // Closing only detaches; the reward path detaches on its own.
    AdMediation.instance.RemoveVideoRewardListener(this);
  }

  void IRewardedVideoListener.OnVideoRewardComplete(string rewardName, int rewardAmount)
  {
    AdMediation.instance.RemoveVideoRewardListener(this);
    // The reward is paid before teardown, then the cooldown and timer restart before the success
    // dialog opens.
    GiveVideoReward();
    RemoveCameraCrew();
    UpdateAvailableAdTime();
    CreateTimerTrigger();

    ScreenManager.instance.ShowDialogAsync<LiquorAdSuccessfulDialog>("LiquorAdSuccessfulDialog", true, false, dialog => dialog.Initialize());
  }

  void IRewardedVideoListener.OnVideoRewardFailed(IronSourceError error)
  {
    // Failure leaves the crew, listener and cooldown as they were, so the offer stays on the map.
    string title = DataManager.instance.uiLocalizationSettings.videoAdsErrorTitle;
    string content = DataManager.instance.uiLocalizationSettings.videoAdsErrorContent;
    string ok = DataManager.instance.uiLocalizationSettings.okButton;

    ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog => dialog.Initialize(title, content, ok));
  }
}
