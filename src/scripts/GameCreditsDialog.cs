/*
 * Shows the credits. Setup fills six labels from the localization settings. Closing the dialog,
 * from the close button or the back key, opens the settings dialog again, and the font info button
 * opens the font's license page in the system browser.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Game credits.
/// </summary>
public class GameCreditsDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _title = null;
    [SerializeField]
    private TextMeshProUGUI _developer = null;
    [SerializeField]
    private TextMeshProUGUI _audio = null;
    [SerializeField]
    private TextMeshProUGUI _writing = null;
    [SerializeField]
    private TextMeshProUGUI _fontTitle = null;
    [SerializeField]
    private TextMeshProUGUI _fontContent = null;

    public void Setup()
    {
        this._title.text = UILocalizationSettings.main.creditsDialogTitle.GetLocalized();
        this._developer.text = UILocalizationSettings.main.creditsDialogDeveloper.GetLocalized();
        this._audio.text = UILocalizationSettings.main.creditsDialogAudio.GetLocalized();
        this._writing.text = UILocalizationSettings.main.creditsDialogWriting.GetLocalized();
        this._fontTitle.text = UILocalizationSettings.main.creditsDialogFontTitle.GetLocalized();
        this._fontContent.text = UILocalizationSettings.main.creditsDialogFontContent.GetLocalized();
    }

    /// <summary>
    /// Called when Close() happens on this dialog.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        // The base call runs first, so onClosed listeners fire before the settings dialog is
        // requested.
        base.OnClosed(dialog);

        // Every Close call ends up here, so leaving the credits always returns to a freshly set-up
        // settings dialog.
        ScreenManager.instance.ShowDialogAsync<SettingsDialog>("SettingsDialog", true, false, (settingsDialog) =>
        {
            settingsDialog.Setup();
        });
    }
    
    //Handle the font info button pressed event
    public void HandleFontInfoButtonPressed()
    {
        // Application.OpenURL passes the address to the operating system, which opens it outside
        // the game.
        Application.OpenURL("https://www.fontsquirrel.com/license/league-spartan");
    }
}
