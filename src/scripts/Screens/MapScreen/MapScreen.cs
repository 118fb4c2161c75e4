/*
 * Drives the scrolling map screen. It builds the business panels and backgrounds from the current
 * season's active businesses, scrolls the map to a chosen panel along a curve, and runs staged
 * sequences (business upgrade, bonus, build, character reveal) that hide the HUD, dim all but the
 * featured panels, scroll, sparkle and restore. These sequences coordinate through shared flags:
 * ScrollToFrame raises SequenceService.instance.delaySequence and its completion callback lowers
 * it, DimMapScreen sets _dimReady, and _upgradeFloatingTextCoroutine returns to null when floating
 * text ends. Breakpoint reward sequences are queued per owning panel and played in order by
 * TaskManager tasks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SoltaVex;
using SoltaVex.Inventory;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoundKit;

public class MapScreen : ScreenBase {
    /// <summary>
    /// Raised from HandleScroll on every value change of the map ScrollRect, whether the user
    /// dragged or ScrollToCenter moved it.
    /// </summary>
    public event System.Action onScrollMap;

    [SerializeField]
    private Transform _tooltipContainer;
    [SerializeField]
    private ScrollRect _mapScroller;
    [SerializeField]
    private GoalDisplay _goalDisplay;
    [SerializeField]
    private MultiBuyButton _multiplier;
    [SerializeField]
    private MapNotificationsPanel _notificationsPanel;

    // timer tier colors
    [SerializeField]
    private Color _manualCollectColor;
    [SerializeField]
    private Color _autoCollectColor;
    [SerializeField]
    private Color _bossCollectColor;
    [SerializeField]
    private Color _adBonusColor;
    // map scroller curve
    [SerializeField]
    private AnimationCurve _scrollCurve;
    [SerializeField]
    private RectTransform _mapContainer;
    [SerializeField]
    private Transform _mapTopCap;
    [SerializeField]
    private RectTransform _mapTopCapBG;
    [SerializeField]
    private RectTransform _mapWrestlingPanelBG;
    [SerializeField]
    private MapScreenPanelList _mapBusinessList;
    [SerializeField]
    private MapScreenTopCap _mapScreenTopCap;
    [SerializeField]
    private MapScreenPanelBGList _mapBusinessBGList;
    [SerializeField]
    private MainCharacterPanel _mainCharacterPanel;
    [SerializeField]
    private Transform _mapBottomCap;
    // Business Upgrade Variables
    [SerializeField]
    private Transform _upgradeFloatingTextContainer;
    [SerializeField]
    private UpgradeFloatingText _upgradeFloatingText;
    /// <summary>
    /// Handle of the one floating-text sequence allowed at a time; it goes back to null when the
    /// sequence finishes, and isFloatingTextActive and the waiting sequences poll it for that.
    /// </summary>
    private Coroutine _upgradeFloatingTextCoroutine;

    // Business Sparkle Variables
    [SerializeField]
    private Animator _businessSparkles;
    /// <summary>
    /// Set by PlayBusinessSparkle and cleared by the Sparkle completion callback
    /// BusinessSparkleDone; BuildBusinessSequence polls it to know the build sparkle has ended.
    /// </summary>
    private bool _businessSparklesActive;
    /// <summary>
    /// Animator speed saved by PlayBusinessSparkle before it switches to the faster 1.4 speed; the
    /// floating-text sequences put it back when they end.
    /// </summary>
    private float _initialSparkleSpeed = 1.0f;

    // Business Build Variables
    private Coroutine _businessBuildCoroutine;

    // Reveal Character Variables
    [SerializeField]
    private Animator _characterSparkles;
    private Coroutine _revealCharacterCoroutine;
    private CharacterData _characterToReveal;
    private bool _characterSparkleActive;
    [SerializeField]
    private Animator _coryAnimator;

    // Liquor Ad
    [SerializeField]
    private LiquorAdController _liquorAdController;

    // Trading
    public GameObject tradingPrefab;
    /// <summary>
    /// Only one scroll runs at a time; a new ScrollToFrame or a touch on the scroller stops the
    /// running one through this handle.
    /// </summary>
    private Coroutine _scrollingCoroutine;
    /// <summary>
    /// Completion callback of the running scroll, kept in a field so that an interrupted scroll
    /// still fires it once and so does not leave waiting sequences blocked on delaySequence.
    /// </summary>
    private System.Action _scrollCompleteCallback;
    private Coroutine _scrollToSecondBusinessCoroutine;
    /// <summary>
    /// Raised by Initialize and consumed by the first OnScreenEnter, so the automatic scroll to the
    /// second business happens only on the first visit.
    /// </summary>
    private bool _initialScrollPending = false;
    private Coroutine _sparkleBusinessesCoroutine;
    /// <summary>
    /// True while an upgrade, bonus or character business-sparkle sequence is in progress; other
    /// code polls it through BusinessSparkleSequenceActive.
    /// </summary>
    private bool _businessSparkleSequenceActive;
    /// <summary>
    /// Raised by DimMapScreen once its duplicates exist; callers clear it before starting the dim
    /// and poll it before scrolling.
    /// </summary>
    private bool _dimReady;
    /// <summary>
    /// One-shot switch: when false, the next OnScreenEnter skips _goalDisplay.Setup and turns it
    /// back to true.
    /// </summary>
    private bool _callGoalReadyOnScreenEnter = true;
    /// <summary>
    /// Plot point buttons currently on the map; AddPlotPointButton ignores nulls and duplicates, so
    /// each button is listed once.
    /// </summary>
    private List<GameObject> _activePlotPointButtons = new List<GameObject>();
    /// <summary>
    /// Business handed to the panel list on the next OnScreenEnter and then cleared, so it is used
    /// for a single entry only.
    /// </summary>
    private Business _upgradedBusiness;

    // Breakpoint
    private Dictionary<MapPanelItem, Queue<BreakpointSequenceData>> _queuedBreakpointSequences = new Dictionary<MapPanelItem, Queue<BreakpointSequenceData>>();
    /// <summary>
    /// Together with the queue map above: the dictionary holds pending sequences per owning panel
    /// (the one at the head of a queue stays there while it plays), and this list holds sequences
    /// that have started playing until RemoveBreakpointSequenceData drops them.
    /// </summary>
    private List<BreakpointSequenceData> _currentBreakpointSequences = new List<BreakpointSequenceData>();
    /// <summary>
    /// TaskManager tasks that play the per-panel queues; each removes itself on Finished, and
    /// InterruptBreakpointSequences stops whatever is still listed.
    /// </summary>
    private List<TaskManager.TaskState> _currentBreakpointTasks = new List<TaskManager.TaskState>();

    /// <summary>
    /// False while SetAndPlayCoryAnimation waits for its animation; CoryAnimationDone sets it back
    /// to true.
    /// </summary>
    private bool _coryAnimationReady = true;

    // Audio
    private SKSound _ambientSound;

    #region Properties
    public GoalDisplay goalDisplay {
        get { return _goalDisplay; }
    }

    public MultiBuyButton multiplierButton {
        get { return _multiplier; }
    }

    public MapNotificationsPanel notificationsPanel {
        get { return _notificationsPanel; }
    }

    public MapScreenPanelList mapBusinessList {
        get { return _mapBusinessList; }
    }

    public bool characterSparkleActive {
        get { return _characterSparkleActive; }
    }

    public LiquorAdController liquorAdController {
        get { return _liquorAdController; }
    }

    public bool callGoalReadyOnScreenEnter {
        // Write-only; setting it to false makes the next screen entry skip goal setup once.
        set { _callGoalReadyOnScreenEnter = value; }
    }

    public Business upgradedBusiness {
        get { return _upgradedBusiness; }
        set { _upgradedBusiness = value; }
    }

    public bool coryAnimationReady {
        get { return _coryAnimationReady; }
    }
    #endregion

    /// <summary>
    /// One-time setup: hooks the scroll listener, updates trade and boss event state, subscribes
    /// HandleNewSeason to ascension, builds the business display and flags the initial scroll that
    /// the first OnScreenEnter will run.
    /// </summary>
    public override void Initialize() {
        _mapScroller.onValueChanged.AddListener(HandleScroll);
        TradeService.instance.UpdateTrade();
        BossEventService.instance.UpdateBossEvent();
        UserData.current.onAscensionStarted += HandleNewSeason;
        _mainCharacterPanel.Setup(this);
        _upgradeFloatingText.Setup();
        _initialScrollPending = true;
        SetupBusinessDisplay();
        CoryManager.Instance.Initialize();
        _liquorAdController.Initialize();
    }

    /// <summary>
    /// Chooses HUD visibility from ScreenManager.instance.hideHudOnMap, which the upgrade sequence
    /// sets while it runs and clears at its end.
    /// </summary>
    public override void OnScreenEnter() {
        base.OnScreenEnter();

        // Hide the hud during certain screens
        if(ScreenManager.instance.hideHudOnMap) {
            HudManager.instance.HideTopHud();
            HudManager.instance.HideBottomHud();
        } else {
            HudManager.instance.ShowTopHud(true);
            HudManager.instance.ShowBottomHud(true);
        }

        _characterSparkles.gameObject.SetActive(false);

        // Delete all breakpoints left/residing on the map
        CleanUpBreakpointsOnScreenEnter();

        // The upgraded business is handed over once and then forgotten, so the next entry without
        // a new upgrade passes null.
        _mapBusinessList.OnScreenEnter(_upgradedBusiness);
        _upgradedBusiness = null;

        // Badge notifications
        BadgeNotificationService.instance.CheckNotifications();

        // A false flag here means a caller asked to skip goal setup for this one entry; resetting
        // it to true makes the skip apply only once.
        if(_callGoalReadyOnScreenEnter) {
            _goalDisplay.Setup();
        } else {
            _callGoalReadyOnScreenEnter = true;
        }

        _mainCharacterPanel.SetupCharacters();

        // Starts a coroutine because ScrollToSecondBusiness waits a frame for the panel layout
        // before it measures positions.
        if(_initialScrollPending) {
            _initialScrollPending = false;
            _scrollToSecondBusinessCoroutine = StartCoroutine(ScrollToSecondBusiness());
        }

        // Setup Ambient Sound
        float ambientStartTime = DataManager.instance.audioConfigurationData.mapScreenAmbience.asset.length * Random.value;
        _ambientSound = AudioController.instance.PlaySound(DataManager.instance.audioConfigurationData.mapScreenAmbience.asset, 1f);
        _ambientSound.setLoop(true);
        _ambientSound.setTime(ambientStartTime);

        _coryAnimationReady = true;
        CoryManager.Instance.StartAutomationAnimation();

        // Subscribed on every entry and removed in OnScreenExit, so the handler is attached only
        // while the screen is shown.
        UserData.current.onSfxChanged += HandleSfxChanged;
    }

    public void RefreshCharacterTrades() {
        _mainCharacterPanel.RefreshCharacterTrades();
    }

    public void RefreshMainPanelCory(bool useFade = false) {
        _mainCharacterPanel.UpdateCory(useFade);
    }

    /// <summary>
    /// Undoes OnScreenEnter: drops the sfx subscription, cleans characters and goal, stops the
    /// ambient loop, and interrupts breakpoint sequences so that none keep running after the screen
    /// is left.
    /// </summary>
    public override void OnScreenExit() {
        base.OnScreenExit();

        UserData.current.onSfxChanged -= HandleSfxChanged;

        _mainCharacterPanel.CleanupCharacters();
        _goalDisplay.Cleanup();

        if(_ambientSound != null) {
            if(_ambientSound.audioSource.isPlaying) {
                _ambientSound.stop();
            }
            _ambientSound = null;
        }

        // Clean up any breakpoint sequences so they don't linger between screens
        if(GetBreakpointSequenceCount() > 0) {
            InterruptBreakpointSequences();
        }
    }

    /// <summary>
    /// Mutes or restores the looping ambient sound by volume instead of stopping it, so its
    /// playback position carries on; it acts only while the loop is playing.
    /// </summary>
    private void HandleSfxChanged(bool isOn) {
        if(_ambientSound != null && _ambientSound.audioSource.isPlaying) {
            _ambientSound.audioSource.volume = isOn ? 1.0f : 0.0f;
        }
    }

    /// <summary>
    /// Waits for end of frame so the panels have their layout positions, then centers the panel at
    /// index 1; DoneScrolling lowers delaySequence when the scroll ends.
    /// </summary>
    private IEnumerator ScrollToSecondBusiness() {
        yield return new WaitForEndOfFrame();
        ScrollToFrame(_mapBusinessList.GetNthBusinessPanel(1), DoneScrolling);
    }

    private void DoneScrolling() {
        SequenceService.instance.delaySequence = false;
    }

    /// <summary>
    /// Stops the pending initial scroll and drops the scroll callback so nothing fires into a
    /// destroyed screen.
    /// </summary>
    private void OnDestroy() {
        _mapScroller.onValueChanged.RemoveListener(HandleScroll);
        _scrollCompleteCallback = null;
        if(_scrollToSecondBusinessCoroutine != null) {
            StopCoroutine(_scrollToSecondBusinessCoroutine);
            _scrollToSecondBusinessCoroutine = null;
        }

        if(null != _characterSparkles) {
            _characterSparkles.GetComponent<Sparkle>().CleanUp();
        }
    }

    public void AddPlotPointButton(GameObject plotPointButton) {
        if (null != plotPointButton) {
            if (!_activePlotPointButtons.Contains(plotPointButton)) {
                _activePlotPointButtons.Add(plotPointButton);
            }
        }
    }

    public void RemovePlotPointButton(GameObject plotPointButton) {
        if (null != plotPointButton) {
            if (_activePlotPointButtons.Contains(plotPointButton)) {
                _activePlotPointButtons.Remove(plotPointButton);
            }
        }
    }

    /// <summary>
    /// Membership test on the list kept by AddPlotPointButton and RemovePlotPointButton.
    /// </summary>
    public bool IsActivePlotPointButton(GameObject plotPointButton) {
        return _activePlotPointButtons.Contains(plotPointButton);
    }

    /****************** HiJack Screen to Display Business Sparkles  ******************/
    IEnumerator DimMapScreen(List<MapPanelItem> highlightBusinesses, bool includeCharacters, bool includeMainCharacters = false) {
        // Gathers the objects of each highlighted panel that should show above the dim and has the
        // DimScreen duplicate them. Built businesses contribute their container, sign and timer;
        // unbuilt ones contribute container, buy button and timer. Character images of the panels
        // and the main-character images are added only when the matching flags are set. _dimReady
        // is raised only after the createDuplicates yield completes, and callers poll it before
        // scrolling.
        DimScreen dimScreenScript = DimScreen.GetOrCreateDimScreen();
        List<GameObject> businessObjects = new List<GameObject>();

        for (int i = 0; i < highlightBusinesses.Count; i++) {
            MapPanelItem mapPanel = highlightBusinesses[i].GetComponent<MapPanelItem>();
            businessObjects.Add(mapPanel.businessContainer.gameObject);
            if(UserData.current.GetBusinessFromBusinessData(mapPanel.businessData).isBuilt) {
                businessObjects.Add(mapPanel.businessSignContainer.gameObject);
                businessObjects.Add(mapPanel.timer.gameObject);
            } else {
                businessObjects.Add(mapPanel.buyButton.gameObject);
                businessObjects.Add(mapPanel.timer.gameObject);
            }
            if (includeCharacters) {
                List<GameObject> characterImages = mapPanel.GetCharacterObjects();
                for (int j = 0; j < characterImages.Count; j++) {
                    businessObjects.Add(characterImages[j]);
                }
            }
        }

        if(includeMainCharacters) {
            List<MapMainCharacter> mainCharacters = _mainCharacterPanel.GetCharacterList();
            for(int i = 0; i < mainCharacters.Count; i++) {
                businessObjects.Add(mainCharacters[i].mainCharacterImage.gameObject);
            }
        }

        yield return dimScreenScript.createDuplicates(businessObjects);
        _dimReady = true;
    }

    /// <summary>
    /// Rebuilds the business display for the new season's business list, refreshes trades and
    /// scrolls back to the second business as on first entry.
    /// </summary>
    private void HandleNewSeason() {
        // We need to update the business display
        SetupBusinessDisplay();
        RefreshCharacterTrades();
        _scrollToSecondBusinessCoroutine = StartCoroutine(ScrollToSecondBusiness());
    }

    /// <summary>
    /// True when the character sits on any business panel or on the main character panel; the
    /// business panels are searched first.
    /// </summary>
    public bool IsMapCharacter(CharacterData characterData) {
        MapPanelItem mapPanel = GetMapPanelForCharacter(characterData);
        if (null != mapPanel) {
            return true;
        }
        if (null != _mainCharacterPanel && _mainCharacterPanel.ContainsCharacter(characterData)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restarts the reveal: a reveal already running is stopped before the new one starts, and the
    /// character is also stored in _characterToReveal, which the sequence reads after its plot
    /// points.
    /// </summary>
    public void ShowCharacterReveal(CharacterData characterData) {
        ScreenManager.instance.inCharacterRevealSequence = true;
        _characterToReveal = characterData;
        if (_revealCharacterCoroutine != null) {
            StopCoroutine(_revealCharacterCoroutine);
            _revealCharacterCoroutine = null;
        }
        _revealCharacterCoroutine = StartCoroutine(RevealCharacterSequence(characterData));
    }

    /// <summary>
    /// Walks panels by index from 0 until GetNthBusinessPanel returns null and returns the first
    /// panel that contains the character, or null if none does.
    /// </summary>
    private MapPanelItem GetMapPanelForCharacter(CharacterData characterData) {
        int index = 0;
        GameObject go = _mapBusinessList.GetNthBusinessPanel(index);
        while (null != go) {
            MapPanelItem mapPanel = go.GetComponent<MapPanelItem>();
            if (null != mapPanel) {
                if (mapPanel.ContainsCharacter(characterData)) {
                    return mapPanel;
                }
            }
            index++;
            go = _mapBusinessList.GetNthBusinessPanel(index);
        }
        return null;
    }

    /// <summary>
    /// Same index walk as GetMapPanelForCharacter. Hiding also puts each panel into its
    /// business-sparkle state, and showing calls UpdateAfterBusinessSparkle; the trade bubbles on
    /// the main character panel follow the opposite of hide.
    /// </summary>
    public void HideAllMapPanelHudElements(bool hide, bool hideTimer = false) {
        int index = 0;
        GameObject go = _mapBusinessList.GetNthBusinessPanel(index);
        while (null != go) {
            MapPanelItem mapPanel = go.GetComponent<MapPanelItem>();
            if (null != mapPanel) {
                if (hide) {
                    mapPanel.StartBusinessSparkle();
                    mapPanel.HideHudElements(hideTimer);
                } else {
                    mapPanel.UpdateAfterBusinessSparkle();
                }
            }
            index++;
            go = _mapBusinessList.GetNthBusinessPanel(index);
        }
        _mainCharacterPanel.ShowTradeBubbles(!hide);
    }

    public void AllowMapPanelUpgradeAnimations(bool allowUpgradeAnim) {
        _mapBusinessList.AllowUpgradeAnimsOnPanels(allowUpgradeAnim);
    }

    /// <summary>
    /// BUSINESS UPGRADE SEQUENCE
    /// </summary>
    public void ShowUpgradeFloatingText(UpgradePerkType upgradePerkType, MapPanelItem mapPanel, double multiplier, bool playFast = true) {
        // Stops any floating-text sequence still running before starting this one, so at most one
        // runs and the field always refers to the newest.
        if (_upgradeFloatingTextCoroutine != null) {
            StopCoroutine(_upgradeFloatingTextCoroutine);
        }
        _upgradeFloatingTextCoroutine = StartCoroutine(UpgradeFloatingTextSequence(upgradePerkType, mapPanel, multiplier, playFast));
    }

    /// <summary>
    /// List overload: plays one permanent bonus per perk type in order, credited to the character
    /// if one is given, otherwise to the user's business for the panel.
    /// </summary>
    public void ShowUpgradeFloatingText(List<UpgradePerkType> upgradePerkTypes, MapPanelItem mapPanel, Character character = null, bool playFast = true) {
        if (_upgradeFloatingTextCoroutine != null) {
            StopCoroutine(_upgradeFloatingTextCoroutine);
        }
        _upgradeFloatingTextCoroutine = StartCoroutine(UpgradeFloatingTextSequence(upgradePerkTypes, mapPanel, character, playFast));
    }

    /// <summary>
    /// Moves the sparkle and floating-text anchor to the panel, waits a frame, plays the timer's
    /// permanent bonus display and waits for it to report done. It ends by restoring the sparkle
    /// animator speed and clearing the coroutine field, which is the signal isFloatingTextActive
    /// exposes.
    /// </summary>
    private IEnumerator UpgradeFloatingTextSequence(UpgradePerkType upgradePerkType, MapPanelItem mapPanel, double multiplier, bool playFast = true) {
        // Setup sparkle
        _businessSparkles.transform.position = mapPanel.businessSparkleLoc.position;
        PlayBusinessSparkle(playFast);

        // Setup Upgrade Float Text
        _upgradeFloatingTextContainer.transform.position = mapPanel.upgradeFloatingTextLoc.position;
        yield return new WaitForEndOfFrame();

        mapPanel.timer.PlayPermanentBonus(upgradePerkType, multiplier);

        while (!mapPanel.timer.permanentDisplayDone) {
            yield return null;
        }
        _businessSparklesActive = false;
        while (_businessSparklesActive) {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        if (null != _businessSparkles) {
            _businessSparkles.speed = _initialSparkleSpeed;
        }
        _upgradeFloatingTextCoroutine = null;
    }

    /// <summary>
    /// For each perk type the anchor is reset to the panel and the timer's display must report done
    /// before the next perk starts, so the perks show one after another. With three perk types the
    /// panel shows three bonus displays in list order and the sequence ends after the third.
    /// </summary>
    private IEnumerator UpgradeFloatingTextSequence(List<UpgradePerkType> upgradePerkTypes, MapPanelItem mapPanel, Character character = null, bool playFast = true) {
        // Setup sparkle
        _businessSparkles.transform.position = mapPanel.businessSparkleLoc.position;
        PlayBusinessSparkle(playFast);

        for (int i = 0; i < upgradePerkTypes.Count; i++) {
            // Setup Upgrade Float Text
            _upgradeFloatingTextContainer.transform.position = mapPanel.upgradeFloatingTextLoc.position;
            yield return new WaitForEndOfFrame();
            if (character != null) {
                mapPanel.timer.PlayPermanentBonus(character, upgradePerkTypes[i]);
            } else {
                mapPanel.timer.PlayPermanentBonus(UserData.current.GetBusinessFromBusinessData(mapPanel.businessData), upgradePerkTypes[i]);
            }

            while (!mapPanel.timer.permanentDisplayDone) {
                yield return null;
            }
        }

        _businessSparklesActive = false;
        while (_businessSparklesActive) {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        if (null != _businessSparkles) {
            _businessSparkles.speed = _initialSparkleSpeed;
        }
        _upgradeFloatingTextCoroutine = null;
    }

    /// <summary>
    /// With playFast the current animator speed is saved in _initialSparkleSpeed and the speed
    /// raised to 1.4; the floating-text sequences restore the saved speed when they end. The
    /// Sparkle component calls BusinessSparkleDone when the effect ends.
    /// </summary>
    public void PlayBusinessSparkle(bool playFast, MapPanelItem mapPanel = null) {
        if (null != mapPanel) {
            _businessSparkles.transform.position = mapPanel.businessSparkleLoc.position;
        }
        if (playFast) {
            // Make the business perks sparklier
            _initialSparkleSpeed = _businessSparkles.speed;
            _businessSparkles.speed = 1.4f;
        }
        if (null != _businessSparkles) {
            _businessSparklesActive = true;
            _businessSparkles.GetComponent<Sparkle>().Setup(BusinessSparkleDone);
            _businessSparkles.SetTrigger("Sparkle");
        }

        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.sparkleEffect.asset, 1f);
    }

    public bool BusinessSparkleActive() {
        return _businessSparklesActive;
    }

    private void BusinessSparkleDone() {
        _businessSparklesActive = false;
    }

    /// <summary>
    /// Plays the character's upgrade perks on each business it affects, one at a time. The effects
    /// are moved into the HUD effects container as last sibling so they draw above the dim, each
    /// panel is scrolled to and its timer revealed, and the loop waits until the floating text
    /// clears the coroutine field. After a one-second pause the effects return under this screen.
    /// </summary>
    private IEnumerator SparkleBusinessesSequence(CharacterData charData) {
        _businessSparkleSequenceActive = true;
        yield return new WaitForEndOfFrame();
        Character character = UserData.current.GetCharacterFromCharacterData(charData);
        List<MapPanelItem> relatedBusinesses = _mapBusinessList.GetMapPanelList(charData);

        _upgradeFloatingTextContainer.transform.SetParent(HudManager.instance.effectsContainer, true);
        _upgradeFloatingTextContainer.transform.SetAsLastSibling();
        _businessSparkles.transform.SetParent(HudManager.instance.effectsContainer, true);
        _businessSparkles.transform.SetAsLastSibling();

        for (int i = 0; i < relatedBusinesses.Count; i++) {
            MapPanelItem mapPanel = relatedBusinesses[i];
            // Raises delaySequence; DoneScrolling lowers it when the scroll ends, which releases
            // the wait below.
            ScrollToFrame(mapPanel.gameObject, DoneScrolling);

            // Need to wait for the para1llax display to activate the char sticker...
            while (SequenceService.instance.delaySequence) {
                yield return null;
            }

            mapPanel.HideHudElements(false);
            ShowUpgradeFloatingText(character.GetUpgradePerkTypes(), mapPanel, character, true);

            while (_upgradeFloatingTextCoroutine != null) {
                yield return null;
            }
        }

        yield return new WaitForSeconds(1.0f);

        _upgradeFloatingTextContainer.transform.SetParent(GetComponent<Transform>(), true);
        _businessSparkles.transform.SetParent(GetComponent<Transform>(), true);
        _businessSparkleSequenceActive = false;
    }

    /// <summary>
    /// Shows the tap-power floating text at the main character panel: a temporary object in the HUD
    /// effects container is placed at the tap power transform, the text container is parented to it
    /// at local zero, and after the text's Run callback fires the container goes back to its old
    /// parent and the temporary object is destroyed.
    /// </summary>
    private IEnumerator UpgradeTapPowerSequence(CharacterData characterData) {
        bool complete = false;
        Character character = UserData.current.GetCharacterFromCharacterData(characterData);

        Transform textParent = _upgradeFloatingTextContainer.transform.parent;
        GameObject temp = new GameObject("Temp");
        temp.transform.SetParent(HudManager.instance.effectsContainer, false);
        temp.transform.position = _mainCharacterPanel.tapPowerUpgradeTransform.position;
        _upgradeFloatingTextContainer.transform.SetParent(temp.transform, false);
        _upgradeFloatingTextContainer.transform.localPosition = Vector3.zero;
        _upgradeFloatingTextContainer.transform.SetAsLastSibling();

        yield return new WaitForEndOfFrame();

        _upgradeFloatingText.Run(character, UpgradePerkType.TapPower, () => {
            complete = true;
        });

        yield return new WaitUntil(()=>complete);

        _upgradeFloatingTextContainer.transform.SetParent(textParent);
        Destroy(temp);
    }

    public bool BusinessSparkleSequenceActive() {
        return _businessSparkleSequenceActive;
    }

    /// <summary>
    /// Full-screen upgrade presentation for one business: stops early with the flag cleared if no
    /// panel exists, otherwise hides goal, panel HUD, multiplier, notifications and top and bottom
    /// HUD, dims all but the panel, scrolls to it, enables its upgrade animations, plays the perk
    /// floating text above the dim and then restores everything. The pauses of 0.5, 0.3 and 1.3
    /// seconds order these steps in time.
    /// </summary>
    public IEnumerator ShowBusinessUpgrade(Business business) {
        _businessSparkleSequenceActive = true;
        yield return new WaitForEndOfFrame();
        MapPanelItem mapPanel = GetMapPanelItem(business.businessData);
        if (null == mapPanel) {
            _businessSparkleSequenceActive = false;
            yield break;
        }
        List<MapPanelItem> mapPanelList = new List<MapPanelItem>();
        mapPanelList.Add(mapPanel);
        mapPanel.StartBusinessSparkle();

        GoalService.instance.HideGoal();
        HideAllMapPanelHudElements(true);
        ShowMultiplierButton(false);
        _coryAnimator.SetTrigger("Idle");
        _liquorAdController.Hide();
        if (null != _notificationsPanel) {
            _notificationsPanel.ShowArrows(false);
        }
        HudManager.instance.HideTopHud();
        HudManager.instance.HideBottomHud();
        // Keeps the HUD hidden if the screen is entered again during this sequence; reset to false
        // at the end.
        ScreenManager.instance.hideHudOnMap = true;
        StartCoroutine(DimMapScreen(mapPanelList, true));

        yield return new WaitForSeconds(0.5f);

        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.businessUpgrade.asset, 1f);

        // Scroll to business
        ScrollToFrame(mapPanel.gameObject, DoneScrolling);

        // Need to wait for the para1llax display to activate the char sticker...
        while (SequenceService.instance.delaySequence) {
            yield return null;
        }

        // Add in a little delay so the scroll can finish
        yield return new WaitForSeconds(0.3f);
        // Panels play their upgrade animations only after this, so the animation starts once the
        // panel has been scrolled into view.
        AllowMapPanelUpgradeAnimations(true);
        yield return new WaitForSeconds(1.3f);
        _upgradeFloatingTextContainer.transform.SetParent(HudManager.instance.effectsContainer, true);
        _upgradeFloatingTextContainer.transform.SetAsLastSibling();
        _businessSparkles.transform.SetParent(HudManager.instance.effectsContainer, true);
        _businessSparkles.transform.SetAsLastSibling();

        ShowUpgradeFloatingText(business.GetUpgradePerkTypes(), mapPanel);

        while (isFloatingTextActive()) {
            yield return null;
        }

        PlotPointDialog.dimScreen.GetComponent<DimScreen>().removeDim();
        // Forces goal setup to run here and leaves the skip switch clear for the next screen
        // entry.
        _callGoalReadyOnScreenEnter = true;
        _goalDisplay.Setup();

        yield return new WaitForEndOfFrame();

        _upgradeFloatingTextContainer.transform.SetParent(GetComponent<Transform>(), true);
        _businessSparkles.transform.SetParent(GetComponent<Transform>(), true);
        HideAllMapPanelHudElements(false);
        if (null != _notificationsPanel) {
            _notificationsPanel.ShowArrows(true);
        }
        ShowMultiplierButton(true);
        ScreenManager.instance.hideHudOnMap = false;
        HudManager.instance.ShowTopHud(true);
        HudManager.instance.ShowBottomHud(true);
        _liquorAdController.Show();
        _businessSparkleSequenceActive = false;
    }

    /// <summary>
    /// Lighter variant of ShowBusinessUpgrade for a single bonus: it hides only the goal, panel HUD
    /// elements and liquor ad, does not dim or touch the top and bottom HUD, and plays one bonus
    /// with its multiplier at normal sparkle speed.
    /// </summary>
    public IEnumerator ShowBusinessBonus(Business business, UpgradePerkType upgradePerkType, double multiplier) {
        _businessSparkleSequenceActive = true;
        yield return new WaitForEndOfFrame();
        MapPanelItem mapPanel = GetMapPanelItem(business.businessData);
        if (null == mapPanel) {
            _businessSparkleSequenceActive = false;
            yield break;
        }
        mapPanel.StartBusinessSparkle();

        GoalService.instance.HideGoal();
        HideAllMapPanelHudElements(true);
        _coryAnimator.SetTrigger("Idle");
        _liquorAdController.Hide();

        // Scroll to business
        ScrollToFrame(mapPanel.gameObject, DoneScrolling);

        // Need to wait for the para1llax display to activate the char sticker...
        while (SequenceService.instance.delaySequence) {
            yield return null;
        }

        ShowUpgradeFloatingText(upgradePerkType, mapPanel, multiplier, false);

        while (isFloatingTextActive()) {
            yield return null;
        }

        _callGoalReadyOnScreenEnter = true;
        _goalDisplay.Setup();

        yield return new WaitForEndOfFrame();

        HideAllMapPanelHudElements(false);
        if (null != _notificationsPanel) {
            _notificationsPanel.ShowArrows(true);
        }

        _liquorAdController.Show();
        _businessSparkleSequenceActive = false;
    }

    /// <summary>
    /// True while a floating-text sequence holds the coroutine field; the field is cleared only at
    /// the end of those sequences.
    /// </summary>
    public bool isFloatingTextActive() {
        return (_upgradeFloatingTextCoroutine != null);
    }

    /// <summary>
    /// REVEAL CHARACTER SEQUENCE
    /// </summary>
    private IEnumerator RevealCharacterSequence(CharacterData characterData) {
        // Plays the character's plot point sequence for its current level first, if there is one,
        // and waits for its completion callback. The map part runs only when the character is on a
        // business panel or the main panel; ScreenManager's reveal flag is cleared at the end
        // either way.
        yield return new WaitForEndOfFrame();
        Character character = UserData.current.GetCharacterFromCharacterData(characterData);
        PlotPointSequenceData sequence = characterData.GetPlotPointSequenceDataForLevel(character.level);
        // plot points
        if (null != sequence) {
            bool complete = false;
            PlotPointDialog.ShowPlotPointSequence(sequence, null, () => {
                complete = true;
            }, true, false, true);
            while (!complete) {
                yield return null;
            }
        }
        MapPanelItem mapPanel = GetMapPanelForCharacter(_characterToReveal);
        if (null != mapPanel || (null != _mainCharacterPanel && _mainCharacterPanel.ContainsCharacter(_characterToReveal))) {
            bool includeMainCharacters = (null != _mainCharacterPanel && _mainCharacterPanel.ContainsCharacter(_characterToReveal));
            // Tap-power characters affect no business panels, so they get an empty highlight list
            // and the tap-power text sequence instead of the business sparkles.
            bool tapPowerCharacter = (_characterToReveal.businessInfluence == BusinessInfluence.TapPower);
            GoalService.instance.HideGoal();
            if (null != _notificationsPanel) {
                _notificationsPanel.ShowArrows(false);
            }
            ShowMultiplierButton(false);
            HideAllMapPanelHudElements(true);
            _coryAnimator.SetTrigger("Idle");
            _liquorAdController.Hide();
            List<MapPanelItem> affectedMapPanels = new List<MapPanelItem>();

            // Holds the sequence until the screen reports it can interact.
            while (!canInteract) {
                yield return null;
            }
            yield return new WaitForEndOfFrame();

            // Shows the main panel's character while businesses are automated and the revealed
            // character matches its data; the matching call after the sequence hides it again.
            if (CoryManager.Instance.NumberOfAutomatedBusinesses() > 0 && _mainCharacterPanel.IsCoryData(_characterToReveal)) {
                _mainCharacterPanel.ShowCory(true, false);
            }
            if (!tapPowerCharacter) {
                affectedMapPanels = _mapBusinessList.GetMapPanelList(_characterToReveal);
            }
            // Cleared before the dim starts so the wait below sees only this dim's completion.
            _dimReady = false;
            StartCoroutine(DimMapScreen(affectedMapPanels, true, includeMainCharacters));

            while (!_dimReady) {
                yield return null;
            }

            // Scroll to the character or business
            if (null != mapPanel) {
                mapPanel.StartBusinessSparkle();
                ScrollToFrame(mapPanel.gameObject, DoneScrolling);
            } else {
                ScrollToFrame(_mainCharacterPanel.gameObject, DoneScrolling);
            }

            // wait for parallax
            while (SequenceService.instance.delaySequence) {
                yield return null;
            }
            // ... and for the character reveal to finish
            if (null != mapPanel) {
                mapPanel.RevealCharacter(_characterToReveal);
            } else {
                _mainCharacterPanel.RevealCharacter(_characterToReveal);
            }
            // The panel's reveal is expected to start a character sparkle; ShowCharacterSparkle
            // sets this flag and SparkleDone clears it.
            while (_characterSparkleActive) {
                yield return null;
            }
            // now run stat increase animations if tap power character
            // or business card level animations
            if (!tapPowerCharacter) {
                yield return StartCoroutine(SparkleBusinessesSequence(_characterToReveal));
            } else {
                yield return StartCoroutine(UpgradeTapPowerSequence(_characterToReveal));
            }

            PlotPointDialog.dimScreen.GetComponent<DimScreen>().removeDim();

            if (CoryManager.Instance.NumberOfAutomatedBusinesses() > 0 && _mainCharacterPanel.IsCoryData(_characterToReveal)) {
                _mainCharacterPanel.ShowCory(false, true);
            }

            ShowMultiplierButton(true);
            HideAllMapPanelHudElements(false);
            if (null != _notificationsPanel) {
                _notificationsPanel.ShowArrows(true);
            }
            _liquorAdController.Show();
        }

        ScreenManager.instance.inCharacterRevealSequence = false;
    }





    /// <summary>
    /// BUSINESS BUILD UPGRADE SEQUENCE
    /// </summary>

    public void ShowBusinessBuild(Business businessToBuild) {
        // Sets the ScreenManager sparkle-sequence flag and restarts the build sequence; the
        // sequence clears the flag when it ends, even when no panel exists for the business.
        ScreenManager.instance.inBusinessSparkleSequence = true;
        if (_businessBuildCoroutine != null) {
            StopCoroutine(_businessBuildCoroutine);
            _businessBuildCoroutine = null;
        }
        _businessBuildCoroutine = StartCoroutine(BuildBusinessSequence(businessToBuild));
    }

    private IEnumerator BuildBusinessSequence(Business businessToBuild) {
        yield return new WaitForEndOfFrame();

        MapPanelItem mapPanel = GetMapPanelItem(businessToBuild.businessData);
        // Waits until the panel has left its new-business presentation and plot point states
        // before building; a missing panel skips both the wait and the presentation.
        while(null != mapPanel && (mapPanel.inNewBusinessPresentation || mapPanel.inNewBusinessPlotPoint)) {
            yield return null;
        }

        if (null != mapPanel) {
            GoalService.instance.HideGoal();
            if (null != _notificationsPanel) {
                _notificationsPanel.ShowArrows(false);
            }
            ShowMultiplierButton(false);
            HideAllMapPanelHudElements(true);
            _coryAnimator.SetTrigger("Idle");
            _liquorAdController.Hide();
            List<MapPanelItem> affectedMapPanels = new List<MapPanelItem>();

            affectedMapPanels.Add(mapPanel);

            _dimReady = false;
            StartCoroutine(DimMapScreen(affectedMapPanels, false));
            // Make sure the overlay is hidden so we can see the dim screen
            ScreenManager.instance.keepOverlayActive = false;
            ScreenManager.instance.HideOverlay();

            while (!_dimReady) {
                yield return null;
            }

            _businessSparkles.transform.position = mapPanel.businessSparkleLoc.position;
            _businessSparkles.transform.SetParent(HudManager.instance.effectsContainer, true);

            // Scroll to business
            _businessSparklesActive = false;
            ScrollToFrame(mapPanel.gameObject, DoneScrolling);

            // Need to wait for the scrolling to finish
            while (SequenceService.instance.delaySequence) {
                yield return null;
            }

            mapPanel.BuildBusiness(businessToBuild.cardUpgradeLevel);

            while (_businessSparklesActive) {
                yield return null;
            }

            _businessSparkles.transform.SetParent(transform, true);
            PlotPointDialog.dimScreen.GetComponent<DimScreen>().removeDim();
            ShowMultiplierButton(true);
            HideAllMapPanelHudElements(false);
            // Make sure that the start and end arrows are visible if needed
            if (null != _notificationsPanel) {
                _notificationsPanel.ShowArrows(true);
            }
            _liquorAdController.Show();
        }

        ScreenManager.instance.inBusinessSparkleSequence = false;
    }

    /// <summary>
    /// Null-guarded because the multiplier button is optional in the scene.
    /// </summary>
    public void ShowMultiplierButton(bool show) {
        if ( null != _multiplier) {
            _multiplier.Show(show);
        }
    }

    /// <summary>
    ///  Business Sparkle for Character Selection, trading, minigames
    /// </summary>
    public void ShowCharacterSparkle(Vector3 charLoc, Rect charRect) {
        // Places the small sparkle at the character and moves it down by half the character rect's
        // height; for a rect 200 units tall the local offset is -100 on y. It is reparented into
        // the HUD effects container keeping its world position, and SparkleDone returns it and
        // clears _characterSparkleActive.
        if (null != _characterSparkles) {
            Vector3 centerOffset = new Vector3(0.0f, (-charRect.size.y / 2.0f));
            _characterSparkleActive = true;
            _characterSparkles.transform.position = charLoc;
            _characterSparkles.transform.localPosition += centerOffset;
            _characterSparkles.transform.SetParent(HudManager.instance.effectsContainer, true);
            _characterSparkles.gameObject.SetActive(true);
            _characterSparkles.GetComponent<Sparkle>().Setup(SparkleDone);
            _characterSparkles.SetTrigger("SparkleSmall");

            AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.sparkleEffect.asset, 1f);
        }
    }

    /// <summary>
    /// Sparkle completion callback: puts the character sparkle back under this screen and ends the
    /// wait in RevealCharacterSequence.
    /// </summary>
    private void SparkleDone() {
        _characterSparkles.transform.SetParent(GetComponent<Transform>(), true);
        _characterSparkleActive = false;
    }

    /// <summary>
    /// Builds the backgrounds, top cap and business panels from the season's active businesses, in
    /// that order. An even count flips the top cap horizontally: four businesses set x scale to -1,
    /// while an odd count leaves the current scale unchanged.
    /// </summary>
    private void SetupBusinessDisplay() {
        // Set up active business list
        List<BusinessData> activeBusinesses = SeasonService.instance.currentSeasonData.activeBusinesses.ConvertAll((ActiveBusinessData item) => {
            return item.businessData;
        });

        // Setup the Map Screen Background Panels
        _mapBusinessBGList.Clear();
        _mapBusinessBGList.Setup(activeBusinesses);

        // Flip the top cap if we have an even number of businesses
        _mapScreenTopCap.Setup(activeBusinesses);
        if (activeBusinesses.Count % 2 == 0) {
            _mapTopCap.localScale = new Vector3(-1f, 1f, 1f);
        }

        // Setup Business Panels
        _mapBusinessList.Setup(activeBusinesses);
    }

    public MapPanelItem GetMapPanelItem(BusinessData businessData) {
        return _mapBusinessList.GetMapPanelItem(businessData);
    }

    /// <summary>
    /// Looks up each active business's panel by its business data and starts the floating text for
    /// it with the same perk list and character.
    /// </summary>
    public void ShowAllBusinessUpgradeFloatingText(List<UpgradePerkType> upgradePerkTypes, Character character = null) {
        for (int i = 0; i < SeasonService.instance.currentSeasonData.activeBusinesses.Count; i++) {
            MapPanelItem mapPanel = _mapBusinessList.GetMapPanelItem(SeasonService.instance.currentSeasonData.activeBusinesses[i].businessData);
            ShowUpgradeFloatingText(upgradePerkTypes, mapPanel, character);
        }
    }

    /// <summary>
    /// Scroll methods
    /// </summary>
    /// <param name="position"></param>
    private void HandleScroll(Vector2 position) {
        // Forwards scroll changes to listeners only when at least one is subscribed.
        if (onScrollMap != null) {
            onScrollMap();
        }
    }

    /// <summary>
    /// Converts the target's world position into the scroll content's space and scrolls to center
    /// it. A scroll already running is stopped first and its stored callback fired once.
    /// DoneScrolling is the default callback so that delaySequence, raised here, is lowered when
    /// the scroll ends.
    /// </summary>
    public void ScrollToFrame(GameObject gameObject, System.Action onScrollComplete = null) {
        SequenceService.instance.delaySequence = true;
        if (_scrollingCoroutine != null) {
            StopCoroutine(_scrollingCoroutine);
            _scrollingCoroutine = null;
            if(_scrollCompleteCallback != null) {
                _scrollCompleteCallback();
                _scrollCompleteCallback = null;
            }
        }
        Vector3 panelPos = _mapScroller.content.InverseTransformPoint(gameObject.transform.position);
        if (onScrollComplete == null) {
            onScrollComplete = DoneScrolling;
        }
        _scrollingCoroutine = StartCoroutine(ScrollToCenter(panelPos, onScrollComplete));
    }

    /// <summary>
    /// A touch on the scroller cancels an automatic scroll but still fires its callback, so
    /// sequences waiting on delaySequence can continue.
    /// </summary>
    public void HandleOnTouchScroller() {
        if(_scrollingCoroutine != null) {
            StopCoroutine(_scrollingCoroutine);
            _scrollingCoroutine = null;
            if (_scrollCompleteCallback != null) {
                _scrollCompleteCallback();
                _scrollCompleteCallback = null;
            }
        }
    }

    /// <summary>
    /// Eases the scroller's normalized position toward the target. The target is the panel's
    /// content position plus the viewport center, divided by the scroll range (content size minus
    /// viewport size) and clamped to 0..1; with a content rect at 0 that is 3000 wide in a 1000
    /// wide viewport the range is 2000, so a target x of 1500 gives 0.75. Duration in seconds
    /// equals the normalized distance moved: moving 0.5 takes about half a second.
    /// </summary>
    private IEnumerator ScrollToCenter(Vector2 contentPosition, System.Action onScrollComplete = null) {
        Vector2 target = contentPosition + _mapScroller.viewport.rect.center;

        // determine the normalized constraints for the scroll
        // ( the minimum value is the X and Y of the content rect )
        Rect contentRect = _mapScroller.content.rect;
        Rect scrollRangeRect = new Rect(
            contentRect.position,
            new Vector2(
                contentRect.width - _mapScroller.viewport.rect.width,
                contentRect.height - _mapScroller.viewport.rect.height
                )
            );

        Vector2 currentNormalized = _mapScroller.normalizedPosition;
        Vector2 targetNormalized = new Vector2(Mathf.Clamp01(target.x / scrollRangeRect.max.x), Mathf.Clamp01(target.y / scrollRangeRect.max.y));

        // configure scroll vars
        float t = 0f;
        Vector2 dV = targetNormalized - currentNormalized;
        float distanceModifier = dV.magnitude;
        AnimationCurve scrollCurve = _scrollCurve;
        _scrollCompleteCallback = onScrollComplete;
        while (t < 1f) {
            t += Time.deltaTime / distanceModifier;
            t = Mathf.Clamp01(t);
            // LerpUnclamped lets an animation curve value above 1 overshoot the target before
            // settling.
            _mapScroller.normalizedPosition = Vector2.LerpUnclamped(currentNormalized, targetNormalized, scrollCurve.Evaluate(t));
            // No yield on the last step, so the exact target is set and the callback runs in the
            // same frame.
            if (t < 1f) {
                yield return new WaitForEndOfFrame();
            }
        }

        if (_scrollCompleteCallback != null) {
            _scrollCompleteCallback();
            _scrollCompleteCallback = null;
        }
    }

    #region Breakpoint Sequence
    /// <summary>
    /// Appends the sequence to its owner's queue, creating the queue on first use. A task is
    /// started only when the queue goes from empty to one; the task keeps the playing sequence at
    /// the head until it finishes, so later arrivals see a count above one and are picked up by the
    /// running task.
    /// </summary>
    public void EnqueueBreakpointSequence(BreakpointSequenceData sequence) {

        if(sequence == null) {
            return;
        }

        if(!_queuedBreakpointSequences.ContainsKey(sequence.owner)) {
            _queuedBreakpointSequences.Add(sequence.owner, new Queue<BreakpointSequenceData>());
        }

        Queue<BreakpointSequenceData> queuedSequences = _queuedBreakpointSequences[sequence.owner];
        queuedSequences.Enqueue(sequence);

        // If the Enqueued item is the only one in the Queue we should start the coroutine
        // or else the coroutine will handle it automatically
        if(queuedSequences.Count == 1) {
            var coroutine = TaskManager.CreateTask(StartBreakpointSequence(queuedSequences));
            _currentBreakpointTasks.Add(coroutine);
            // Removes the task from the tracking list when it finishes, so
            // InterruptBreakpointSequences stops only tasks that are still running.
            coroutine.Finished += (manual) => { _currentBreakpointTasks.Remove(coroutine); };
            coroutine.Start();
        }
    }

    /// <summary>
    /// Picks the reward prefab: cash rewards use the cash prefab, crate rewards with liquor
    /// contents use the liquor prefab, all other crates the card prefab. The instance is parented
    /// under the owner's reward parent without keeping world position, set up with the sequence and
    /// registered on it.
    /// </summary>
    public void CreateBreakpointReward(BreakpointSequenceData sequence) {
        if (sequence == null) {
            return;
        }

        GameObject prefab = null;

        if (sequence.rewardIsCash) {
            prefab = DataManager.instance.mapConfigurationData.cashBreakpointPrefab;
        } else {
            if (sequence.crateReward.GetCrateContentType() == CrateContentType.Liquors) {
                prefab = DataManager.instance.mapConfigurationData.liquorBreakpointPrefab;
            } else {
                prefab = DataManager.instance.mapConfigurationData.cardBreakpointPrefab;
            }
        }


        if (prefab != null) {
            Transform owner = sequence.owner.breakpointRewardParent;
            GameObject go = Instantiate(prefab);
            go.transform.SetParent(owner, false);
            BreakpointRewardBase reward = go.GetComponent<BreakpointRewardBase>();
            reward.Setup(sequence);
            sequence.AddGameObject(go);
        }
    }

    /// <summary>
    /// Drops a finished sequence from the playing list; when the list becomes empty the cash and
    /// liquor currency offsets are cleared after two seconds.
    /// </summary>
    public void RemoveBreakpointSequenceData(BreakpointSequenceData sequence) {
        if(sequence == null) {
            return;
        }
        if(_currentBreakpointSequences.Contains(sequence)) {
            _currentBreakpointSequences.Remove(sequence);
        }
        if(_currentBreakpointSequences.Count == 0) {
            StartCoroutine(ClearBreakpointOffsets(2.0f));
        }
    }

    /// <summary>
    /// Hard stop of every breakpoint activity: stops the tasks, interrupts each owning panel and
    /// empties its queue, interrupts the sequences already playing, then clears the cash and liquor
    /// currency offsets right away.
    /// </summary>
    public void InterruptBreakpointSequences() {

        // Stop all of the Running CoRoutines
        foreach (var item in _currentBreakpointTasks) {
            item.Stop();
        }
        _currentBreakpointTasks.Clear();

        // Clean out the queued breakpoint sequences
        foreach (var item in _queuedBreakpointSequences) {
            item.Key.InterruptBreakpointSequence();
            item.Value.Clear();
        }
        _queuedBreakpointSequences.Clear();

        // Clean up the currently playing breakpoint sequences
        foreach (var item in _currentBreakpointSequences) {
            item.InterruptSequence();
        }
        _currentBreakpointSequences.Clear();

        // Clear out the offsets we placed into userdata
        UserData.current.ClearCurrencyOffset(UserData.Currency.Cash);
        UserData.current.ClearCurrencyOffset(UserData.Currency.Liquor);
    }

    /// <summary>
    /// Sums every queued sequence plus the playing list; a sequence that is playing is still at its
    /// queue's head and also in the playing list. OnScreenExit uses only whether the total is above
    /// zero.
    /// </summary>
    public int GetBreakpointSequenceCount() {
        int sequenceCount = 0;

        // We must check how many are in each queue
        foreach (var item in _queuedBreakpointSequences) {
            sequenceCount += item.Value.Count;
        }

        sequenceCount += _currentBreakpointSequences.Count;

        return sequenceCount;
    }

    /// <summary>
    /// Only forgets the bookkeeping from an earlier visit; unlike InterruptBreakpointSequences it
    /// does not stop tasks, interrupt owners or clear currency offsets.
    /// </summary>
    private void CleanUpBreakpointsOnScreenEnter() {
        _currentBreakpointTasks.Clear();
        foreach (var item in _queuedBreakpointSequences) {
            item.Value.Clear();
        }
        _queuedBreakpointSequences.Clear();
        _currentBreakpointSequences.Clear();
    }

    /// <summary>
    /// Plays one owner's queue in order. Each sequence is peeked, added to the playing list, played
    /// until its callback sets complete, then followed by the configured delay when that is above
    /// zero, and only then dequeued.
    /// </summary>
    private IEnumerator StartBreakpointSequence(Queue<BreakpointSequenceData> queue) {

        // Invalid queue data gets kicked out
        if (queue == null) {
            yield break;
        }

        while (queue.Count > 0) {
            var sequence = queue.Peek();
            _currentBreakpointSequences.Add(sequence);
            bool complete = false;
            sequence.PlaySequence(() => complete = true);
            yield return new WaitUntil(()=>complete);
            float breakpointSequenceDelay = DataManager.instance.mapConfigurationData.breakPointSequenceDelay;
            if ( breakpointSequenceDelay > 0 ) {
                yield return new WaitForSeconds(breakpointSequenceDelay);
            }
            queue.Dequeue();
        }

    }

    // A way for us to check to see if a delay is needed before clearing the breakpoint offsets
    private IEnumerator ClearBreakpointOffsets(float delay) {
        // A zero or negative delay clears the offsets in the same frame.
        if(delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        UserData.current.ClearCurrencyOffset(UserData.Currency.Cash);
        UserData.current.ClearCurrencyOffset(UserData.Currency.Liquor);
        yield break;
    }
    #endregion

    /// <summary>
    /// Reparents the animator into the business panel's CoryPlacement container at its position and
    /// triggers the direction opposite to the panel's orientation: a Left panel triggers "Right",
    /// any other "Left". It then waits until CoryAnimationDone sets the ready flag back to true.
    /// </summary>
    public IEnumerator SetAndPlayCoryAnimation(BusinessData businessData) {
        _coryAnimationReady = false;

        var businessDisplay = GetMapPanelItem(businessData);
        var placement = businessDisplay.GetComponentInChildren<CoryPlacement>();
        _coryAnimator.transform.position = placement.coryContainer.position;
        _coryAnimator.transform.SetParent(placement.coryContainer, true);

        if ( businessDisplay.businessOrientation == MapPanelItem.BusinessOrientation.Left ) {
            _coryAnimator.SetTrigger("Right");
        } else {
            _coryAnimator.SetTrigger("Left");
        }

        while (!_coryAnimationReady) {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Ends the wait in SetAndPlayCoryAnimation and restarts the automation animation.
    /// </summary>
    public void CoryAnimationDone() {
        _coryAnimationReady = true;
        CoryManager.Instance.StartAutomationAnimation();
    }
}
