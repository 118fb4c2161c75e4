/*
 * Runs a rewarded-video button whose television sprite, screen, notification badge and countdown
 * timer show whether an ad bonus is active and whether an ad can be shown. Initialize must be
 * called first: it registers the button as a reward listener, subscribes to availability changes
 * and sets the first state. UpdateState then reruns after every availability change, ad close and
 * completed reward. Update refreshes the countdown every frame while the bonus lasts. A click
 * plays a sound and opens one of three dialogs, depending on ad availability and remaining bonus
 * time.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VideoAdButton : MonoBehaviour, IRewardedVideoListener
{
  [SerializeField] private Image _television;
  [SerializeField] private GameObject _screen;
  [SerializeField] private Sprite _availableTelevisionSprite;
  [SerializeField] private Sprite _notAvailableTelevisionSprite;
  [SerializeField] private GameObject _notification;
  [SerializeField] private GameObject _timer;
  [SerializeField] private TextMeshProUGUI _timerText;

  public void Initialize()
  { 
    AdMediation.instance.AddVideoRewardListener(this);
    // The availability flag passed to the lambda is ignored, because UpdateState reads
    // isAdAvailable itself.
    AdMediation.instance.onVideoAvailabilityChanged += (available) => UpdateState();

    UpdateState();
  }

  public void HandleButtonClicked()
  {
    AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);

    if (AdMediation.instance.isAdAvailable)
    {
      // Any bonus time left picks the bonus variant of the confirm dialog, so the player is told a
      // bonus is already running.
      if (DataManager.instance.adBonusData.GetRemainingTime() > TimeSpan.Zero)
      {
        ScreenManager.instance.ShowDialogAsync<VideoAdWithBonusConfirmDialog>("VideoAdWithBonusConfirmDialog", true, false, dialog => dialog.Initialize(HudManager.instance));
      }
      else 
      {
        ScreenManager.instance.ShowDialogAsync<VideoAdConfirmDialog>("VideoAdConfirmDialog", true, false, dialog => dialog.Initialize(HudManager.instance));
      }
    }
    else 
    {
      ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) => dialog.Initialize(
        UILocalizationSettings.main.videoAdsNoAdsAvailableTitle.GetLocalized(),
        UILocalizationSettings.main.videoAdsNoAdsAvailableContent.GetLocalized(),
        UILocalizationSettings.main.okButton.GetLocalized()));
    }
  }

  private void UpdateState()
  {
    // An active bonus takes precedence: the timer shows, the badge hides and the television stays
    // lit even if no ad is available.
    if (DataManager.instance.adBonusData.IsBonusActive())
    {
      _timer.SetActive(true);
      _notification.SetActive(false);
      _television.sprite = _availableTelevisionSprite;
      _screen.SetActive(true);
    }
    else 
    {
      _timer.SetActive(false);
      if (AdMediation.instance.isAdAvailable) 
      {
        _notification.SetActive(true);
        _television.sprite = _availableTelevisionSprite;
        _screen.SetActive(true);
      }
      else 
      {
        _notification.SetActive(false);
        _television.sprite = _notAvailableTelevisionSprite;
        _screen.SetActive(false);
      }
    }
  }

  private void Update()
  {
    // Nothing runs until mediation exists and is initialized, so no bonus data is read before
    // then.
    if (AdMediation.instance == null || !AdMediation.instance.isInitialized) { return; }

    if (DataManager.instance.adBonusData.IsBonusActive()) {
      _timerText.text = FormattingUtilities.GetFormattedFriendlyTime(DataManager.instance.adBonusData.GetRemainingTime());
    }
    else if (_timer.activeSelf) {
      _timer.SetActive(false);
      _notification.SetActive(true);
    }
  }

  void IRewardedVideoListener.OnVideoOpened() {}

  void IRewardedVideoListener.OnVideoClosed() 
  {
    UpdateState();
  }

  void IRewardedVideoListener.OnVideoRewardComplete(string rewardName, int rewardAmount)
  {
    UpdateState();
  }

  void IRewardedVideoListener.OnVideoRewardFailed(IronSourceError error) {}

}
