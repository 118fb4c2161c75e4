/*
 * Shows a dialog that offers auto-collect for one business and keeps its single action button
 * pointed at the next step the player needs. Show must run first. It copies the grayscale
 * material, subscribes to cash changes, reads this season's active business data, fills the fixed
 * texts and then calls UpdateState. UpdateState hides the action panels, picks one from the
 * requirements and the player's cash, and stores the matching handler in _onClickAction, which
 * HandleActionButtonPressed invokes. OnClosed undoes Show: it destroys the material copy, clears
 * the business references and unsubscribes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Clampi;
using SoltaVex;

public class BuyAutoCollectDialog : DialogBase, IConfirmPurchaseDialog, IDuplicatable
{
    [SerializeField]
    private Material _grayscaleMaterial;

    [SerializeField]
    private Image _businessIcon;

    [SerializeField]
    private TextMeshProUGUI _requirementText;

    [SerializeField]
    private Button _buyButton;

    [SerializeField]
    private TextMeshProUGUI _buyButtonText;

    [SerializeField]
    private GameObject _checkBox;

    [SerializeField]
    private GameObject _lockIcon;

    [SerializeField]
    private GameObject _buyAutoCollectObject;

    [SerializeField]
    private GameObject _buyCardsObject;
    [SerializeField]
    private TextMeshProUGUI _buyCardsText;

    [SerializeField]
    private GameObject _upgradeObject;
    [SerializeField]
    private TextMeshProUGUI _upgradeText;

    [SerializeField]
    private GameObject _unlockObject;
    [SerializeField]
    private TextMeshProUGUI _unlockText;

    [SerializeField]
    private GameObject _lockedObject;
    [SerializeField]
    private TextMeshProUGUI _lockedText;

    [SerializeField]
    private float _storeScrollDelay = 0.5f;

    /// <summary>
    /// A per-dialog copy of _grayscaleMaterial made in Show, so setting _GrayscaleAmount changes
    /// only this copy and not the shared asset. OnClosed destroys it.
    /// </summary>
    private Material _grayscaleInstance;
    private Business _business;

    private ActiveBusinessData _activeBusinessData;

    /// <summary>
    /// Requirement text as Show built it, with no colour tag. UpdateState wraps it in a fresh
    /// colour tag on each call, so tags never stack up.
    /// </summary>
    private string _requirementBaseText;

    /// <summary>
    /// Handler chosen by UpdateState for the action button. It is null until the first UpdateState
    /// call.
    /// </summary>
    private System.Action _onClickAction;

    #region Public Properties

    public Button buyButton
    {
        get { return _buyButton; }
    }

    public GameObject buyButtonObject
    {
        get { return _buyButton.gameObject; }
    }

    public GameObject upgradeObject
    {
        get { return _upgradeObject; }
    }

    public Business business
    {
        get { return _business; }
    }

    #endregion

    #region Public Functions

    public void Show(Business business)
    {
        _grayscaleInstance = Instantiate<Material>(_grayscaleMaterial);

        // While the dialog is open, every cash change reruns UpdateState, so the panel can switch
        // between buy and locked. OnClosed removes this handler.
        UserData.current.onCashChanged += HandleCashChanged;

        _business = business;
        _activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(_business.businessData);
        var cost = _activeBusinessData.autoCollectCost.Evaluate();

        _buyButtonText.text = FormattingUtilities.GetFormattedNumber(cost, true, true, 3);
        // The locked panel shows the same formatted cost as the buy button.
        _lockedText.text = _buyButtonText.text;

        // When a character is required, the icon and requirement line show that character and its
        // level. Otherwise they show the business and requiredBusinessLevel.
        if (null != _activeBusinessData.requiredCharacter)
        {
            _businessIcon.sprite = _activeBusinessData.requiredCharacter.largeSprite;
            _requirementText.text = string.Format("Req: {0} lvl {1}", _activeBusinessData.requiredCharacter.displayName, _activeBusinessData.requiredCharacterLevel);
        }
        else
        {
            _businessIcon.sprite = _business.businessData.iconSprite;
            _requirementText.text = string.Format("Req: {0} lvl {1}", _activeBusinessData.businessData.displayName, _activeBusinessData.requiredBusinessLevel);
        }

        _requirementBaseText = _requirementText.text;

        _buyCardsText.text = DataManager.instance.uiLocalizationSettings.buyCards.GetLocalized();
        _upgradeText.text = DataManager.instance.uiLocalizationSettings.upgrade.GetLocalized();
        // The unlock panel uses the buy-trunks text because its handler is GoToStoreTrunkSection.
        _unlockText.text = DataManager.instance.uiLocalizationSettings.buyTrunks.GetLocalized();
        UpdateState();
    }

    private void HandleCashChanged(UserData user, double value)
    {
        UpdateState();
    }

    private void UpdateState()
    {
        // All five panels are hidden first, so only the panel that the chosen branch turns on is
        // visible.
        _buyAutoCollectObject.SetActive(false);
        _buyCardsObject.SetActive(false);
        _upgradeObject.SetActive(false);
        _unlockObject.SetActive(false);
        _lockedObject.SetActive(false);

        // Example: with cash 900 against a cost of 1000 this is false. If the requirements are
        // met, the locked branch below is taken.
        var userCanAffordItem = UserData.current.cash >= _activeBusinessData.autoCollectCost.Evaluate();
        if (_activeBusinessData.doesMeetAutoCollectRequirements && userCanAffordItem)
        {
            _onClickAction = PurchaseAutoCollect;
            _buyAutoCollectObject.SetActive(true);
            _checkBox.SetActive(true);
            _lockIcon.SetActive(false);
            _businessIcon.material = null;
            _requirementText.text = string.Format("<#000000FF>{0}", _requirementBaseText);
        }
        else if (!_activeBusinessData.doesMeetAutoCollectRequirements)
        {
            var characterData = _activeBusinessData.requiredCharacter;

            var isCharacterUnlocked = UserData.current.IsCharacterUnlocked(characterData);
            // int.MaxValue stands in for the card cost when the character is locked. Because of
            // the && below, GetCardAmount is not reached in that case. Example: 12 cards against a
            // cost of 10 makes canUpgradeCharacter true.
            var characterUpgradeCardCost = isCharacterUnlocked ? UserData.current.GetCharacterFromCharacterData(characterData).GetUpgradeCosts().cards : int.MaxValue;
            var canUpgradeCharacter = isCharacterUnlocked && UserData.current.cards.GetCardAmount(characterData.upgradeCardData.cardType) >= characterUpgradeCardCost;

            // Both unlocked cases send the player to the character screen. Only a locked character
            // leads to the trunk store.
            if (isCharacterUnlocked && !canUpgradeCharacter)
            {
                // Request upgrade
                _onClickAction = GoToCharacterUpgradeScreen;
                _upgradeObject.SetActive(true);
            }
            else if (isCharacterUnlocked && canUpgradeCharacter)
            {
                _onClickAction = GoToCharacterUpgradeScreen;
                _upgradeObject.SetActive(true);
            } 
            else if (!isCharacterUnlocked)
            {
                _onClickAction = GoToStoreTrunkSection;
                _unlockObject.SetActive(true);
            }      

            // Full grayscale (amount 1) on the material copy marks the icon as locked.
            _businessIcon.material = _grayscaleInstance;
            _businessIcon.material.SetFloat("_GrayscaleAmount", 1f);
            _checkBox.SetActive(false);
            _lockIcon.SetActive(true);
            _requirementText.text = string.Format("<#900000FF>{0}", _requirementBaseText);
        }
        else if(!userCanAffordItem)
        {
            _requirementText.text = string.Format("<#000000FF>{0}", _requirementBaseText);
            _lockedObject.SetActive(true);
            _checkBox.SetActive(true);
            _lockIcon.SetActive(false);
            _businessIcon.material = null;
        }
    }

    /// <summary>
    /// The copy is detached from the icon after it is destroyed, so the Image is not left with a
    /// destroyed material. base.OnClosed runs last, after this dialog's own cleanup.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        if (_grayscaleInstance != null)
        {
            Destroy(_grayscaleInstance);
            _businessIcon.material = null;
        }

        _activeBusinessData = null;
        _business = null;

        UserData.current.onCashChanged -= HandleCashChanged;

        base.OnClosed(dialog);
    }

    public void HandleActionButtonPressed()
    {
        // Does nothing until UpdateState has picked a handler.
        if (_onClickAction != null)
        {
            _onClickAction();
        }
    }

    #region IDuplicatable

    public bool IsReadyToDuplicate()
    {
        // A normalizedTime of 1 or more on layer 0 means the current Animator state has played
        // through at least once. This needs an Animator on this GameObject.
        return GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
    }

    public GameObject CreateVisualDuplicate()
    {
        return Instantiate(buyButton.gameObject);
    }

    public object data
    {
        // Returns null once OnClosed has cleared _business.
        get { return (null != _business) ? _business.businessData : null; }
    }

    public bool CompareData(object data)
    {
        // Only a BusinessData equal to this dialog's business data matches. Null, any other type,
        // or a closed dialog gives false.
        var bd = data as BusinessData;
        if (null != bd)
            return null != _business && _business.businessData == bd;

        return false;
    }

    #endregion

    private void PurchaseAutoCollect()
    {
        // Plays the purchase sound, buys auto-collect through the business, then closes.
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset); 
        _business.PurchaseAutoCollect();
        Close();
    }

    /// <summary>
    /// Each navigation helper shows a screen, scrolls it to the relevant list with
    /// _storeScrollDelay, then closes this dialog.
    /// </summary>
    private void GoToStoreCardsSection()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Store);
        ScreenManager.instance.storeScreen.ScrollToCharacterCardList(_storeScrollDelay);
        Close();
    }

    private void GoToStoreTrunkSection()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Store);
        ScreenManager.instance.storeScreen.ScrollToTrunkList(_storeScrollDelay, CrateType.StoreLegendary);
        Close();
    }

    private void GoToCharacterUpgradeScreen()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Character);
        // _activeBusinessData is read here, before Close, because OnClosed sets it to null.
        ScreenManager.instance.characterScreen.ScrollToCharacter(_activeBusinessData.requiredCharacter, _storeScrollDelay);
        Close();
    }

    protected override void HandleBackButtonPressed()
    {
        // The back button is ignored while a DimScreen or a PlotPointDialog is present, or until
        // the current Animator state has finished, as reported by IsReadyToDuplicate.
        var dimScreen = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
        var plotPointDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<PlotPointDialog>();
        if (dimScreen != null || plotPointDialog != null || !IsReadyToDuplicate())
        {
            return;
        }

        HandleCloseButtonPress();
    }
    #endregion
}
