/*
 * Keeps the heads-up display in step with player data and screen navigation, and runs the
 * rewarded-video flow that extends an ad bonus timer. One scene instance is kept in a static
 * reference that is found on first use. Awake claims that reference and caches the two
 * screen-button animators. A later call to Initialize subscribes to user-data, card and
 * screen-transition events and to each screen button, then refreshes the three currency bars.
 * Starting a video registers this object as a reward listener; on close or reward it removes
 * itself, and a reward pushes the bonus end time forward and picks a follow-up dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using Soaring.UI.Purchasing;
using RTLTMPro;
using SoltaVex;
using SoltaVex.Services.Mentor;

/// <summary>
/// The IVideoAdHandler callbacks start a video, and the explicit IRewardedVideoListener members
/// receive its results, so one object drives both halves of the ad flow.
/// </summary>
public class HudManager : MonoBehaviour, IVideoAdHandler, IRewardedVideoListener
{
    [SerializeField] CashBar _cashBar;
    [SerializeField] HashCoinBar _hashCoinBar;
    [SerializeField] LiquorsBar _liquorBar;
    [SerializeField] ItemPresentationController _presentationController;
    [SerializeField] Transform _effectsContainer;
    [SerializeField] CanvasGroup _topHudCanvasGroup;
    [SerializeField] CanvasGroup _bottomHudCanvasGroup;
    [SerializeField] ScreenButton[] _screenButtons;
    [SerializeField] RectTransform _characterScreenButtonTransform;
    [SerializeField] RectTransform _businessScreenButtonTransform;
    [SerializeField] VideoAdButton _videoAdsButton;
    [SerializeField] GameObject _businessUpgradeScreenButtonPrefab;
    [SerializeField] GameObject _characterUpgradeScreenButtonPrefab;
    [SerializeField] GameObject _storeScreenButtonPrefab;
    [SerializeField] PromoAttract _promoAttractButton;

    /// <summary>
    /// Filled only in Awake by the instance that claims the singleton; either stays null if its
    /// button has no Animator, which the glow methods check before use.
    /// </summary>
    Animator _businessButtonAnimator;
    Animator _characterButtonAnimator;

    public event System.Action<double> onCashAdding;
    public event System.Action onCashFinishedAdding;
    public event System.Action<double> onHashCoinAdding;
    public event System.Action onHashCoinFinishedAdding;

    public CashBar cashBar {
        get {
            return _cashBar;
        }
    }

    public HashCoinBar hashCoinBar {
        get {
            return _hashCoinBar;
        }
    }

    public LiquorsBar liquorBar
    {
        get
        {
            return _liquorBar;
        }
    }

    public Transform effectsContainer {
        get {
            return _effectsContainer;
        }
    }

    public RectTransform characterScreenButtonTransform
    {
        get
        {
            return _characterScreenButtonTransform;
        }
    }

    public RectTransform businessScreenButtonTransform {
        get {
            return _businessScreenButtonTransform;
        }
    }

    public GameObject businessUpgradeScreenButtonPrefab {
        get {
            return _businessUpgradeScreenButtonPrefab;
        }
    }

    public GameObject characterUpgradeScreenButtonPrefab
    {
        get
        {
            return _characterUpgradeScreenButtonPrefab;
        }
    }

    public GameObject storeScreenButtonPrefab
    {
        get
        {
            return _storeScreenButtonPrefab;
        }
    }

    public PromoAttract promoAttractButton
    {
        get
        {
            return _promoAttractButton;
        }
    }
    
    // instance
    static HudManager _instance = null;
    /// <summary>
    /// Falls back to a scene search when no instance has registered yet, so callers that run before
    /// Awake still get an object; with no HudManager in the scene it returns null.
    /// </summary>
    public static HudManager instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<HudManager> ();
            }
			
            return _instance;
        }
    }

    void Awake ()
    {
        // The first instance to wake keeps the reference and caches its animators; any later
        // HudManager destroys its own GameObject. Both button transforms must be assigned, since
        // GetComponent is called on them directly.
        if (_instance == null) {
            _instance = this ;
            _businessButtonAnimator = _businessScreenButtonTransform.GetComponent<Animator>();
            _characterButtonAnimator = _characterScreenButtonTransform.GetComponent<Animator>();
        }
		else if(this != _instance) {
			Destroy(gameObject);
		}
    }

    /// <summary>
    /// Needs BaseGameController, ScreenManager and UserData.current to exist already. Handlers are
    /// added on every call and nothing here removes them, so each extra call adds one more HUD
    /// refresh per change.
    /// </summary>
    public void Initialize ()
    {
		_presentationController.gameObject.SetActive(true);
        _presentationController.Initialize();

        BaseGameController.instance.user.userData.onAscensionStarted += HandleSeasonStarted;

        ScreenManager.instance.onScreenTransitionStarted += OnScreenTransitionStarted;
        ScreenManager.instance.onScreenTransitionFinished += OnScreenTransitionFinished;

        // The anonymous handlers ignore the changed value and just redraw every bar, so one
        // delegate can serve the product, cash, hash coin and liquor events alike.
        UserDataValueChangedHandler<double> userCashHandler = delegate {
            UpdateHud();
        };

        UserCurrencyOffsetChangedHandler<double> userCurrencyOffsetHandler = delegate {
            UpdateHud ();
        };

        UserData.current.onProductChanged += userCashHandler;
        UserData.current.onCashChanged += userCashHandler;
        UserData.current.onHashCoinsChanged += userCashHandler;
        UserData.current.onLiquorsChanged += userCashHandler;
        UserData.current.onCurrencyOffsetChanged += userCurrencyOffsetHandler;

		UserData.current.cards.onCardsChanged += UpdateHud;

        // Each screen button does its own subscribing; this loop only starts it for every button
        // in the serialized array.
        for(int i = 0; i < _screenButtons.Length; i++)
        {
            _screenButtons[i].Subscribe();
        }

        _videoAdsButton.Initialize();

        // Draws the bars once now, because the change events above only fire on later changes.
        UpdateHud ();
    }

	/// <summary>
	/// Redraws all three bars together whatever changed; it is the common target of every data and
	/// card event wired in Initialize.
	/// </summary>
	public void UpdateHud ()
	{
        _cashBar.UpdateHud ();
        _hashCoinBar.UpdateHud();
        _liquorBar.UpdateHud();
    }

    /// <summary>
    /// Turns whole button GameObjects on or off rather than their interactivity, so hidden buttons
    /// take no input and are not drawn.
    /// </summary>
    public void EnableScreenNavigation()
    {
        for(int i = 0; i < _screenButtons.Length; i++)
        {
            _screenButtons[i].gameObject.SetActive(true);
        }
    }

    public void DisableScreenNavigation()
    {
        for (int i = 0; i < _screenButtons.Length; i++)
        {
            _screenButtons[i].gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Only alpha and interactable change; blocksRaycasts is left as it is.
	/// </summary>
	public void HideTopHud ()
	{
        _topHudCanvasGroup.alpha = 0;
        _topHudCanvasGroup.interactable = false;
	}

	/// <summary>
	/// Passing false shows the top bar while keeping its controls unresponsive.
	/// </summary>
	public void ShowTopHud (bool allowInteraction = true)
	{
        _topHudCanvasGroup.alpha = 1;
        _topHudCanvasGroup.interactable = allowInteraction;
    }

	public void SetTopHudInteractable (bool interactable)
	{
		_topHudCanvasGroup.interactable = interactable;
	}

	public void HideBottomHud ()
	{
        _bottomHudCanvasGroup.alpha = 0;
        _bottomHudCanvasGroup.interactable = false;
	}

	public void ShowBottomHud (bool allowInteraction = true)
	{
        _bottomHudCanvasGroup.alpha = 1;
        _bottomHudCanvasGroup.interactable = allowInteraction;
    }

	public void SetBottomHudInteractable (bool interactable)
	{
		_bottomHudCanvasGroup.interactable = interactable;
	}

    /// <summary>
    /// Every add-currency button is gated by the same Store check in the core configuration; when
    /// it fails, the press plays no sound and opens nothing.
    /// </summary>
    public void HandleAddCashButtonPressed()
    {
        if (DataManager.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
            ScreenManager.instance.ShowScreen(ScreenID.Store);
            ScreenManager.instance.storeScreen.ScrollToTrunkList(0.1f, CrateType.None);
        }
    }

    public void HandleAddHashCoinsButtonPressed()
    {
        if (DataManager.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
            ScreenManager.instance.ShowScreen(ScreenID.Store);
            // The scroll coroutine is started on this component, so it stops if the HUD object is
            // disabled before it finishes.
            StartCoroutine(ScreenManager.instance.storeScreen.ScrollToHashCoinsSection());

            // The analytics event is sent only when the store actually opened, after the scroll
            // has started.
            Mentor.Instance.SendEvent(new ELRIRAActionEvent("Initialize Purchase", "Top Hud Add Hash Coin Button"));
        }
    }

    public void HandleAddLiquorsButtonPressed()
    {
        if (DataManager.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
            ScreenManager.instance.ShowScreen(ScreenID.Store);
            StartCoroutine(ScreenManager.instance.storeScreen.ScrollToLiquorSection());

            Mentor.Instance.SendEvent(new ELRIRAActionEvent("Initialize Purchase", "Top Hud Add Liquor Button"));
        }
    }

    /// <summary>
    /// The animator controller on the business button must define a "GlowOnce" trigger.
    /// </summary>
    public void PlayBusinessButtonGlow ()
    {
        if (_businessButtonAnimator != null)
        {
            _businessButtonAnimator.SetTrigger("GlowOnce");
        }
            
    }

    public void PlayCharacterButtonGlow()
    {
        if (_characterButtonAnimator != null)
        {
            _characterButtonAnimator.SetTrigger("GlowOnce");
        }

    }

    /// <summary>
    /// The listener is added before the ad is shown, so reward and close callbacks from the
    /// mediation layer can reach this object.
    /// </summary>
    public void OnVideoWatchStarted()
    {
        string placementName = DataManager.instance.adMediationConfigurationData.GetAdPlacementName("Multiplier");
        AdMediation.instance.AddVideoRewardListener(this);
        AdMediation.instance.ShowRewardedVideoAd(placementName);
    }

    public void OnVideoWatchDelayed()
    {

    }

    public void OnVideoWatchCanceled()
    {

    }

    /// <summary>
    /// Buttons are told which screen is being left when a transition starts and which is being
    /// entered when it ends; each button compares the ID itself.
    /// </summary>
    void OnScreenTransitionStarted(ScreenID previousScreenID, ScreenID currentScreenID)
    {
        for(int i = 0; i < _screenButtons.Length; i++)
        {
            _screenButtons[i].Shrink(previousScreenID);
        }

    }

    void OnScreenTransitionFinished(ScreenID previousScreenID, ScreenID currentScreenID)
    {

        for(int i = 0; i < _screenButtons.Length; i++)
        {
            _screenButtons[i].Grow(currentScreenID);
        }

    }

    /// <summary>
    /// The ID goes to every button, and each decides whether it is the one to mark.
    /// </summary>
    public void ActivateNotificationOnScreenButton(ScreenID currentScreenID)
    {
        for(int i = 0; i < _screenButtons.Length; i++)
        {
            _screenButtons[i].ActivateNotification(currentScreenID);
        }
    }

    public void DeactivateNotificationOnScreenButton(ScreenID currentScreenID)
    {
        for(int i = 0; i < _screenButtons.Length; i++)
        {
            _screenButtons[i].DeactivateNotification(currentScreenID);
        }
    }

    private void HandleSeasonStarted()
    {

    }

    public void HandleBuyCardPacksButtonPressed()
    {

    }

    public void OnSettingsButtonPressed()
    {
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
        // The dialog loads asynchronously, so Setup runs in the callback once the SettingsDialog
        // instance exists.
        ScreenManager.instance.ShowDialogAsync<SettingsDialog>("SettingsDialog", true, false, dialog => {
            dialog.Setup();
        }
        );
    }

    #region IRewardedVideoListener

    void IRewardedVideoListener.OnVideoOpened()
    {

    }

    void IRewardedVideoListener.OnVideoClosed()
    {
        // Removing the listener here means later videos shown by other code do not call back into
        // the HUD.
        AdMediation.instance.RemoveVideoRewardListener(this);
    }

    /// <summary>
    /// The listener is removed before the reward is applied, so this reward is handled once.
    /// </summary>
    void IRewardedVideoListener.OnVideoRewardComplete(string rewardName, int rewardAmount)
    {
        AdMediation.instance.RemoveVideoRewardListener(this);
        
        System.DateTime adBonusEndTime = UserData.current.adBonusEndTime;
        System.DateTime currentTime = TimerService.instance.now; 
        System.TimeSpan bonusIncrement = DataManager.instance.adMediationConfigurationData.bonusIncrement;
        
        // MinValue means no bonus was ever set, so the bonus starts at now plus one increment.
        // Otherwise the old end time is extended, capped at now plus the maximum. With a 30 min
        // increment, a 4 h maximum and an end 3 h 50 min from now, the candidate is now+4 h 20 min
        // and the cap now+4 h, so the result is now+4 h. An end time already in the past is
        // extended from that past time, not from now.
        if(adBonusEndTime == System.DateTime.MinValue)
        {
            adBonusEndTime = currentTime.Add(bonusIncrement);
        }
        else
        {
            System.TimeSpan maxBonusTime = DataManager.instance.adMediationConfigurationData.maxBonusTime;
            adBonusEndTime = MathUtility.Min(adBonusEndTime.Add(bonusIncrement), currentTime.Add(maxBonusTime));
        }
        
        UserData.current.adBonusEndTime = adBonusEndTime;

        // Called only after the new end time is stored on the user data.
        DataManager.instance.adBonusData.ActivateAdBonus();

        System.TimeSpan maxAdBonusTime = DataManager.instance.adMediationConfigurationData.maxBonusTime;
        System.TimeSpan maxBonusDisplayOffset = DataManager.instance.adMediationConfigurationData.maxBonusDisplayOffset;
        System.TimeSpan remainingTime = DataManager.instance.adBonusData.GetRemainingTime();

        // The confirm dialog shows while the remaining time is below the maximum minus the display
        // offset. With a 4 h maximum and a 10 min offset, 2 h left shows the confirm dialog, which
        // is given this handler; 3 h 55 min left shows the success dialog.
        if(remainingTime < (maxAdBonusTime - maxBonusDisplayOffset))
        {
            ScreenManager.instance.ShowDialogAsync<VideoAdWithBonusConfirmDialog>("VideoAdWithBonusConfirmDialog", true, false, dialog => {
                dialog.Initialize(this);
            });
        }
        else
        {
            ScreenManager.instance.ShowDialogAsync<VideoAdSuccessDialog>("VideoAdSuccessDialog", true, false, null);
        }
    }

    void IRewardedVideoListener.OnVideoRewardFailed(IronSourceError error)
    {
        // The localized settings are cast to strings before the lambda captures them, so the
        // dialog gets plain text.
        string title = (string)DataManager.instance.uiLocalizationSettings.videoAdsErrorTitle;
        string content = (string)DataManager.instance.uiLocalizationSettings.videoAdsErrorContent;
        string ok = (string)DataManager.instance.uiLocalizationSettings.okButton;
        ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog => {
            dialog.Initialize(title, content, ok);
        });
    }

    #endregion
}
