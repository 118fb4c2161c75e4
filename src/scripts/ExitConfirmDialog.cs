/*
 * Confirms quitting the game. Initialize fills the four labels from DataManager's localization
 * settings, the confirm press quits the application, and any other way of dismissing the dialog
 * goes through DialogBase's close handling.
 */
using TMPro;

public class ExitConfirmDialog : DialogBase
{
    [UnityEngine.SerializeField]
    private TextMeshProUGUI _titleText = null;
    [UnityEngine.SerializeField]
    private TextMeshProUGUI _contentText = null;
    [UnityEngine.SerializeField]
    private TextMeshProUGUI _confirmButtonText = null;
    [UnityEngine.SerializeField]
    private TextMeshProUGUI _nopeButtonText = null;

    public void Initialize()
    {
        this._nopeButtonText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsCancel.GetLocalized();
        this._confirmButtonText.text = DataManager.instance.uiLocalizationSettings.confirmExitYup.GetLocalized();
        this._titleText.text = DataManager.instance.uiLocalizationSettings.confirmExitTitle.GetLocalized();
        this._contentText.text = DataManager.instance.uiLocalizationSettings.confirmExitContentText.GetLocalized();
    }

    public void HandleExitConfirmPress()
    {
        // Application.Quit is ignored when running inside the Unity editor.
        UnityEngine.Application.Quit();
    }
}
