/*
 * Builds the settings dialog and handles its buttons. Setup localizes every label and shows the
 * player ID, build version and online asset version. It also hides the iOS game services button
 * and draws the three on/off rows. Toggle handlers flip the stored music or sound flag and redraw
 * their row, while the game services handler signs in and redraws when the result arrives. Buttons
 * that lead to another dialog request it asynchronously and close this one; link buttons open a
 * configured URL and leave the dialog open.
 */
using UnityEngine;
using TMPro;
using SoltaVex.Services.Debugging;

public class SettingsDialog : DialogBase {
    [SerializeField]
    TextMeshProUGUI _title;
    [SerializeField]
    GameObject _androidGameServicesButton;
    [SerializeField]
    GameObject _iOSGameServicesButton;
    [SerializeField]
    TextMeshProUGUI _gameServicesLabel;
    [SerializeField]
    TextMeshProUGUI _musicLabel;
    [SerializeField]
    TextMeshProUGUI _soundLabel;

    [SerializeField]
    TextMeshProUGUI _helpButtonText;
    [SerializeField]
    TextMeshProUGUI _rateUsButtonText;
    [SerializeField]
    TextMeshProUGUI _moreGamesButtonText;
    [SerializeField]
    TextMeshProUGUI _rewardsButtonText;
    [SerializeField]
    TextMeshProUGUI _creditsButtonText;
    [SerializeField]
    TextMeshProUGUI _privacyPolicyButtonText;
    [SerializeField]
    TextMeshProUGUI _termsOfServiceButtonText;
    [SerializeField]
    TextMeshProUGUI _userIDLabelText;
    [SerializeField]
    TextMeshProUGUI _versionLabelText;
    [SerializeField]
    TextMeshProUGUI _assetVersionLabelText;
    /// <summary>
    /// Colours for the on/off rows: each Update*Label method pairs the On text with _onTextColor
    /// and the Off text with _offTextColor.
    /// </summary>
    [SerializeField]
    Color _onTextColor;
    [SerializeField]
    Color _offTextColor;

    public void Setup() 
    {
        _title.text = UILocalizationSettings.main.settingsDialogTitle.GetLocalized();
        _helpButtonText.text = UILocalizationSettings.main.settingsDialogHelpButton.GetLocalized();
        _rateUsButtonText.text = UILocalizationSettings.main.settingsDialogRateUsButton.GetLocalized();
        _moreGamesButtonText.text = UILocalizationSettings.main.settingsDialogMoreGamesButton.GetLocalized();
        _rewardsButtonText.text = UILocalizationSettings.main.settingsDialogRewardsButton.GetLocalized();
        _creditsButtonText.text = UILocalizationSettings.main.settingsDialogCreditsButton.GetLocalized();
        _privacyPolicyButtonText.text = UILocalizationSettings.main.settingsDialogPrivacyPolicyButton.GetLocalized();
        _termsOfServiceButtonText.text = UILocalizationSettings.main.settingsDialogTermsOfServiceButton.GetLocalized();
        _userIDLabelText.text = UILocalizationSettings.main.settingsDialogUserIDLabel.FormatLocalized(BaseGameController.instance.user.playerId);
        string expansionBucketText = string.Empty;

        _versionLabelText.text = UILocalizationSettings.main.settingsDialogVersionLabel.FormatLocalized( expansionBucketText, TrackedBundleVersion.Current.version);
        string onlineAssetVersion = SoltaVex.Core.AssetManager.Instance.GetOnlineAssetVersion("Remote");

        // When no asset version is reported for the "Remote" entry, that is, the value is null or
        // empty, the label shows LOCAL instead.
        onlineAssetVersion = string.IsNullOrEmpty(onlineAssetVersion) ? "LOCAL" : onlineAssetVersion;

        _assetVersionLabelText.text = UILocalizationSettings.main.settingsDialogAssetVersionLabel.FormatLocalized(onlineAssetVersion);
        
        // Hidden unconditionally; nothing in this class shows it again.
        _iOSGameServicesButton.SetActive(false);

        UpdateGameServicesLabel();
        UpdateMusicLabel();
        UpdateSoundLabel();
    }

    public void UpdateGameServicesLabel()
    {
        // Reads the sign-in state from the game services on each call, so it can be called again
        // after authentication finishes.
        _gameServicesLabel.text = NPBinding.GameServices.LocalUser.IsAuthenticated ? UILocalizationSettings.main.settingsDialogOnLabel.GetLocalized() : UILocalizationSettings.main.settingsDialogOffLabel.GetLocalized();
        _gameServicesLabel.color = NPBinding.GameServices.LocalUser.IsAuthenticated ? _onTextColor : _offTextColor;
    }

    public void UpdateMusicLabel()
    {
        // Reflects UserData.current.musicOn. The music handler flips the flag first and then calls
        // this, so the row matches the stored value.
        _musicLabel.text = UserData.current.musicOn ? UILocalizationSettings.main.settingsDialogOnLabel.GetLocalized() : UILocalizationSettings.main.settingsDialogOffLabel.GetLocalized();
        _musicLabel.color = UserData.current.musicOn ? _onTextColor : _offTextColor;
    }

    public void UpdateSoundLabel()
    {
        _soundLabel.text = UserData.current.sfxOn ? UILocalizationSettings.main.settingsDialogOnLabel.GetLocalized() : UILocalizationSettings.main.settingsDialogOffLabel.GetLocalized();
        _soundLabel.color = UserData.current.sfxOn ? _onTextColor : _offTextColor;
    }

    public void HandleGameServicesButtonPressed()
    {
        // Pressing while already signed in does nothing; this handler has no sign-out.
        if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            // The result arrives later in this callback. Success records the sign-in on the user
            // data, failure is only logged, and the label is redrawn either way.
            NPBinding.GameServices.LocalUser.Authenticate((bool success, string error) => {
                if (success)
                {
                    UserData.current.isSignedIntoNativeGameServices = true;
                }
                else
                {
                    SoltaVex.Services.Debugging.Debug.Log("Sign-In Failed with error: " + error);
                }
                UpdateGameServicesLabel();
            });
        }
    }

    public void HandleMusicButtonPressed() {
        UserData.current.musicOn = !UserData.current.musicOn;
        UpdateMusicLabel();
    }

    public void HandleSoundButtonPressed() {
        // Sound works like music, using UserData.current.sfxOn.
        UserData.current.sfxOn = !UserData.current.sfxOn;
        UpdateSoundLabel();
    }

    public void HandleFacebookButtonPressed() {
        Application.OpenURL(DataManager.instance.coreConfigurationData.facebookUrl);
    }

    public void HandleTwitterButtonPressed() {
        Application.OpenURL(DataManager.instance.coreConfigurationData.twitterUrl);
    }

    public void HandleInstagramButtonPressed() {
        Application.OpenURL(DataManager.instance.coreConfigurationData.instagramUrl);
    }

    public void HandleHelpButtonPressed() {
		// The help dialog is only requested here; it loads asynchronously while this one closes at
		// once.
		ScreenManager.instance.ShowDialogAsync<HelpDialog>("HelpDialog", true, false, null);
		Close();
    }

    public void HandleRateButtonPressed() {
		// The rate dialog's Setup runs in the load callback, which resets its stars and greys out
		// its rate button.
		ScreenManager.instance.ShowDialogAsync<RateGameDialog>("RateGameDialog", true, false, (RateGameDialog dialog) => {
			dialog.Setup();
		});
        Close();
    }

    public void HandleMoreGamesButtonPressed() {
        Application.OpenURL(DataManager.instance.coreConfigurationData.androidMoreGamesUrl);
    }

    public void HandleRewardsButtonPressed() {
        Application.OpenURL(DataManager.instance.coreConfigurationData.rewardsUrl);
    }

    public void HandleCreditsButtonPressed() {
		// The credits dialog follows the same pattern: its Setup is called once it has been
		// created.
		ScreenManager.instance.ShowDialogAsync<GameCreditsDialog>("GameCreditsDialog", true, false, (GameCreditsDialog dialog) => {
			dialog.Setup();
		});
		Close();
    }

    public void HandlePrivacyPolicyButtonPressed() {
        Application.OpenURL(DataManager.instance.coreConfigurationData.privacyPolicyUrl);
    }

    public void HandleTermsOfServiceButtonPressed() {
        Application.OpenURL(DataManager.instance.coreConfigurationData.tosUrl);
    }

    public void HandleUserIDPressed()
    {
    }
}
