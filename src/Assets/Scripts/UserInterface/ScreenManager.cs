/*
 * Manages which full screen is visible, the modal dialogs stacked in a shared container, and the
 * dimming overlay behind them, all through one scene-wide singleton. ShowScreen exits the current
 * screen, enters the new one and records both IDs. The Show/Spawn dialog methods parent dialogs
 * under the container and hide or obscure the current screen. HandleDialogClosed tears each dialog
 * down and restores the screen once no overlay dialogs remain. Coroutines chain business-upgrade,
 * bonus and character-reveal sequences by polling shared flags, and promo and welcome-back dialogs
 * wait for these conditions or fire on resume. Initialize must run before screens, pause handling
 * or promo expiry work.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.GenericStore;

using SoltaVex.ECS;
using SoltaVex.Core.Config;
using SoltaVex.RalleTo;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.Screens;

/// <summary>
/// Screens, overlay, dialog container and effects container are scene references assigned in the
/// inspector, so every serialized field below must be set before Initialize runs.
/// </summary>
public class ScreenManager : MonoBehaviour {
    /// <summary>
    /// Receives the screen being left and the screen being entered. Both can be ScreenID.None, for
    /// example on the first ShowScreen.
    /// </summary>
    public delegate void ScreenTransitionAction (ScreenID previousScreenID, ScreenID currentScreenID);

    public event ScreenTransitionAction onScreenTransitionStarted;
    public event ScreenTransitionAction onScreenTransitionFinished;
    public event Action onDialogOpened;
    public event Action onDialogClosed;

    [SerializeField] private MapScreen _mapScreen;
    [SerializeField] private SwagScreen _swagScreen;
    [SerializeField] private BusinessUpgradeScreen _businessUpgradeScreen;
    [SerializeField] private CharacterScreen _characterScreen;
    [SerializeField] private StoreScreen _storeScreen;
    [SerializeField] private AnimationCurve _screenLeftMotion;
    [SerializeField] private AnimationCurve _screenRightMotion;
    [SerializeField] private float _screenTransitionSeconds;
    [SerializeField] private Transform _dialogContainer;
    [SerializeField] private Image _overlay;
    [SerializeField] private Transform _effectsContainer;

    /// <summary>
    /// Updated on every successful ShowScreen, so it always holds the screen that was current just
    /// before the last switch.
    /// </summary>
    private ScreenID _previousScreenID = ScreenID.None;
    /// <summary>
    /// Cached after the first welcome-back dialog is spawned, so later resumes call Show on the
    /// same instance instead of spawning another.
    /// </summary>
    private WelcomeBackDialog _welcomeBackDialog;
    /// <summary>
    /// True from the moment an async dialog with an overlay is requested until its spawn callback
    /// runs. While it is set, HideOverlay does nothing, so the dim stays up during asset loading.
    /// </summary>
    private bool _pendingOverlay;
    /// <summary>
    /// This class only reads inCharacterRevealSequence: it blocks promo dialogs and the end of a
    /// character reveal until it is cleared.
    /// </summary>
    public bool inCharacterRevealSequence = false;
    public bool inBusinessSparkleSequence = false;
    public bool hideHudOnMap = false;
    public bool inCharacterPlotPoint = false;
    public bool inOffSeasonDialog = false;
    private bool _inNewCharacterPresentation = false;

    [NonSerialized]
    private bool _isInitialized = false;
    private static ScreenManager _instance;

    private bool _keepOverlayActive = false;

    /// <summary>
    /// Holds only dialogs opened with showOverlay. When it empties, the overlay is hidden and the
    /// current screen is reactivated.
    /// </summary>
    private List<DialogBase> _overlayDialogs = new List<DialogBase>();
    /// <summary>
    /// One entry per BusinessData. An entry is created with a null instance and filled in by
    /// LoadBusinessPrefab.
    /// </summary>
    private List<BusinessPrefab> _businessUpgradePrefabs = new List<BusinessPrefab>();

    public MapScreen mapScreen {
        get { return _mapScreen; }
    }

    public SwagScreen swagScreen {
        get { return _swagScreen; }
    }

    public BusinessUpgradeScreen businessUpgradeScreen {
        get { return _businessUpgradeScreen; }
    }

    public CharacterScreen characterScreen {
        get { return _characterScreen; }
    }

    public StoreScreen storeScreen {
        get { return _storeScreen; }
    }

    public Transform dialogContainer {
        get { return _dialogContainer; }
    }

    public Transform effectsContainer {
        get { return _effectsContainer; }
    }

    /// <summary>
    /// Counts every child of the dialog container, including dialogs opened without an overlay. It
    /// is not based on _overlayDialogs.
    /// </summary>
    public bool isDialogOpen {
        get {
            return _dialogContainer.childCount > 0;
        }
    }

    public ScreenID currentScreenID {
        get; private set;
    }

    public bool inNewCharacterPresentation {
        get { return _inNewCharacterPresentation; }
    }

    public bool isInitialized {
        get { return _isInitialized; }
    }

    /// <summary>
    /// Falls back to a scene search when Awake has not yet run, or the stored instance was
    /// destroyed, so early callers still find the manager.
    /// </summary>
    public static ScreenManager instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ScreenManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// The first manager to wake becomes the singleton. Any later one destroys its whole GameObject
    /// so only one manager stays active.
    /// </summary>
    void Awake() {
        if (_instance == null) {
            _instance = this;

            return;
        }

        if (this != _instance) {
            Destroy(gameObject);
        }
    }

    private void OnDestroy() {
        if (BaseGameController.instance != null) {
            BaseGameController.instance.onApplicationPause -= OnPause;
        }
    }

    /// <summary>
    /// _overlayDialogs is recreated so dialogs tracked before a re-initialization no longer count.
    /// Each screen is initialized and then deactivated, so nothing is visible until the first
    /// ShowScreen.
    /// </summary>
    public void Initialize() {
        _overlayDialogs = new List<DialogBase>();

        _mapScreen.Initialize();
        _swagScreen.Initialize();
        _businessUpgradeScreen.Initialize();
        _characterScreen.Initialize();
        _storeScreen.Initialize();
        _mapScreen.gameObject.SetActive(false);
        _swagScreen.gameObject.SetActive(false);
        _businessUpgradeScreen.gameObject.SetActive(false);
        _characterScreen.gameObject.SetActive(false);
        _storeScreen.gameObject.SetActive(false);
        BaseGameController.instance.onApplicationPause += OnPause;

        // _pendingOverlay is false at this point unless an async dialog is still loading, so the
        // overlay normally starts hidden.
        HideOverlay();

        PromoService.instance.onPromoExpired += OnPromoExpired;

        _isInitialized = true;
    }

    /// <summary>
    /// Nothing is shown on the very first start, for a zero or negative away time, while the finale
    /// boss timer is still running, or when no cash was earned. It uses the stored cashWhileAway
    /// instead of recomputing the idle reward as OnPause does.
    /// </summary>
    public void CheckWelcomeBack(TimeSpan awayTime) {
        if (!UserData.current.isFirstStart && awayTime.TotalSeconds > 0) {
            double cashAccumulated = UserData.current.cashWhileAway;
            if (UserData.current.finaleBossState.secondsRemaining <= 0 && cashAccumulated > 0) {
                if (_welcomeBackDialog == null) {
                    _welcomeBackDialog = ShowDialogSync<WelcomeBackDialog>("WelcomeBackDialog", true, false);
                }

                _welcomeBackDialog.Show(awayTime, cashAccumulated);
            }
        }
    }

    /// <summary>
    /// ShowScreen overwrites _previousScreenID, so repeated calls bounce between two screens. For
    /// example, going Map to Store and then calling this returns to Map with Store recorded as
    /// previous.
    /// </summary>
    public void GoToPreviousScreen()
    {
        ShowScreen(_previousScreenID);
    }

    /// <summary>
    /// Re-showing the current screen is a no-op, so no events fire and no Exit/Enter pair runs.
    /// </summary>
    public void ShowScreen(ScreenID screenId)
    {
        if (screenId == currentScreenID)
        {
            return;
        }

        // Exit any active screen
        var activeScreen = GetScreenFromScreenID(currentScreenID);
        if (activeScreen != null) {
            activeScreen.OnScreenExit();
            activeScreen.gameObject.SetActive(false);
        }

        // The previous ID is captured before currentScreenID changes. The transition events and
        // GoToPreviousScreen depend on this order.
        _previousScreenID = currentScreenID;
        currentScreenID = screenId;

        ScreenBase screen = GetScreenFromScreenID(screenId);
        if (screen != null) {
            screen.gameObject.SetActive(true);
            screen.OnScreenEnter();

            // The screen's anchored position is reset after OnScreenEnter, so a screen moved by a
            // transition or drag always reappears centred.
            screen.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            // The screen is persisted as the last one. IDs with no screen object, including None,
            // are stored as None so a restore never targets a missing screen.
            BaseGameController.instance.user.userData.lastScreenID = currentScreenID;
        } else {
            BaseGameController.instance.user.userData.lastScreenID = ScreenID.None;
        }

        // Both events fire back to back with the same IDs in the same call; no animated transition
        // runs between them.
        if (onScreenTransitionStarted != null)
        {
            onScreenTransitionStarted(_previousScreenID, currentScreenID);
        }
        if (onScreenTransitionFinished != null)
        {
            onScreenTransitionFinished(_previousScreenID, currentScreenID);
        }
    }



    /// <summary>
    /// Only the Map screen is in the testable list.
    /// </summary>
    public bool IsCurrentScreenTestable()
    {
        List<ScreenID> testableScreens = new List<ScreenID> { ScreenID.Map };
        bool isTestable = testableScreens.Contains(currentScreenID);
        return isTestable;
    }

    /// <summary>
    /// Returns null if the spawned dialog has no component of type T.
    /// </summary>
    public T ShowDialogSync<T>(string dialogPrefabName, bool showOverlay, bool isFullScreen) where T : DialogBase {
        return ShowDialogSync(dialogPrefabName, showOverlay, isFullScreen).GetComponent<T>();
    }

    public void ShowDialogSync<T>(GameObject prefab, bool showOverlay, bool isFullScreen, Action<T> onDialogReady) where T : DialogBase {
        T dialog = ShowDialogSync<T>(prefab, showOverlay, isFullScreen);

        if (onDialogReady != null) {
            onDialogReady(dialog);
        }
    }

    /// <summary>
    /// The overlay is shown at 60% black or hidden before spawning. The dialog joins
    /// _overlayDialogs only when showOverlay is set, so only those keep the overlay up until they
    /// close.
    /// </summary>
    public GameObject ShowDialogSync(string dialogPrefabName, bool showOverlay, bool isFullScreen) {
        AssetReferencePrefab dialogReference = DataManager.instance.GetDialogAssetReference(dialogPrefabName);
        if (showOverlay) {
            ShowOverlay(Color.black, 0.6f);
        } else {
            HideOverlay();
        }

        GameObject dialog = SpawnDialog(dialogReference.asset, isFullScreen);

        if (showOverlay) {
            _overlayDialogs.Add(dialog.GetComponent<DialogBase>());
        }
        return dialog;
    }

    public void ShowDialogAsync<T>(string dialogPrefabName, bool showOverlay, bool isFullScreen, Action<T> onDialogReady) where T : DialogBase {
        ShowDialogAsync(dialogPrefabName, showOverlay, isFullScreen, (GameObject dialog) => {
            if (onDialogReady != null) {
                onDialogReady(dialog.GetComponent<T>());
            }
        });
    }

    /// <summary>
    /// Three paths lead to the same end. If the asset is already loaded, it is spawned on the next
    /// frame. If not, it is loaded first and then spawned. If no asset reference exists, it falls
    /// back to a synchronous spawn. Each path tracks overlay dialogs the same way.
    /// </summary>
    public void ShowDialogAsync(string dialogPrefabName, bool showOverlay, bool isFullScreen, Action<GameObject> onDialogReady) {
        AssetReferencePrefab dialogReference = DataManager.instance.GetDialogAssetReference(dialogPrefabName);
        if (dialogReference != null) {
            if (dialogReference.IsAssetLoaded) {
                // The overlay goes up before the asset is ready so the screen dims immediately,
                // and _pendingOverlay keeps other HideOverlay calls from removing it in the
                // meantime.
                if (showOverlay) {
                    ShowOverlay(Color.black, 0.6f);
                    _pendingOverlay = true;
                } else if (!instance.keepOverlayActive) {
                    HideOverlay();
                }

                StartCoroutine(SpawnDialog(dialogReference.asset, isFullScreen, (dialog) => {

                    if (showOverlay) {
                        // The overlay is re-applied once the dialog exists, in case something
                        // changed its colour or state while the spawn was waiting a frame.
                        ShowOverlay(Color.black, 0.6f);
                        _overlayDialogs.Add(dialog.GetComponent<DialogBase>());
                    } else if (!instance.keepOverlayActive) {
                        HideOverlay();
                    }

                    // The flag is cleared before onDialogReady, so a callback that closes the
                    // dialog or calls HideOverlay is no longer blocked.
                    _pendingOverlay = false;

                    if (onDialogReady != null) {
                        onDialogReady(dialog);
                    }
                }));
            } else {
                if (showOverlay) {
                    ShowOverlay(Color.black, 0.6f);
                    _pendingOverlay = true;
                } else if (!instance.keepOverlayActive) {
                    HideOverlay();
                }

                // The spawn uses dialogReference.asset, not the loaded prefab argument, so it
                // relies on the reference holding the asset once loading completes.
                dialogReference.LoadAsync((prefab) => {
                    StartCoroutine(SpawnDialog(dialogReference.asset, isFullScreen, (dialog) => {

                        if (showOverlay) {
                            ShowOverlay(Color.black, 0.6f);
                            _overlayDialogs.Add(dialog.GetComponent<DialogBase>());
                        } else if (!instance.keepOverlayActive) {
                            HideOverlay();
                        }

                        _pendingOverlay = false;

                        if (onDialogReady != null) {
                            onDialogReady(dialog);
                        }
                    }));
                });
            }
        } else {
            SoltaVex.Services.Debugging.Debug.LogError("Could not find asset reference for dialog: " + dialogPrefabName + ". Did you add it to the dialog list in the CoreSettings asset? Falling back to ShowDialogSync.");

            GameObject dialog = ShowDialogSync(dialogPrefabName, showOverlay, isFullScreen);
            if (showOverlay) {
                ShowOverlay(Color.black, 0.6f);
                _overlayDialogs.Add(dialog.GetComponent<DialogBase>());
            } else {
                HideOverlay();
            }

            if (onDialogReady != null) {
                onDialogReady(dialog);
            }
        }
    }

    /// <summary>
    /// The current screen is always obscured, and hidden only when isFullScreen is set, through the
    /// synchronous SpawnDialog.
    /// </summary>
    public T ShowDialogSync<T>(GameObject prefab, bool showOverlay, bool isFullScreen) where T : DialogBase {
        if (showOverlay) {
            ShowOverlay(Color.black, 0.6f);
        } else {
            HideOverlay();
        }

        GameObject dialog = SpawnDialog(prefab, isFullScreen);
        T dialogBase = dialog.GetComponent<T>();

        if (showOverlay) {
            _overlayDialogs.Add(dialogBase);
        }
        return dialogBase;
    }

    /// <summary>
    /// Only dialogs opened with an overlay are searched, and the first match in opening order is
    /// returned. A dialog opened without an overlay is never found here.
    /// </summary>
    public T GetActiveDialog<T>() where T : class, IDialog {
        if (_overlayDialogs != null) {
            foreach (DialogBase d in _overlayDialogs) {
                if (d is T) {
                    return d as T;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Waits one frame before instantiating, so callers get the dialog on the next frame at the
    /// earliest. The current screen is obscured and deactivated only when disableCurrentScreen is
    /// true; otherwise it is left untouched.
    /// </summary>
    private IEnumerator SpawnDialog(GameObject dialogAsset, bool disableCurrentScreen, Action<GameObject> onDialogReady) {
        yield return null;
        GameObject dialog = GameObject.Instantiate(dialogAsset, Vector3.zero, Quaternion.identity);
        dialog.transform.SetParent(_dialogContainer, false);
        // Every spawned dialog routes its close through HandleDialogClosed, which removes this
        // subscription again before destroying it.
        dialog.GetComponent<DialogBase>().onClosed += HandleDialogClosed;

        ScreenBase screen = GetScreenFromScreenID(currentScreenID);
        if (screen != null && disableCurrentScreen) {
            screen.OnObscured();
            screen.gameObject.SetActive(false);
        }

        if (onDialogOpened != null) {
            onDialogOpened();
        }

        if (onDialogReady != null) {
            onDialogReady(dialog);
        }
    }

    /// <summary>
    /// Instantiates immediately and then asks DataManager to unload the asset reference by the
    /// prefab's name. The instance already exists, so unloading does not affect it.
    /// </summary>
    private GameObject SpawnDialog(GameObject dialogAsset, bool isFullScreen) {
        GameObject dialog = GameObject.Instantiate(dialogAsset);
        DataManager.instance.UnloadDialogAssetReference(dialogAsset.name);
        dialog.transform.SetParent(_dialogContainer, false);
        dialog.GetComponent<DialogBase>().onClosed += HandleDialogClosed;

        ScreenBase screen = GetScreenFromScreenID(currentScreenID);
        // The screen is always told it is obscured, but stays active unless the dialog is full
        // screen, so a partial dialog leaves it visible underneath.
        if (screen != null) {
            screen.OnObscured();
            if (isFullScreen) {
                screen.gameObject.SetActive(false);
            }
        }

        if (onDialogOpened != null) {
            onDialogOpened();
        }

        return dialog;
    }

    /// <summary>
    /// Acts as a one-shot flag. When the last overlay dialog closes while it is true, the overlay
    /// stays up and the flag resets to false.
    /// </summary>
    public bool keepOverlayActive {
        get { return _keepOverlayActive; }
        set { _keepOverlayActive = value; }
    }

    /// <summary>
    /// The dialog is detached before Destroy, so the container's childCount, and with it
    /// isDialogOpen, drops immediately instead of at the end of the frame.
    /// </summary>
    private void HandleDialogClosed(DialogBase dialog) {
        if (_overlayDialogs.Contains(dialog)) {
            _overlayDialogs.Remove(dialog);
        }

        dialog.onClosed -= HandleDialogClosed;

        dialog.transform.SetParent(null);
        Destroy(dialog.gameObject);

        // Closing a dialog that was opened without an overlay also reaches this branch when no
        // overlay dialogs are open. In that case the current screen is reactivated and unobscured
        // again.
        if (_overlayDialogs.Count == 0) {
            if (!_keepOverlayActive) {
                HideOverlay();
            } else {
                _keepOverlayActive = false;
            }

            ScreenBase screen = GetScreenFromScreenID(currentScreenID);
            if (screen != null) {
                screen.gameObject.SetActive(true);
                screen.OnUnobscured();
            }
        }

        if (onDialogClosed != null) {
            onDialogClosed();
        }
    }

    /// <summary>
    /// The alpha argument replaces the colour's own alpha. For example, Color.black with 0.6 gives
    /// (0, 0, 0, 0.6).
    /// </summary>
    public void ShowOverlay(Color color, float alpha = 1f) {
        _overlay.gameObject.SetActive(true);
        _overlay.color = new Color(color.r, color.g, color.b, alpha);
    }

    /// <summary>
    /// Does nothing while an async dialog is pending, so the dim requested for it survives.
    /// </summary>
    public void HideOverlay() {
        if (!_pendingOverlay) {
            _overlay.gameObject.SetActive(false);
        }
    }
    

    /// <summary>
    /// Unknown IDs, including None, give null. Callers treat null as no screen to exit, enter or
    /// obscure.
    /// </summary>
    private ScreenBase GetScreenFromScreenID(ScreenID screenId)
    {
        switch (screenId)
        {
            case ScreenID.Map:
                return _mapScreen;
            case ScreenID.Swag:
                return _swagScreen;
            case ScreenID.BusinessUpgrade:
                return _businessUpgradeScreen;
            case ScreenID.Character:
                return _characterScreen;
            case ScreenID.Store:
                return _storeScreen;
            default:
                return null;
        }
    }

    /// <summary>
    /// Reverse of GetScreenFromScreenID, matched by reference. Any screen that is not one of the
    /// five gives None.
    /// </summary>
    private ScreenID GetScreenIDFromScreen(ScreenBase screen)
    {
        if (screen == _mapScreen)
        {
            return ScreenID.Map;
        }
        else if (screen == _swagScreen)
        {
            return ScreenID.Swag;
        }
        else if (screen == _businessUpgradeScreen)
        {
            return ScreenID.BusinessUpgrade;
        }
        else if (screen == _characterScreen)
        {
            return ScreenID.Character;
        }
        else if (screen == _storeScreen)
        {
            return ScreenID.Store;
        }
        else {
            return ScreenID.None;
        }
    }

    /// <summary>
    /// The sequence runs as a coroutine on this manager, so it stops if the manager's GameObject is
    /// disabled or destroyed.
    /// </summary>
    public void StartCharacterReveal(CharacterData characterData, Action doneCallback, bool returnToPreviousScreen = true) {
        StartCoroutine(PlayCharacterRevealSequence(characterData, doneCallback, returnToPreviousScreen));
    }

    public void StartBusinessUpgrade(Business business) {
        StartCoroutine(PlayBusinessUpgradeSequence(business));
    }

    // Businesses active in the current season play the upgrade on the map.
    // Any other businesses play the upgrade animation on the upgrade screen.
    public IEnumerator PlayBusinessUpgradeSequence(Business business) {
        // Both branches wait until currentScreenID matches. ShowScreen sets the ID synchronously,
        // so the wait normally ends at once unless another caller switches screens in between.
        if (SeasonService.instance.currentSeasonData.IsBusinessActive(business.businessData)) {
            _mapScreen.goalDisplay.SetGoalActive(false);
            HudManager.instance.HideTopHud();
            HudManager.instance.HideBottomHud();

            // hideHudOnMap is raised before switching to the map and is only lowered after the
            // sparkle sequence finishes. The HUD stays hidden throughout.
            hideHudOnMap = true;

            _mapScreen.upgradedBusiness = business;
            // Map panel upgrade animations are turned off here, and this method never turns them
            // back on.
            _mapScreen.AllowMapPanelUpgradeAnimations(false);

            if (currentScreenID != ScreenID.Map) {
                ShowScreen(ScreenID.Map);
            }

            while (currentScreenID != ScreenID.Map) {
                yield return null;
            }

            StartCoroutine(mapScreen.ShowBusinessUpgrade(business));

            while (mapScreen.BusinessSparkleSequenceActive()) {
                yield return null;
            }

            hideHudOnMap = false;
            _mapScreen.goalDisplay.SetGoalActive(true);
            HudManager.instance.ShowTopHud(true);
            HudManager.instance.ShowBottomHud(true);

        } else {
            if (currentScreenID != ScreenID.BusinessUpgrade) {
                ShowScreen(ScreenID.BusinessUpgrade);
            }

            while (currentScreenID != ScreenID.BusinessUpgrade) {
                yield return null;
            }
            // On the upgrade screen the animation is started but not awaited, so this coroutine
            // ends right after starting it.
            StartCoroutine(_businessUpgradeScreen.ShowBusinessUpgrade(business));
        }
    }

    /// <summary>
    /// inBusinessSparkleSequence covers the whole method. This is what keeps promo dialogs from
    /// appearing mid-bonus.
    /// </summary>
    public IEnumerator PlayBusinessBonusSequence(Business business, UpgradePerkType upgradePerkType, double multiplier) {
        inBusinessSparkleSequence = true;
        _mapScreen.goalDisplay.SetGoalActive(false);
        HudManager.instance.HideTopHud();
        HudManager.instance.HideBottomHud();

        hideHudOnMap = true;

        if (currentScreenID != ScreenID.Map) {
            // Set before ShowScreen because ShowScreen calls the map's OnScreenEnter
            // synchronously. It is only changed when a screen switch actually happens.
            _mapScreen.callGoalReadyOnScreenEnter = false;
            ShowScreen(ScreenID.Map);
        }
        while (currentScreenID != ScreenID.Map) {
            yield return null;
        }

        StartCoroutine(mapScreen.ShowBusinessBonus(business, upgradePerkType, multiplier));

        while (mapScreen.BusinessSparkleSequenceActive()) {
            yield return null;
        }

        hideHudOnMap = false;

        HudManager.instance.ShowTopHud(true);
        HudManager.instance.ShowBottomHud(true);
        _mapScreen.goalDisplay.SetGoalActive(true);
        inBusinessSparkleSequence = false;
    }

    public void FinishedCharacterPlotPoint() {
        inCharacterPlotPoint = false;
    }

    private void NewCharacterSequenceDone() {
        _inNewCharacterPresentation = false;
    }
    

    /// <summary>
    /// The flow has two stages. A level-1 character first gets the new-character dialog and an
    /// optional unlock plot point. Then a map character is revealed on the map, while any other
    /// character plays its level's plot point sequence followed by the off-season upgrade dialog.
    /// Each step waits on a flag that its callback clears.
    /// </summary>
    public IEnumerator PlayCharacterRevealSequence(CharacterData characterData, Action doneCallback, bool returnToPreviousScreen = true) {

        hideHudOnMap = true;
        _mapScreen.goalDisplay.SetGoalActive(false);
        HudManager.instance.HideTopHud();
        HudManager.instance.HideBottomHud();

        if (currentScreenID != ScreenID.Map) {
            ShowScreen(ScreenID.Map);
        }

        while (currentScreenID != ScreenID.Map) {
            yield return null;
        }

        Character character = UserData.current.GetCharacterFromCharacterData(characterData);
        // Level 1 is treated as a newly unlocked character. _inNewCharacterPresentation is cleared
        // only through NewCharacterSequenceDone, which is passed into the dialog's Setup.
        if (character.level == 1) {
            _inNewCharacterPresentation = true;

            // Show the new character dialog
            instance.ShowDialogAsync<NewCharacterDialog>("NewCharacterDialog", true, false, (dialog) => {
                dialog.Setup(character, NewCharacterSequenceDone);
            });

            while (_inNewCharacterPresentation) {
                yield return null;
            }

            if (characterData.unlockCharacterPlotPoint != null) {
                inCharacterPlotPoint = true;
                PlotPointDialog.ShowCharacterUnlockIntroSequence(characterData, FinishedCharacterPlotPoint);
                while (inCharacterPlotPoint) {
                    yield return null;
                }
            }
        }

        if (mapScreen.IsMapCharacter(characterData)) {
            mapScreen.ShowCharacterReveal(characterData);
        } else {
            PlotPointSequenceData plotPointSequenceData = characterData.GetPlotPointSequenceDataForLevel(character.level);
            if (plotPointSequenceData != null) {
                bool complete = false;
                // complete is a captured local. The lambda sets it when the sequence ends, which
                // releases the wait loop below.
                PlotPointDialog.ShowPlotPointSequence(plotPointSequenceData, null, () => { complete = true; }, true, false, true);
                while (!complete) {
                    yield return null;
                }
            }

            inOffSeasonDialog = true;
            instance.ShowDialogAsync<OffSeasonUpgradeDialog>("OffSeasonUpgradeDialog", true, false, (OffSeasonUpgradeDialog dialog) => {
                dialog.Setup(UserData.current.GetCharacterFromCharacterData(characterData), OnOffSeasonDialogDone);
            });

            while (inOffSeasonDialog) {
                yield return null;
            }
        }

        // Wait until all plot point and character sequences are done       
        while (instance.inCharacterRevealSequence || instance.inCharacterPlotPoint || instance.inOffSeasonDialog) {
            yield return null;
        }

        // doneCallback runs before the HUD and goal display are restored.
        if (doneCallback != null) {
            doneCallback();
        }

        hideHudOnMap = false;
        _mapScreen.goalDisplay.SetGoalActive(true);
        HudManager.instance.ShowTopHud(true);
        HudManager.instance.ShowBottomHud(true);
    }

    public void OnOffSeasonDialogDone() {
        inOffSeasonDialog = false;
    }

    /// <summary>
    /// Instantiation happens on the coroutine's first step, before its single yield. A CanvasGroup
    /// with interactable off is added so the copy ignores input. The matching entry is removed and
    /// re-added with the instance set, which moves it to the end of the list. If no entry matches,
    /// the instance is created but not stored.
    /// </summary>
    public IEnumerator LoadBusinessPrefab(BusinessData businessData) {
        var businessPrefab = GameObject.Instantiate(businessData.businessPrefab);
        businessPrefab.AddComponent<AspectRatioFitter>();
        businessPrefab.AddComponent<CanvasGroup>();
        businessPrefab.GetComponent<CanvasGroup>().interactable = false;

        for (int i = 0; i < _businessUpgradePrefabs.Count; i++) {
            BusinessPrefab prefabInfo = _businessUpgradePrefabs[i];
            if (prefabInfo.businessData == businessData) {
                prefabInfo.businessPrefab = businessPrefab;
                _businessUpgradePrefabs.RemoveAt(i);
                _businessUpgradePrefabs.Add(prefabInfo);
                break;
            }
        }


        yield return null;
    }

    /// <summary>
    /// On a miss it adds a placeholder entry first and then starts the load, so the load finds that
    /// entry. This call still returns null; later calls return the loaded instance. With
    /// createMissing false, a miss just returns null.
    /// </summary>
    public GameObject GetBusinessUpgradePrefab(BusinessData businessData, bool createMissing = true) {
        for (int i = 0; i < _businessUpgradePrefabs.Count; i++) {
            BusinessPrefab prefabInfo = _businessUpgradePrefabs[i];
            if (prefabInfo.businessData == businessData) {
                return prefabInfo.businessPrefab;
            }
        }

        if (createMissing) {
            BusinessPrefab prefabInfo = new BusinessPrefab();
            prefabInfo.businessData = businessData;
            prefabInfo.businessPrefab = null;
            
            _businessUpgradePrefabs.Add(prefabInfo);

            StartCoroutine(LoadBusinessPrefab(businessData));
        }

        return null;
    }

    /// <summary>
    /// BusinessData that already has an entry is skipped by the lookup, so calling this twice
    /// creates no duplicate instances.
    /// </summary>
    public void PreloadBusinessPrefabs() {
        foreach (BusinessData businessData in DataManager.instance.allBusinessDatas) {
            GetBusinessUpgradePrefab(businessData, true);
        }
    }

    /// <summary>
    /// Only the list is emptied; the instantiated business objects themselves are not destroyed
    /// here.
    /// </summary>
    public void ClearBusinessPrefabs() {
        _businessUpgradePrefabs.Clear();
    }

    private void OnPromoExpired(PromoData promoData) {
        StartCoroutine(ShowPromoDialog());
    }

    /// <summary>
    /// Waits for a calm moment on the map, then half a second more. After that delay, only whether
    /// a promo is active is checked again, not the other conditions.
    /// </summary>
    private IEnumerator ShowPromoDialog() {
        yield return new WaitUntil(CanShowPromoDialog);

        yield return new WaitForSeconds(0.5f);

        if (PromoService.instance.IsPromoActive()) {
            PromoService.instance.ShowPromoDialogAsync(null);
        }
    }

    /// <summary>
    /// Activation is deferred under the same conditions and delay as ShowPromoDialog.
    /// </summary>
    public IEnumerator delayedActivatePromoDialog(PromoData promoData) {
        yield return new WaitUntil(CanShowPromoDialog);

        yield return new WaitForSeconds(0.5f);

        PromoService.instance.ActivatePromo(promoData);
    }

    /// <summary>
    /// Requires all of the following: the store service is initialized, the map is showing, no
    /// reveal, plot point, sparkle or off-season flow is running, no plot point dialogs or crate
    /// dialog are open, and the finale boss timer has run out.
    /// </summary>
    private bool CanShowPromoDialog() {
        return StoreService.instance.initialized && currentScreenID == ScreenID.Map 
            && !inCharacterRevealSequence && !inCharacterPlotPoint && !inBusinessSparkleSequence && !inOffSeasonDialog 
            && PlotPointDialog.activePlotPointCount <= 0 && GetActiveDialog<ICrateDialog>() == null && UserData.current.finaleBossState.secondsRemaining <= 0;
    }

    /// <summary>
    /// Only resuming matters. If LastSavedTime is 300 seconds before now and minWelcomeBackTime is
    /// 60, the away time exceeds the minimum, and the dialog shows if the idle reward at now is
    /// positive. An unset save time of DateTime.MinValue skips the check.
    /// </summary>
    private void OnPause(bool paused) {
        if (BaseGameController.instance == null || !BaseGameController.instance.isInitialized) {
            return;
        }

        if (!paused) {
            if (GenericStore.instance.LastSavedTime != DateTime.MinValue) {
                TimeSpan awayTime = TimerService.instance.now - GenericStore.instance.LastSavedTime;
                int minWelcomeBackTime = DataManager.instance.coreConfigurationData.minWelcomeBackTime;
                double cashAccumulated = UserData.current.GetIdleRewardAmount(TimerService.instance.now);

                if (awayTime.TotalSeconds > minWelcomeBackTime && cashAccumulated > 0) {
                    if (_welcomeBackDialog == null) {
                        _welcomeBackDialog = ShowDialogSync<WelcomeBackDialog>("WelcomeBackDialog", true, false);
                    }

                    _welcomeBackDialog.Show(awayTime, cashAccumulated);
                }
            }
        }
    }

    /// <summary>
    /// Uses the one-argument SetParent, which keeps world position, unlike dialogs, which are
    /// parented with worldPositionStays false.
    /// </summary>
    public void SetParentEffectsContainer(GameObject gameObject) {
        gameObject.transform.SetParent(_effectsContainer);
    }
}
