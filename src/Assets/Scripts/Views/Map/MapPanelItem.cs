/*
 * Drives one business's panel on the map screen. It instantiates the business art, wires the buy,
 * upgrade, collect and auto-collect buttons, and keeps their visibility, costs, level, customers
 * and notification badge in step with the business and the player's cash. Setup must run before
 * anything else, because it stores the business, map screen and event subscriptions that most
 * other methods read; OnDestroy removes those same subscriptions. Event handlers all funnel into
 * UpdateDisplay, which does at most one full refresh between LateUpdate resets and defers further
 * requests to the next Update. Reaching a breakpoint starts a coroutine that grants a crate and
 * queues its rewards on the map screen one at a time.
 */
using SoltaVex;
using SoltaVex.Assets;
using SoltaVex.Assets.Config;
using SoltaVex.Core;
using SoltaVex.Services;
using SoltaVex.Services.Events;
using SoltaVex.Services.Mentor;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Implementing ICameraCrewParent lets the map screen's ad controller place a camera crew under
/// _cameraCrewParent. Setup registers this panel with that controller and OnDestroy unregisters it.
/// </summary>
public class MapPanelItem : MonoBehaviour, ICameraCrewParent
{
    [SerializeField] private RectTransform _customerContainer = null;
    [SerializeField] private MapPanelCharacters _characters = null;
    [SerializeField] private GameObject _bossContainer = null;
    [SerializeField] private Transform _businessContainer = null;
    /// <summary>
    /// Animator found on the business prefab instance in Setup. Its Level, IsUpgrade and
    /// CanShowUpgrade parameters and its Collect trigger drive the building art.
    /// </summary>
    private Animator _businessAnimator = null;
    [SerializeField] private Button _buyButton = null;
    [SerializeField] private TextMeshProUGUI _buyingCostText = null;
    [SerializeField] private Image _buyButtonNotification = null;
    [SerializeField] private TextMeshProUGUI _buyButtonBuildText = null;
    [SerializeField] private GameObject _levelSpeechBubble = null;
    /// <summary>
    /// Filled in Setup from the Button on the level speech bubble, so tapping the bubble performs
    /// the customer upgrade.
    /// </summary>
    private Button _upgradeButton = null;
    [SerializeField] private Animator _sparkUpgradeAnimator = null;
    [SerializeField] private GameObject _businessSignContainer = null;
    [SerializeField] private TextMeshProUGUI _updgradeCostText = null;
    [SerializeField] private TextMeshProUGUI _updgradeMultiplierText = null;
    [SerializeField] private BusinessTimer _timer = null;
    [SerializeField] private GameObject _levelObject = null;
    [SerializeField] private TextMeshProUGUI _levelText = null;
    [SerializeField] private ProgressBar _levelProgressBar = null;
    private PulseUI _levelPulse = null;
    /// <summary>
    /// Copied from _business.isBuilt on purchase, build and character changes, and used to decide
    /// whether the level speech bubble is shown.
    /// </summary>
    private bool _showLevelUpButton = false;
    [SerializeField] private GameObject _collectButton = null;
    [SerializeField] private Button _autoCollectBuyButton = null;
    private GameObject _characterGO = null;
    private Transform _eventCharacterTransform = null;
    private Button _eventCharacterSpriteButton = null;
    private Button _eventCharacterSpeechBubbleButton = null;
    private Transform _bossCharacterTransform = null;
    private Button _bossSpriteButton = null;
    private Button _bossSpeechBubbleButton = null;
    [SerializeField] private int _businessDisappearingTime = default;
    private TimerService.TimerEventRequest _buyButtonTimer = null;
    private TimerService.TimerEventRequest _levelSpeechBubbleTimer = null;
    private PulseUI _timerPulse = null;
    [SerializeField] private Transform _businessSparkleLoc = null;
    [SerializeField] private Transform _upgradeFloatingTextLoc = null;
    [SerializeField] private TextMeshProUGUI _debugText = null;
    [SerializeField] private RectTransform _breakpointRewardParent = null;
    [SerializeField] private Animator _progressBarAnimator = null;
    [SerializeField] private Animator _progressBarSparkleAnimator = null;
    /// <summary>
    /// Starts true, so the first refresh of a built business makes one extra character display
    /// update; after that it stays false.
    /// </summary>
    private bool _characterChanged = true;
    private float _initialSparkleSpeed = 1.0f;
    [SerializeField] private Sprite _automationAvailable = null;
    [SerializeField] private Sprite _automationNotAvailable = null;
    [SerializeField] private Image _automationIcon = null;
    [SerializeField] private Transform _cameraCrewParent = null;
    private GameObject _characterPrefab = null;
    private Button _businessSpritebutton = null;
    private PulseUI _businessSpritePulse = null;
    private Business _business;
    private BusinessData _businessData;
    private BusinessOrientation _businessOrientation;
    private MapScreen _mapScreen;
    private LiquorAdCameraCrew _cameraCrew;
    /// <summary>
    /// Set by StartBusinessSparkle and cleared by UpdateAfterBusinessSparkle. While it is true, the
    /// collect and auto-collect buttons stay hidden and a hidden timer is not shown again.
    /// </summary>
    private bool _inSparkleSequence = false;
    /// <summary>
    /// Per-frame throttle flags. _updatedThisFrame and _refreshedThisFrame are set by the first
    /// UpdateDisplay and RefreshNotifications call and cleared in LateUpdate. _updateNextFrame
    /// records a refresh that was requested while one had already run, and Update performs it on
    /// the next frame.
    /// </summary>
    private bool _updatedThisFrame = false;
    private bool _refreshedThisFrame = false;
    private bool _updateNextFrame = false;
    /// <summary>
    /// Both flags are set by NewBusinessSequence and cleared by the dialog and plot point
    /// callbacks. The public properties expose them so other code can wait for the presentation to
    /// finish.
    /// </summary>
    private bool _inNewBusinessPresentation = false;
    private bool _inNewBusinessPlotPoint = false;

    public Transform businessContainer
    {
        get { return _businessContainer; }
    }

    public Button buyButton
    {
        get { return _buyButton; }
    }

    public GameObject mainBusinessSign
    {
        get { return _levelSpeechBubble; }
    }

    public Button upgradeButton
    {
        get { return _upgradeButton; }
    }

    public GameObject businessSignContainer
    {
        get { return _businessSignContainer; }
    }

    public BusinessTimer timer
    {
        get { return _timer; }
    }

    public GameObject collectButton
    {
        get { return _collectButton; }
    }

    public Button autoCollectBuyButton
    {
        get { return _autoCollectBuyButton; }
    }

    public Transform businessSparkleLoc
    {
        get { return _businessSparkleLoc; }
    }

    public Transform upgradeFloatingTextLoc
    {
        get { return _upgradeFloatingTextLoc; }
    }

    public RectTransform breakpointRewardParent
    {
        get { return _breakpointRewardParent; }
    }

    public BusinessData businessData
    {
        get { return _businessData; }
    }

    public BusinessOrientation businessOrientation
    {
        get { return _businessOrientation; }
    }

    public bool inNewBusinessPresentation
    {
        get { return _inNewBusinessPresentation; }
    }

    public bool inNewBusinessPlotPoint
    {
        get { return _inNewBusinessPlotPoint; }
    }

    public enum BusinessOrientation
    {
        Left = 1,
        Right = 2
    }

    /// <summary>
    /// Must be called once before the panel is used. The business is looked up in the current user
    /// data from its BusinessData, so _business is the live state object while _businessData is the
    /// static configuration.
    /// </summary>
    public void Setup(BusinessData businessData, BusinessOrientation orientation, MapScreen mapScreen)
    {
        _mapScreen = mapScreen;

        _mapScreen.liquorAdController.AddCameraCrewParent(this);

        _business = UserData.current.GetBusinessFromBusinessData(businessData);
        _businessData = businessData;
        _businessOrientation = orientation;

        // Clears any text left over from earlier use; Update only toggles this label's visibility.
        _debugText.text = string.Empty;
        
        // business sprite(s)
        GameObject go = GameObject.Instantiate(_businessData.businessPrefab);
        // Passing false keeps the prefab's own local position and scale under the container
        // instead of preserving its world placement.
        go.transform.SetParent(_businessContainer, false);
        _businessAnimator = go.GetComponent<Animator>();

        AssetManager.Instance.LinkImageShaders(go);

        // Each sign on the prefab is told the panel's orientation so it can face the matching
        // side.
        BusinessSign[] signs = go.GetComponentsInChildren<BusinessSign>();
        for (int i = 0; i < signs.Length; ++i)
        {
            signs[i].SetSign(orientation);
        }

        // An unbuilt business shows level 0 art. A built one shows its card upgrade level with the
        // upgrade animation turned off, because Setup is not an upgrade moment.
        _businessAnimator.SetBool("IsUpgrade", false);
        if (_business.isBuilt)
        {
            _businessAnimator.SetInteger("Level", _business.cardUpgradeLevel);
            AllowUpgradeAnimation(false);
        }
        else
        {
            _businessAnimator.SetInteger("Level", 0);
        }

        // buttons
        _buyButton.onClick.AddListener(BuyButtonTapped);
        _upgradeButton = _levelSpeechBubble.GetComponent<Button>();
        _upgradeButton.onClick.AddListener(UpgradeButtonTapped);

        // timer
        _timer.Setup(_business);

        // collect button
        Button collectButton = _collectButton.GetComponent<Button>();
        collectButton.onClick.AddListener(CollectPayoutTapped);

        _autoCollectBuyButton.onClick.AddListener(BuyAutoCollectTapped);

        // Every handler added here is removed again in OnDestroy; a handler added in one place and
        // not the other would leave the panel receiving events after it is gone.
        _business.onProductionCompleted += OnBusinessProductionCompleted;
        _business.onBreakpointReached += OnBreakPointReached;
        _business.onPurchased += OnBusinessPurchased;
        _business.onBusinessBuilt += OnBusinessBuilt;
        _business.onShowBossEvent += OnShowBossEvent;
        _business.onRemoveBossEvent += RemoveBossEvent;
        _business.onUpgraded += OnBusinessUpgraded;
        // Production starts as soon as the panel is wired, so the timer and collect button have
        // state to reflect from the first frame.
        _business.StartProduction();

        // associated characters
        _characters.Setup(_business);

        if (_progressBarAnimator != null)
        {
            _progressBarAnimator.SetTrigger("Idle");
        }

        // update the displayed customer count
        UpdateDisplay(UserData.current.cash, false);

        // request notifications on cash change
        UserData.current.onCashChanged += UpdateBuyUpgradeButtonsOnCashChanged;

        UserData.current.onAscensionStarted += UpdateAfterAscension;
        UserData.current.onGlobalBonusChanged += UpdateGlobalBonusChanged;

        UserData.current.onCharacterAdded += HandleCharacterAdded;

        TradeService.instance.onTradeAvailable += HandleTradeAvailable;

        GoalService.instance.onGoalCompleted += HandleGoalCompleted;

        TradeService.instance.onTradeComplete += HideTrade;
        TradeService.instance.onTradeCancelled += HideTrade;

        // Runs the same path as a real character addition. Because the display was already updated
        // this frame, its UpdateDisplay call only sets _updateNextFrame, and the refresh happens
        // on the next Update.
        HandleCharacterAdded(null);

        UpdateSpeechBubblesState();

        MultiBuyService.instance.OnMultiBuyStateChanged += HandleMultiBuyStateChanged;

        RefreshNotifications();

        // The boss image starts hidden. It is mirrored on the x axis for left-facing panels (scale
        // -1) and kept unmirrored for right-facing ones, which is the opposite of the character
        // images in RevealCharacter.
        Image boss = _bossContainer.GetComponent<Image>();
        boss.gameObject.SetActive(false);

        if(_businessOrientation == BusinessOrientation.Right)
        {
            boss.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            boss.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    /// <summary>
    /// Called when the map screen is entered again. Only the business passed in as just upgraded
    /// gets IsUpgrade true, and that same business has CanShowUpgrade turned off; every other built
    /// business has CanShowUpgrade on.
    /// </summary>
    public void OnScreenEnter(Business upgradedBusiness)
    {
        if (_business.isBuilt)
        {
            bool isUpgraded = upgradedBusiness == _business; 
            _businessAnimator.SetInteger("Level", _business.cardUpgradeLevel);
            _businessAnimator.SetBool("IsUpgrade", isUpgraded);
            AllowUpgradeAnimation(!isUpgraded);
        }
        else
        {
            _businessAnimator.SetInteger("Level", 0);
        }

        // Passes false so re-entering the screen does not replay the new-customer glow.
        UpdateDisplay(UserData.current.cash, false);
    }

    public void AllowUpgradeAnimation(bool allowUpgradeAnim)
    {
        _businessAnimator.SetBool("CanShowUpgrade", allowUpgradeAnim);
    }

    /// <summary>
    /// Checks this business's configured associated-character list by equality and returns false
    /// when the character is not listed or the list is empty.
    /// </summary>
    public bool ContainsCharacter(CharacterData characterData)
    {
        for (int i = 0; i < _business.businessData.associatedCharacters.Count; ++i)
        {
            CharacterData data = _business.businessData.associatedCharacters[i];
            if (characterData == data)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Mirrors Setup and relies on it having run, since _mapScreen and _business are used without
    /// null checks. The badge keyed by the collect button is dropped first so the notifications
    /// panel does not keep a reference to a destroyed object.
    /// </summary>
    public void OnDestroy()
    {
        if (_mapScreen.notificationsPanel.IsNotificationRegistered(_collectButton))
        {
            _mapScreen.notificationsPanel.RemoveNotification(_collectButton);
        }

        _mapScreen.liquorAdController.RemoveCameraCrewParent(this);

        _business.onProductionCompleted -= OnBusinessProductionCompleted;
        _business.onBreakpointReached -= OnBreakPointReached;
        _business.onPurchased -= OnBusinessPurchased;
        _business.onBusinessBuilt -= OnBusinessBuilt;
        _business.onShowBossEvent -= OnShowBossEvent;
        _business.onRemoveBossEvent -= RemoveBossEvent;
        _business.onUpgraded -= OnBusinessUpgraded;

        UserData.current.onCashChanged -= UpdateBuyUpgradeButtonsOnCashChanged;

        UserData.current.onAscensionStarted -= UpdateAfterAscension;
        UserData.current.onGlobalBonusChanged -= UpdateGlobalBonusChanged;

        UserData.current.onCharacterAdded -= HandleCharacterAdded;

        TradeService.instance.onTradeAvailable -= HandleTradeAvailable;

        GoalService.instance.onGoalCompleted -= HandleGoalCompleted;

        TradeService.instance.onTradeComplete -= HideTrade;
        TradeService.instance.onTradeCancelled -= HideTrade;

        MultiBuyService.instance.OnMultiBuyStateChanged -= HandleMultiBuyStateChanged;

        _characters.Cleanup();
        // Clearing the business makes Update and UpdateDisplay return early if they are reached
        // again on this object.
        _business = null;
    }

    public List<GameObject> GetCharacterObjects()
    {
        return _characters.GetCharacterImages();
    }

    /// <summary>
    /// The index of the character in the business's associated list selects the character image
    /// with the same index, so both lists must be in the same order. Every matching entry is
    /// revealed.
    /// </summary>
    public void RevealCharacter(CharacterData characterData)
    {
        for (int i = 0; i < _business.businessData.associatedCharacters.Count; ++i)
        {
            CharacterData data = _business.businessData.associatedCharacters[i];
            if (data == characterData)
            {
                var characterImage = _characters.GetNthCharacterImage(i);
                GameObject characterImageGO = characterImage.gameObject;

                //show the character
                if (null != characterImageGO)
                {
                    Image image = characterImageGO.GetComponent<Image>();
                    if (null != image)
                    {
                        //change the sprite
                        image.sprite = data.smallSprite;
                        image.preserveAspect = true;
                    }

                    characterImageGO.SetActive(true);

                    // Character images are mirrored for right-facing panels (scale -1) and
                    // unmirrored for left-facing ones, so they face the building.
                    if (_businessOrientation == BusinessOrientation.Right)
                    {
                        characterImageGO.transform.localScale = new Vector3(-1, 1, 1);
                    }
                    else
                    {
                        characterImageGO.transform.localScale = new Vector3(1, 1, 1);
                    }

                    RectTransform rectTransform = characterImageGO.GetComponent<RectTransform>();
                    if (null != rectTransform)
                    {
                        // The sparkle is placed using the image's world position and rect size.
                        _mapScreen.ShowCharacterSparkle(characterImageGO.transform.position, rectTransform.rect);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The configuration turns a business level into a count of customers, and the first count
    /// children of the container are active. For example, a count of 3 with 5 children leaves
    /// children 0 to 2 active and 3 to 4 hidden.
    /// </summary>
    private void SetCustomersVisible(int businessLevel, bool allowNewEffect)
    {
        int customerLevel = DataManager.instance.coreConfigurationData.GetCustomerLevel(businessLevel);

        bool spawnedCustomer = false;
        for (int i = 0; i < _customerContainer.childCount; ++i)
        {
            Transform customer = _customerContainer.GetChild(i);
            if (null != customer)
            {
                bool shouldBeActive = i < customerLevel;
                bool oldActive = customer.gameObject.activeSelf;

                if (customer.gameObject.activeSelf != shouldBeActive)
                {
                    customer.gameObject.SetActive(shouldBeActive);
                }

                // Only customers that have just turned active, and only when effects are allowed,
                // get the Glow trigger. One appearance sound plays for the whole batch, however
                // many customers spawned.
                if (allowNewEffect && !oldActive && shouldBeActive)
                {
                    Animator animator = null;
                    animator = customer.gameObject.GetComponent("Animator") as Animator;

                    spawnedCustomer = true;

                    //show an effect on the new customer
                    if (null != animator)
                    {
                        animator.SetTrigger("Glow");
                    }
                }
            }
        }

        if (spawnedCustomer)
        {
            Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.customerAppears.asset);
        }
    }

    private void Update()
    {
        //turn off the display if the option is disabled
        if (_debugText.gameObject.activeSelf != BaseGameController.instance.settings.showBusinessDebugText)
        {
            _debugText.gameObject.SetActive(BaseGameController.instance.settings.showBusinessDebugText);
        }

        if(_business == null)
        {
            return;
        }

        // Called every frame so the bar follows progress toward the next breakpoint without
        // waiting for an event.
        _levelProgressBar.progress = _business.NextBreakpointProgressRatio();

        // While any plot point dialog is open, the collect button is forced hidden unless it is
        // the button that plot point is currently pointing at.
        if (PlotPointDialog.activePlotPointCount > 0 && !ScreenManager.instance.mapScreen.IsActivePlotPointButton(_collectButton.gameObject))
        {
            _collectButton.SetActive(false);
        }
        else
        {
            //if we are done, show the button
            if (!_business.IsProducing() && _business.IsCashWaiting())
            {
                if (!_collectButton.activeSelf)
                {
                    // Even when cash is waiting, the button stays hidden during a sparkle sequence
                    // and while this business is the one that spawned the active boss.
                    bool active = !_inSparkleSequence && (!UserData.current.bossState.isBossActive || _business != UserData.current.bossState.bossSpawningBusiness);
                    _collectButton.SetActive(active);
                }
            }
        }

        // Limited to once per frame by _refreshedThisFrame, so later calls in the same frame do
        // nothing.
        RefreshNotifications();

        // Performs a refresh that UpdateDisplay put off on an earlier frame because one had
        // already run. This always shows customer effects.
        if(_updateNextFrame)
        {
            _updateNextFrame = false;
            UpdateDisplay(UserData.current.cash, true);            
        }
    }

    private void LateUpdate()
    {
        // Runs after every Update in the frame, which lets the next frame do one full refresh and
        // one notification check again.
        _updatedThisFrame = false;
        _refreshedThisFrame = false;
    }

    /// <summary>
    /// Since this object is pooled, events may have been missed while it was disabled, so it
    /// refreshes on re-enable. The null check covers the first enable, which can happen before
    /// Setup.
    /// </summary>
    protected void OnEnable()
    {
        //make sure that the collect price isn't incorrect when we come back to this panel
        //since we're a pooled object, we might never have gotten the necessary updates.

        if (_business == null)
        {
            return;
        }

        UpdateDisplay(UserData.current.cash, true);
    }

    public void BuyButtonTapped()
    {
        // Taps are ignored while a character reveal or a business sparkle sequence is running, so
        // a purchase cannot start a second sequence on top of one already playing.
        if( !ScreenManager.instance.inCharacterRevealSequence 
            && !ScreenManager.instance.inBusinessSparkleSequence
            && !ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive())
        {
            Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.businessUpgrade.asset);

            // The first tap on an unpurchased business purchases it; once it is purchased, the
            // same button builds it.
            if (!_business.purchased)
            {
                _business.Purchase();
            }
            else
            {
                _business.Build(true);
            }

            //interrupt a breakpoint sequence if there is one when we're pressing the buy button
            if(ScreenManager.instance.mapScreen.GetBreakpointSequenceCount() > 0)
            {
                ScreenManager.instance.mapScreen.InterruptBreakpointSequences();
            }

            _showLevelUpButton = _business.isBuilt;

            UpdateDisplay(UserData.current.cash, true);
        }
    }

//character association and purchasing
    public void HandleCharacterAdded(Character character)
    {
        _showLevelUpButton = _business.isBuilt;
        UpdateDisplay(UserData.current.cash, true);
    }

    public void HandleGoalCompleted(GoalTargetData goalTargetData)
    {
        UpdateDisplay(UserData.current.cash, true);
    }

    private void NewBusinessSequenceDone()
    {
        _inNewBusinessPresentation = false;
    }

    private void NewBusinessPlotPointDone()
    {
        _inNewBusinessPlotPoint = false;
    }

    /// <summary>
    /// The flags are set before the dialog is requested. The dialog clears
    /// _inNewBusinessPresentation through NewBusinessSequenceDone, and the loop waits frame by
    /// frame for that. Only then is the unlock plot point shown, and its callback clears
    /// _inNewBusinessPlotPoint. If no plot point is configured, that flag is cleared straight away.
    /// </summary>
    private IEnumerator NewBusinessSequence()
    {
        _inNewBusinessPresentation = true;
        _inNewBusinessPlotPoint = true;

        ScreenManager.instance.ShowDialogAsync<NewBusinessDialog>("NewBusinessDialog", true, false, (NewBusinessDialog dialog) =>
        {
            dialog.Setup(_business, NewBusinessSequenceDone);
        });

        //we want to let the dialog finish before showing the plot point; this coroutine waits until the
        //dialog is done to show the plot point if it exists
        if (_businessData.unlockBusinessPlotPoint == null)
        {
            _inNewBusinessPlotPoint = false;
        }

        while(_inNewBusinessPresentation)
        {
            yield return null;
        }

        if(_businessData.unlockBusinessPlotPoint != null)
        {
            PlotPointDialog.ShowBusinessUnlockIntroSequence(_businessData, NewBusinessPlotPointDone);
        }
    }

    /// <summary>
    /// The new-business presentation runs as a coroutine, so this handler returns at once. The
    /// level bubble follows the built state, which may still be false straight after a purchase.
    /// </summary>
    public void OnBusinessPurchased(BusinessBase business)
    {
        StartCoroutine(NewBusinessSequence());

        _showLevelUpButton = _business.isBuilt;
        _levelSpeechBubble.SetActive(_showLevelUpButton);
    }

    public void OnBusinessBuilt(Business business)
    {
        ScreenManager.instance.mapScreen.ShowBusinessBuild(business);
    }

    /// <summary>
    /// Sets the building art to the new level without the upgrade variant and plays a non-upgrade
    /// sparkle through the map screen for this panel.
    /// </summary>
    public void BuildBusiness(int newBusinessLevel)
    {
        _businessAnimator.SetInteger("Level", newBusinessLevel);
        _businessAnimator.SetBool("IsUpgrade", false);
        _showLevelUpButton = _business.isBuilt;

        ScreenManager.instance.mapScreen.PlayBusinessSparkle(false, this);

        if (null != _levelSpeechBubble)
        {
            _levelSpeechBubble.SetActive(_showLevelUpButton);
        }
    }

    /// <summary>
    /// Each pulse effect is played only when it is present.
    /// </summary>
    public void OnBusinessUpgraded(IUpgradeable business)
    {
        if (_timerPulse != null)
        {
            _timerPulse.Play();
        }

        if (_levelPulse != null)
        {
            _levelPulse.Play();
        }
    }

    public void UpgradeButtonTapped()
    {
        // Ignored during a character reveal and while a business sparkle or sparkle sequence is
        // active.
        if (!ScreenManager.instance.inCharacterRevealSequence && !_mapScreen.BusinessSparkleSequenceActive() && !_mapScreen.BusinessSparkleActive())
        {
            Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.buyCustomer.asset);

            // MultiBuyService returns the total cost and fills in, through the ref parameter, how
            // many customers the current multi-buy setting will add. Those two values are passed
            // together to AddCustomers.
            int multiplier = 0;
            double cost = MultiBuyService.instance.GetCost(_business, ref multiplier);

            _business.AddCustomers(multiplier, cost);

            UpdateDisplay(UserData.current.cash, true);

            if (null != _sparkUpgradeAnimator)
            {
                _sparkUpgradeAnimator.SetTrigger("Spark");
            }

            if (null != _progressBarAnimator)
            {
                _progressBarAnimator.SetTrigger("GlowShort");
            }
        }
    }

//trade-specific

    public void HandleTradeAvailable(CharacterData characterData)
    {
        if (_business.HasTrade())
        {
            _characters.ShowTrade();

            RefreshNotifications();
            UpdateDisplay(UserData.current.cash, true);
        }
    }

    public void HideTrade()
    {
        RefreshNotifications();
    }

    //boss
    public void OnShowBossEvent()
    {
        ScreenManager.instance.ShowDialogAsync<BossEventDialog>("BossEventDialog", true, false, dialog =>
        {
            dialog.Setup(UserData.current.bossState.currentBoss);
        });
    }

    public void RemoveBossEvent()
    {
    }

    //sparkle
    public void HideHudElements(bool hideTimer = true)
    {
        if (null != _collectButton)
        {
            _collectButton.gameObject.SetActive(false);
        }

        if (hideTimer && null != _timer)
        {
            _timer.gameObject.SetActive(false);
        }

        if(null != _autoCollectBuyButton)
        {
            _autoCollectBuyButton.gameObject.SetActive(false);
        }
    }

    //production
    private void OnBusinessProductionCompleted(Business business)
    {
        // The duration depends on the current level and timer reduction. Cycles of 0.5 seconds or
        // less (for example 0.3) skip the refresh, the notification check and the collect
        // animation on completion.
        double timerDuration = business.businessData.GetTimerDuration(business.level, business.timerReductionMultiplier);
        if(timerDuration > 0.5)
        {
            UpdateDisplay(UserData.current.cash, true);

            RefreshNotifications();

            // With auto-collect there is no tap, so the collect animation is played here instead
            // of in CollectPayoutTapped.
            if (_business.hasAutoCollect)
            {
                _businessAnimator.SetTrigger("Collect");
            }
        }
    }

    private void OnBreakPointReached(BusinessData.Breakpoint breakpoint)
    {
        // New customers appear with their glow whenever a breakpoint is reached, even when the
        // season gives no reward.
        SetCustomersVisible(_business.level, true);

        // handle breakpoints
        ActiveBusinessData activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(businessData);
        if (activeBusinessData != null)
        {
            StartCoroutine(BreakpointSequence(breakpoint, activeBusinessData));
        }
    }

    /// <summary>
    /// Order matters here. Production is collected before the cash burst and before production
    /// restarts, and the button is hidden afterward so it can be shown again once the next cycle
    /// leaves cash waiting.
    /// </summary>
    public void CollectPayoutTapped()
    {
        _business.CollectProduction(false);

        _businessAnimator.SetTrigger("Collect");

        LootExplosion.ExplodeCash(_business.GetCurrentPayout(), _collectButton.transform.position, false);

        _business.StartProduction();

        _collectButton.SetActive(false);

        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.cashCollect.asset);

        RefreshNotifications();
    }

    public void BuyAutoCollectTapped()
    {
        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.openMenu.asset);

        ScreenManager.instance.ShowDialogAsync<BuyAutoCollectDialog>("BuyAutoCollectDialog", true, false, (BuyAutoCollectDialog dialog) =>
        {
            dialog.Show(_business);
            // Refreshes when the dialog closes so the result of a purchase made there (button
            // visibility and icon) is shown straight away.
            dialog.onClosed += (DialogBase closedDialog) => { UpdateDisplay(UserData.current.cash, true); };
        });
    }

    //notifications
    private void RefreshNotifications()
    {
        // Does nothing without a notifications panel, and only the first call in a frame does any
        // work.
        if(_mapScreen.notificationsPanel == null || _refreshedThisFrame)
        {
            return;
        }

        _refreshedThisFrame = true;

        bool showNotification;
        // A business with a trade is flagged when cash is waiting or any trade is in progress. Any
        // other business is flagged when cash is waiting or it is unbuilt and affordable; for
        // example, cash 500 against a buying cost of 400 flags an unbuilt business.
        if(_business.HasTrade())
        {
            showNotification = _business.IsCashWaiting() || UserData.current.tradeState.currentTradeData != null;
        }
        else
        {
            showNotification = _business.IsCashWaiting() || (!_business.isBuilt && UserData.current.cash >= _businessData.buyingCost);
        }

        // The badge is keyed by the collect button and is only added or removed when the wanted
        // state differs from the registered one, so repeated calls do not add duplicates.
        if(showNotification != _mapScreen.notificationsPanel.IsNotificationRegistered(_collectButton))
        {
            if(showNotification)
            {
                _mapScreen.notificationsPanel.AddNotification(_collectButton, gameObject, _collectButton.GetComponent<RectTransform>());
            }
            else
            {
                _mapScreen.notificationsPanel.RemoveNotification(_collectButton);
            }
        }
    }

    //level display update
    public void UpdateSpeechBubblesState()
    {
        // The level speech bubble, which doubles as the upgrade button, is shown exactly when the
        // business is built.
        if (_business.isBuilt)
        {
            int multiplier = 0;
            double cost = MultiBuyService.instance.GetCost(_business, ref multiplier);

            if((null != _levelSpeechBubble))
            {
                _levelSpeechBubble.SetActive(true);
            }
        }
        else
        {
            if (null != _levelSpeechBubble)
            {
                _levelSpeechBubble.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Breakpoint reward animations are played by the timer, which is given the orientation so it
    /// can lay them out on the correct side.
    /// </summary>
    public void PlayBreakpointSequence(BreakpointSequenceData sequence)
    {
        _timer.PlayBreakpointSequence(sequence, _businessOrientation);
    }

    public void InterruptBreakpointSequence()
    {
        _timer.InterruptBreakpointSequence();
    }

    //when our available cash changes, we are going to show customers
    private void UpdateBuyUpgradeButtonsOnCashChanged(UserData user, double availableCash)
    {
        UpdateDisplay(availableCash, true);
    }

    private void HandleMultiBuyStateChanged()
    {
        UpdateDisplay(UserData.current.cash, true);
        UpdateSpeechBubblesState();
    }

    private void UpdateAfterAscension()
    {
        UpdateDisplay(UserData.current.cash, true);
        UpdateSpeechBubblesState();
    }

    private void UpdateGlobalBonusChanged()
    {
        UpdateDisplay(UserData.current.cash, true);
    }

    //sparkle
    public void StartBusinessSparkle()
    {
        _inSparkleSequence = true;
    }

    public void UpdateAfterBusinessSparkle()
    {
        _inSparkleSequence = false;
        UpdateDisplay(UserData.current.cash, true);
    }

    //main display update
    private void UpdateDisplay(double availableCash, bool showCustomerEffect = true)
    {
        if(_business == null)
        {
            return;
        }

        //queue it up for next frame instead of updating immediately
        if(_updatedThisFrame)
        {
            _updateNextFrame = true;
            return;
        }

        _updatedThisFrame = true;
        _characters.UpdateCharacterDisplay();

        ActiveBusinessData activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(_business.businessData);

        //update based on purchased/not
        if (!_business.isBuilt)
        {
            if ((null != _levelSpeechBubble) && _levelSpeechBubble.activeSelf)
            {
                _levelSpeechBubble.SetActive(false);
            }

            if (!_buyButton.gameObject.activeSelf)
            {
                _buyButton.gameObject.SetActive(true);
            }

            // The buy button is enabled, and its badge shown, only when the available cash covers
            // the buying cost. For example, cash 399 against a cost of 400 leaves the button
            // disabled.
            _buyingCostText.text = FormattingUtilities.GetFormattedNumber(_business.businessData.buyingCost, false, true, 2, true);

            _buyButtonBuildText.text = "BUILD!";

            _buyButton.interactable = (availableCash >= _business.businessData.buyingCost);

            if ((null != _buyButtonNotification))
            {
                _buyButtonNotification.gameObject.SetActive((availableCash >= _business.businessData.buyingCost));
            }

            if (null != _levelObject)
            {
                _levelObject.SetActive(false);
            }

            if (null != _autoCollectBuyButton)
            {
                _autoCollectBuyButton.gameObject.SetActive(false);
            }

            _timer.UpdateDisplay();

            _timer.gameObject.SetActive(true);
            _timer.ShowPayoutCapsule(false);
            // An unbuilt business shows no customers, and none of them glow.
            SetCustomersVisible(0, false);
        }
        else
        {
            if (_buyButton.gameObject.activeSelf)
            {
                _buyButton.gameObject.SetActive(false);
            }

            if (!_upgradeButton.gameObject.activeSelf)
            {
                _upgradeButton.gameObject.SetActive(true);
            }

            // The cost and multiplier come from the current multi-buy setting. For example, a
            // multiplier of 10 costing 2500 with 3000 cash enables the button and shows the
            // formatted cost and "10".
            int multiplier = 0;
            double cost = MultiBuyService.instance.GetCost(_business, ref multiplier);

            // A multiplier of 0 means no customers can be bought right now, so the button is
            // disabled and both labels become empty.
            if (multiplier > 0)
            {
                _upgradeButton.interactable = availableCash >= cost;

                _updgradeCostText.text = FormattingUtilities.GetFormattedNumber(cost, false, true, 2, true);
            }
            else
            {
                _upgradeButton.interactable = false;

                _updgradeCostText.text = string.Empty;
            }


            StringBuilder sb = new StringBuilder("");

            //build up the string
            if (multiplier > 0)
            {
                sb.Append(multiplier);
            }
            _updgradeMultiplierText.text = sb.ToString();

            if (_characterChanged)
            {
                _characterChanged = false;
                _characters.UpdateCharacterDisplay();
            }

            if (null != _levelObject)
            {
                _levelObject.SetActive(true);
            }

            // The timer is not shown again during a sparkle sequence. The payout capsule appears
            // only once the timer reports that its permanent display is done.
            if (!_timer.gameObject.activeSelf && !_inSparkleSequence)
            {
                _timer.gameObject.SetActive(true);

            }
            _timer.UpdateDisplay();
            if (_timer.permanentDisplayDone)
            {
                _timer.ShowPayoutCapsule(true);
            }

            SetCustomersVisible(_business.level, showCustomerEffect);

            _levelText.text = _business.level.ToString();

            // Cash per second is truncated to an integer, so 12.7 is shown as "12 $/s".
            if(BaseGameController.instance.settings.showBusinessDebugText && _business.hasAutoCollect)
            {
                _debugText.text = ((int)_business.GetCurrentCashPerSecond()).ToString() + " $/s";
            }
        }


        // The collect button is always hidden during a sparkle sequence or when this business
        // spawned the active boss. Otherwise it is only changed when its visibility differs from
        // whether cash is waiting, and it still stays hidden while another plot point owns the
        // screen.
        if (_inSparkleSequence || (UserData.current.bossState.isBossActive && _business == UserData.current.bossState.bossSpawningBusiness))
        {
            _collectButton.gameObject.SetActive(false);
        }
        else if (_collectButton.gameObject.activeSelf != _business.IsCashWaiting())
        {
            if (PlotPointDialog.activePlotPointCount <= 0 || ScreenManager.instance.mapScreen.IsActivePlotPointButton(_collectButton.gameObject))
            {
                _collectButton.gameObject.SetActive(_business.IsCashWaiting());
            }
            else
            {
                _collectButton.gameObject.SetActive(false);
            }
        }

        // The auto-collect offer needs a built business without auto-collect, season permission
        // and no sparkle sequence. A positive minimum goal also has to be reached; for example, a
        // minimum of 5 with the user's goal at 3 keeps the offer hidden.
        if(null != _autoCollectBuyButton && null != activeBusinessData)
        {
            if (activeBusinessData.autoCollectMinimumGoal > 0)
            {
                _autoCollectBuyButton.gameObject.SetActive(!_business.hasAutoCollect
                                                            && _business.isBuilt
                                                            && activeBusinessData.canAutoCollect
                                                            && UserData.current.goal >= activeBusinessData.autoCollectMinimumGoal
                                                            && !_inSparkleSequence);
            }
            else
            {
                _autoCollectBuyButton.gameObject.SetActive(!_business.hasAutoCollect && _business.isBuilt && activeBusinessData.canAutoCollect && !_inSparkleSequence);
            }
        }

        if (_autoCollectBuyButton.gameObject.activeSelf)
        {
            // The icon shows whether the auto-collect purchase can actually be made right now,
            // even though the button itself is visible.
            if (activeBusinessData.doesMeetAutoCollectRequirements && activeBusinessData.canPurchaseAutoCollect)
            {
                _automationIcon.sprite = _automationAvailable;
            }
            else
            {
                _automationIcon.sprite = _automationNotAvailable;
            }
        }

        RefreshNotifications();
    }

    /// <summary>
    /// The crate is added to the user's data first and closed at the end of the sequence. Cash,
    /// when configured, is queued before the crate items, and all rewards go through the map
    /// screen's breakpoint queue so they play one after another.
    /// </summary>
    private IEnumerator BreakpointSequence(BusinessData.Breakpoint breakpoint, ActiveBusinessData data)
    {
        if (data == null || data.breakpointCrateData == null)
        {
            yield break;
        }

        CrateData crate = data.breakpointCrateData;

        UserData.current.AddCrate(crate.crateType, 1);

        //wait here if there is another sparkle going on
        yield return new WaitWhile(() => { return ScreenManager.instance.inBusinessSparkleSequence; });

        //these are the items we are actually giving the user this time, will be different from the items that are actually in the crate
        List<CrateItemDataBase> itemsForMentor = new List<CrateItemDataBase>();
        double cashReward = 0;

        _progressBarSparkleAnimator.SetTrigger("Sparkle");
        _progressBarAnimator.SetTrigger("Glow");

        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.sparkleEffect.asset);

        yield return new WaitForSeconds(0.5f);

        double breakpointModifier = _business.breakpointModifier;

        BreakpointSequenceData breakpointRewardItem;

        List<CrateItemDataBase> items = crate.GetCrateContents();

        Character crateCharacter = null;

        double max = 0;
        int rewardCount = 0;
        int totalRewards = items.Count;

        // A cash reward is rolled only when both bounds exist and the maximum is not negative;
        // otherwise max stays 0 and no cash is queued.
        if(crate.maximumCashReward != null)
        {
            max = crate.maximumCashReward.Evaluate();
        }

        //we show cash first and reposition at the end
        if (crate.minimumCashReward != null && crate.maximumCashReward != null && max >= 0)
        {
            double min = crate.minimumCashReward.Evaluate();
            // Uniform between min and max; for example, min 100, max 300 and a random value of
            // 0.25 give 150.
            cashReward = UnityEngine.Random.value * (max - min) + min;

            // Cash counts as one extra reward and takes the first slot, so it is a Start entry
            // unless it is the only reward, in which case it is Single.
            totalRewards += 1;
            rewardCount += 1;

            if (totalRewards == 1)
            {
                breakpointRewardItem = new BreakpointSequenceData(this,
                                                                    breakpointModifier,
                                                                    cashReward,
                                                                    breakpoint.level,
                                                                    _businessData.name,
                                                                    BreakpointSequenceData.RewardQueueType.Single);
            }
            else
            {
                breakpointRewardItem = new BreakpointSequenceData(this,
                                                                    breakpointModifier,
                                                                    cashReward,
                                                                    breakpoint.level,
                                                                    _businessData.name,
                                                                    BreakpointSequenceData.RewardQueueType.Start);
            }
            
            ScreenManager.instance.mapScreen.EnqueueBreakpointSequence(breakpointRewardItem);
        }

        //then we show the items
        //queue up each of the rewards so that we can handle them in sequence
        //only the first one gets cash out of the button
        //then add drinks and rewards iteratively
        //sequences that play while another sequence is going to queue up until the other sequence finishes
        if (items != null)
        {
            foreach (CrateItemDataBase item in items)
            {
                if (item == null)
                {
                    continue;
                }
                
                // The generated reward, not the crate's template item, is what gets queued and
                // reported.
                CrateItemDataBase reward = item.GenerateReward();

                itemsForMentor.Add(reward);
                
                rewardCount += 1;

                //selecting what to do based on the total and nth reward
                if (totalRewards == 1)
                {
                    breakpointRewardItem = new BreakpointSequenceData(this,
                                                                        breakpointModifier,
                                                                        reward,
                                                                        breakpoint.level,
                                                                        _businessData.name,
                                                                        BreakpointSequenceData.RewardQueueType.Single);
                }
                else if (rewardCount == 1)
                {
                    breakpointRewardItem = new BreakpointSequenceData(this,
                                                                        breakpointModifier,
                                                                        reward,
                                                                        breakpoint.level,
                                                                        _businessData.name,
                                                                        BreakpointSequenceData.RewardQueueType.Start);
                }
                else if (rewardCount == totalRewards)
                {
                    breakpointRewardItem = new BreakpointSequenceData(this,
                                                                        breakpointModifier,
                                                                        reward,
                                                                        breakpoint.level,
                                                                        _businessData.name,
                                                                        BreakpointSequenceData.RewardQueueType.End);
                }
                else
                {
                    breakpointRewardItem = new BreakpointSequenceData(this,
                                                                        breakpointModifier,
                                                                        reward,
                                                                        breakpoint.level,
                                                                        _businessData.name,
                                                                        BreakpointSequenceData.RewardQueueType.Middle);
                }
                
                ScreenManager.instance.mapScreen.EnqueueBreakpointSequence(breakpointRewardItem);
            }
        }

        // Fixed delays spread the multiplier and reward sounds over the start of the queued
        // animations.
        yield return new WaitForSeconds(0.6f);

        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.breakpointMultiplier.asset);

        yield return new WaitForSeconds(0.8f);

        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.breakpointReward.asset);

        //make sure that we aren't showing breakpoints
        yield return new WaitUntil(() => { return ScreenManager.instance.mapScreen.GetBreakpointSequenceCount() == 0; });

        yield return new WaitForSeconds(0.5f);

        if (crateCharacter != null && crate.showSwagScreenOnCharacterUnlocked)
        {
            bool complete = false;

            PlotPointDialog.ShowCharacterUnlockIntroSequence(crateCharacter.characterData, () =>
            {
                ScreenManager.instance.ShowScreen(ScreenID.Swag);
                ScreenManager.instance.swagScreen.ShowCharacterUnlock(crateCharacter.characterData, () => { complete = true; });
            });

            while (!complete)
            {
                yield return null;
            }
        }

        // Closing the crate and reporting the event come last, so the report includes the cash
        // rolled and every generated reward.
        UserData.current.CloseCrate(crate.crateType);

        Mentor.Instance.SendEvent(new TrunkOpenedEvent(_businessData.displayName, string.Format("Breakpoint: {0}", breakpoint.level), crate.crateType.ToString(), crate.name, cashReward, itemsForMentor));
    }

    public bool IsCameraCrewAssigned()
    {
        return _cameraCrew != null;
    }

    public bool IsAvailableForCameraCrew()
    {
        // The panel can take a crew unless the animation manager reports an animation playing on
        // this business.
        return !CoryManager.Instance.IsAnimatingOnBusiness(_businessData);
    }

    public void AssignCameraCrew(LiquorAdCameraCrew cameraCrew)
    {
        _cameraCrew = cameraCrew;
        // Passing false keeps the crew's own local layout under the parent. RemoveCameraCrew only
        // clears the reference and does not reparent the crew.
        _cameraCrew.transform.SetParent(_cameraCrewParent, false);
    }

    public void RemoveCameraCrew()
    {
        _cameraCrew = null;
    }

    /// <summary>
    /// Explicit implementation that hands the interface this component's own transform.
    /// </summary>
    Transform ICameraCrewParent.transform
    {
        get { return transform; }
    }
}
