/*
 * Shows the end-of-season confirmation. Setup fills a character card from a weak-referenced asset,
 * puts the season number in the localized title and plays the open-menu sound. The yes press ends
 * the season through SeasonService and then closes the dialog, using the yes button's interactable
 * flag so the season is ended at most once. The back key is ignored while a DimScreen exists or
 * while the opening animation is still running. The IDuplicatable members report that readiness
 * and hand out a copy of the yes button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Whole season completed dialog scripts
/// </summary>
public class EndSeasonDialog : DialogBase, IDuplicatable
{
    [SerializeField]
    private CharacterCardDisplay _cardItem = null;
    [SerializeField]
    [SoltaVex.Core.WeakReference]
    private AssetReferenceCharacterData _cardCharacterData = null;
    [SerializeField]
    private TextMeshProUGUI _titleText = null;
    [SerializeField]
    private TextMeshProUGUI _noButtontext = null;
    [SerializeField]
    private TextMeshProUGUI _yesButtonText = null;
    [SerializeField]
    private GameObject _yesButton = null;
    [SerializeField]
    private TextMeshProUGUI _tipText = null;
    [SerializeField]
    private Animator _animator = null;

    /// <summary>
    /// Exposes the same yes-button object that CreateVisualDuplicate instantiates a copy of.
    /// </summary>
    public GameObject yesButton
    {
        get
        {
            return _yesButton;
        }
    }

    /// <summary>
    /// Initialization
    /// </summary>
    public void Setup()
    {
        this._cardItem.Setup(_cardCharacterData.asset);
        this._cardItem.SetAffordableNotificationState(false);
        this._cardItem.SetNewNotificationState(false);

        // seasonIndex is zero-based, so a stored index of 2 shows as season 3 in the title.
        this._titleText.text = UILocalizationSettings.main.endSeasonDialogTitle.FormatLocalized(UserData.current.seasonIndex + 1);
        this._noButtontext.text = UILocalizationSettings.main.endSeasonDialogNoButton.GetLocalized();
        this._yesButtonText.text = UILocalizationSettings.main.endSeasonDialogYesButton.GetLocalized();
        this._tipText.text = UILocalizationSettings.main.endSeasonDialogTip.GetLocalized();

        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // The base call runs first, so onClosed listeners are notified before the card is cleaned
        // up.
        base.OnClosed(dialog);

        this._cardItem.Cleanup();
    }

    /// <summary>
    /// Handle ok button pressed and end season.
    /// </summary>
    public void HandleOKButtonPressed()
    {
        Button okButton = this._yesButton.GetComponent<Button>();

        // The interactable flag works as a latch: the first press clears it and ends the season,
        // and a repeat press before the dialog is gone only closes again.
        if (okButton.interactable == true)
        {
            okButton.interactable = false;
            SeasonService.instance.EndSeason();
        }
        
        this.Close();
    }

    /// <summary>
    /// Handle the menu back button being pressed event
    /// </summary>
    protected override void HandleBackButtonPressed()
    {
        DimScreen dimScreen = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
        // Unlike the base handler, this one also waits for the animator check below, so the back
        // key can't dismiss the dialog mid-animation.
        if (dimScreen != null || IsReadyToDuplicate() == false)
        {
            return;
        }

        HandleCloseButtonPress();
    }

    #region IDuplicatable implementation

    /// <summary>
    /// Is this object ready to duplicate?
    /// </summary>
    /// <returns><c>true</c>, if this object is ready to duplicate, <c>false</c> otherwise.</returns>
    public bool IsReadyToDuplicate()
    {
        if (_animator != null)
        {
            // Ready once layer 0's current state reaches normalizedTime 1. For example, 0.6 is not
            // ready and 1.0 or more is. With no animator assigned, the dialog always counts as
            // ready.
            return _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
        }
        return true;
    }

    /// <summary>
    /// Return the "fake" dulicate to use.
    /// </summary>
    /// <returns>The visual duplicate.</returns>
    public GameObject CreateVisualDuplicate()
    {
        GameObject result = Object.Instantiate(_yesButton);
        return result;
    }

    #endregion
}
