/*
 * Drives the help dialog: it opens a support page, toggles Facebook app-event limiting, and hides
 * a data-reset gesture behind repeated taps on the title. The ad-tracking choice lives in
 * UserData.current.limitAppEventUsage and is pushed into FB.LimitAppEventUsage, and the label is
 * always derived from the SDK flag. Closing normally reopens the settings dialog. After a
 * confirmed reset, _goBackToSettings is cleared so the player is left on a final "restart" notice
 * instead.
 */
using UnityEngine;
using SoltaVex.Services;
using Facebook.Unity;
using TMPro;
using UnityEngine.UI;

public class HelpDialog : DialogBase
{
    [SerializeField]
    private Button _restorePurchasesButton;

    [SerializeField]
    private TextMeshProUGUI _title;

    [SerializeField]
    private TextMeshProUGUI _supportButtonText;

    [SerializeField]
    private TextMeshProUGUI _restorePurchasesButtonText;

    [SerializeField]
    private TextMeshProUGUI _adTrackingLabel;

    [SerializeField]
    private TextMeshProUGUI _adTrackingButtonText;

    private int _resetTapCount;

    private float _lastResetTapTime;

    private const int TAPS_TO_RESET = 5;

    private const float MAX_TAP_INTERVAL = 0.5f;

    /// <summary>
    /// Starts true so an ordinary close returns to SettingsDialog; only OnResetDataConfirmed clears
    /// it.
    /// </summary>
    private bool _goBackToSettings = true;

    public void Start()
    {
        _title.text = UILocalizationSettings.main.helpDialogTitle.GetLocalized();
        _supportButtonText.text = UILocalizationSettings.main.helpDialogSupportButton.GetLocalized();
        _adTrackingButtonText.text = UILocalizationSettings.main.helpDialogAdTrackingLabel.GetLocalized();

        // The stored preference is applied to the SDK on open so the label below reflects what the
        // player chose earlier.
        FB.LimitAppEventUsage = UserData.current.limitAppEventUsage;
        UpdateAdTrackingText();
    }

    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);

        // base.OnClosed runs first, then SettingsDialog is reopened and set up, unless a data
        // reset has just happened.
        if (_goBackToSettings)
        {
            ScreenManager.instance.ShowDialogAsync<SettingsDialog>("SettingsDialog", true, false, (settingsDialog) =>
            {
                settingsDialog.Setup();
            });
        }
    }

    public void HandleSupportButtonPressed()
    {
        Application.OpenURL(GetZenDeskUrl());
    }

    public void HandleAdTrackingButtonPressed()
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.onOffButton.asset, 1);

        // When the SDK is not ready yet, the flip of the preference and the SDK flag is deferred
        // into the FB.Init callback. The two are always set together so they stay in step.
        if (FB.IsInitialized)
        {
            UserData.current.limitAppEventUsage = !UserData.current.limitAppEventUsage;
            FB.LimitAppEventUsage = UserData.current.limitAppEventUsage;
        }
        else
        {
            FB.Init(() =>
            {
                UserData.current.limitAppEventUsage = !UserData.current.limitAppEventUsage;
                FB.LimitAppEventUsage = UserData.current.limitAppEventUsage;
            });
        }

        UpdateAdTrackingText();
    }

    public void HandleTitlePressed()
    {
        // A tap counts if it is the first of a series (_lastResetTapTime is 0) or lands less than
        // MAX_TAP_INTERVAL after the previous tap. For example, taps at 10.0, 10.3, 10.6, 10.9 and
        // 11.2 seconds reach TAPS_TO_RESET and open the confirmation. A tap at 10.0 followed by
        // one at 10.6 breaks the series, and the tap at 10.6 is not counted.
        if (_lastResetTapTime == 0 || Time.time < (_lastResetTapTime + MAX_TAP_INTERVAL))
        {
            _lastResetTapTime = Time.time;
            ++_resetTapCount;

            if (_resetTapCount >= TAPS_TO_RESET)
            {
                // Both counters are cleared before the confirmation opens, so cancelling it
                // requires a fresh five-tap series.
                _resetTapCount = 0;
                _lastResetTapTime = 0;

                ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
                {
                    string uid = BaseGameController.instance.user.uid;
                    uid = string.IsNullOrEmpty(uid) ? "N/A" : uid;
                    string msg = $"Are you sure? Your data CAN NOT be retrieved!\n<size=40>UID: {uid}</size>";
                    dialog.Initialize("Reset Data", msg, "Reset", null, OnResetDataConfirmed, false, false);
                });
            }
        }
        else
        {
            // A tap that comes too late only resets the series, so the next tap starts a new count
            // from one.
            _resetTapCount = 0;
            _lastResetTapTime = 0;
        }
    }

    private void UpdateAdTrackingText()
    {
        // When event usage is limited, the label offers opting in; otherwise it offers opting out.
        _adTrackingLabel.text = (FB.LimitAppEventUsage) ? UILocalizationSettings.main.helpDialogAdTrackingButtonOptInText.GetLocalized() : UILocalizationSettings.main.helpDialogAdTrackingButtonOptOutText.GetLocalized();
    }

    private string GetZenDeskUrl()
    {
        // On platforms other than the editor, Android and iOS, platform stays empty and is sent as
        // an empty query value.
        string platform = string.Empty;
        if (Application.isEditor)
        {
            platform = "editor";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            platform = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platform = "ios";
        }

        // Each value is URL-escaped and joined with "&". The root URL from configuration must
        // already end where query parameters can follow, because nothing is inserted between them.
        string params_ = string.Empty;
        params_ += "deviceModel=" + WWW.EscapeURL(SystemInfo.deviceModel) + "&";
        params_ += "deviceOS=" + WWW.EscapeURL(SystemInfo.operatingSystem) + "&";
        params_ += "version=" + WWW.EscapeURL(Application.version) + "&";
        params_ += "platformId=" + WWW.EscapeURL(BaseGameController.instance.user.playerId) + "&";
        params_ += "platform=" + WWW.EscapeURL(platform);

        return DataManager.instance.coreConfigurationData.zenDeskRootUrl + params_;
    }

    private void OnResetDataConfirmed()
    {
        UserData.current.ResetToDefaultValues();
        // The defaults are written before blockSaving is raised, so this save still goes through
        // and later saves in the session are held back.
        BaseGameController.instance.user.SaveData();
        BaseGameController.instance.settings.blockSaving = true;

        HudManager.instance.HideTopHud();
        HudManager.instance.HideBottomHud();

        // This is cleared before Close, because Close leads to OnClosed, which would otherwise
        // reopen the settings dialog.
        _goBackToSettings = false;
        Close();

        ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, true, (dialog) =>
        {
            dialog.Initialize("Data Reset!", "Restart the game!", "OK", null, null, true, false);
            // The first Button under the notice is hidden, so the message cannot be dismissed
            // through it.
            dialog.GetComponentInChildren<Button>().gameObject.SetActive(false);
        });
    }
}
