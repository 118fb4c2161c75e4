/*
 * These plot-point actions either attach a floating finger pointer to a UI element or make an
 * element glow and block the plot point until that element is clicked. Each Perform is a
 * coroutine. Most first check PlotPointDialog.dimScreen: when it is null they read the live UI
 * through ScreenManager or HudManager, and otherwise they ask the DimScreen component for the
 * matching element through its GetOriginal… methods. Finger actions end by passing the resolved
 * Transform, an offset, a state and a flip flag to FloatingFinger.Setup. Highlight actions set
 * plotPoint.ignoreTaps while waiting, then remove the dim and destroy
 * PlotPointDialog.floatingFinger.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using SoltaVex.Economy;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Screens;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    /// <summary>
    /// Points the finger at the upgrade, buy or automate button on one business's map panel, chosen
    /// by _mapButton.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Map Button")]
    public class ShowFingerOnMapButton : PlotPointAction
    {
        /// <summary>
        /// The state, the _x/_y offset and the flip flag are passed unchanged to
        /// FloatingFinger.Setup; nothing else in this action reads them.
        /// </summary>
        [Header("Finger State")]
        [SerializeField] private FloatingFingerState _fingerState;

        [Header("x")]
        [SerializeField] private float _x;

        [Header("y")]
        [SerializeField] private float _y;

        [Header("Flip")]
        [SerializeField] private bool _flip;

        [Header("Button")]
        [SerializeField] private MapButtons _mapButton;

        /// <summary>
        /// The business asset is the lookup key on both paths: the live map list's GetMapPanel and
        /// the DimScreen's prefab getters.
        /// </summary>
        [WeakReference]
        [SerializeField] private AssetReferenceBusinessData _targetBusinessDataAssetreference;

        /// <summary>
        /// Target the finger is parented to. Because it is a field, it keeps its value after
        /// Perform returns, and the default case of the switch does not assign it.
        /// </summary>
        Transform _parentContainer;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject mapPanelPrefab = null;
            Button targetButton = null;

            // All three cases share one shape and differ only in which button is taken from the
            // panel item or which DimScreen getter is called.
            switch (_mapButton)
            {
                case MapButtons.AddCustomerButton:
                    // With no dim overlay the finger goes on the button of the live map panel item
                    // for this business.
                    if(PlotPointDialog.dimScreen == null)
                    {
                        MapPanelItem item = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetreference.asset);
                        targetButton = item.upgradeButton;
                        _parentContainer = targetButton.transform;
                    }
                    else
                    {
                        // With a dim overlay present, the target comes from DimScreen's prefab for
                        // this business instead of the map list.
                        DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        mapPanelPrefab = dim.GetOriginalMapPanelUpgradeButtonPrefab(_targetBusinessDataAssetreference.asset);
                        _parentContainer = mapPanelPrefab.transform;
                    }
                    break;
                case MapButtons.BuyBusinessButton:
                    if(PlotPointDialog.dimScreen == null)
                    {
                        MapPanelItem item = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetreference.asset);
                        targetButton = item.buyButton;
                        _parentContainer = targetButton.transform;
                    }
                    else
                    {
                        DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        mapPanelPrefab = dim.GetOriginalMapPanelBuyButtonPrefab(_targetBusinessDataAssetreference.asset);
                        _parentContainer = mapPanelPrefab.transform;
                    }
                    break;
                case MapButtons.AutomateBusinessButton:
                    if(PlotPointDialog.dimScreen == null)
                    {
                        MapPanelItem item = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetreference.asset);
                        targetButton = item.autoCollectBuyButton;
                        _parentContainer = targetButton.transform;
                    }
                    else
                    {
                        DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        mapPanelPrefab = dim.GetOriginalMapPanelAutomateButtonPrefab(_targetBusinessDataAssetreference.asset);
                        _parentContainer = mapPanelPrefab.transform;
                    }
                    break;
                default:
                    break;
            }

            // Unity's Object bool conversion is false for a null or destroyed Transform, so no
            // finger is created when nothing was resolved.
            if(_parentContainer)
            {
                FloatingFinger finger = FloatingFinger.GetOrCreateFloatingFinger();

                // For example, _x = 20 and _y = -40 give new Vector2(20, -40), which is handed to
                // Setup together with the state and flip flag.
                finger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            // Nothing is waited on, so the action finishes in the same step in which it is first
            // advanced.
            yield break;
        }
    }


    /// <summary>
    /// Same flow as the map button action, but with a single fixed target and no business asset.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Multiplier Button")]
    public class ShowFingerOnMultiplierButton : PlotPointAction
    {
        [Header("Finger State")]
        [SerializeField] private FloatingFingerState _fingerState;

        [Header("x")]
        [SerializeField] private float _x;

        [Header("y")]
        [SerializeField] private float _y;

        [Header("Flip")]
        [SerializeField] private bool _flip;

        Transform _parentContainer;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            Button targetButton = null;

            // Live path uses the map screen's multiplier button, and the dim path uses DimScreen's
            // multiplier button prefab.
            if(PlotPointDialog.dimScreen == null)
            {
                _parentContainer = ScreenManager.instance.mapScreen.multiplierButton.transform;
            }
            else
            {
                DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                buttonPrefab = dim.GetOriginalMultiplierButtonPrefab();
                _parentContainer = buttonPrefab.transform;
            }

            if(_parentContainer)
            {
                FloatingFinger finger = FloatingFinger.GetOrCreateFloatingFinger();

                finger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }


    [PlotPointListedAction("Overlay Actions/Floating Finger/Promo Button")]
    public class ShowFingerOnPromoButton : PlotPointAction
    {
        [Header("Finger State")]
        [SerializeField] private FloatingFingerState _fingerState;

        [Header("x")]
        [SerializeField] private float _x;

        [Header("y")]
        [SerializeField] private float _y;

        [Header("Flip")]
        [SerializeField] private bool _flip;

        Transform _parentContainer;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // When no promo is active the action does nothing and ends at once, leaving any
            // existing finger as it was.
            if (PromoService.instance.IsPromoActive())
            {
                GameObject buttonPrefab = null;

                if(PlotPointDialog.dimScreen == null)
                {
                    // On the live path the finger is attached to the promo button's container
                    // transform, not to the button itself.
                    _parentContainer = HudManager.instance.promoAttractButton.container.transform;
                }
                else
                {
                    DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    buttonPrefab = dim.GetOriginalPromoButtonPrefab();
                    _parentContainer = buttonPrefab.transform;
                }

                if(_parentContainer)
                {
                    FloatingFinger finger = FloatingFinger.GetOrCreateFloatingFinger();

                    finger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
                }
            }

            yield break;
        }
    }


    /// <summary>
    /// Waits, one frame at a time, until the chosen screen is current and reports canInteract, then
    /// points the finger at that screen's close button. This action has no dim-screen branch.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Screen Close Button")]
    public class ShowFingerOnScreenCloseButton : PlotPointAction
    {
        [Header("Finger State")]
        [SerializeField] private FloatingFingerState _fingerState;

        [Header("x")]
        [SerializeField] private float _x;

        [Header("y")]
        [SerializeField] private float _y;

        [Header("Flip")]
        [SerializeField] private bool _flip;

        /// <summary>
        /// Selects both the screen whose readiness is polled and the close button used as the
        /// target.
        /// </summary>
        [SerializeField] private ActionableCloseButtonScreens _screenID;

        Transform _parentContainer;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            bool canInteract = false;

            // canInteract is updated only while the matching screen is current, so the loop ends
            // only once one of the three listed screens is showing and interactive.
            while(!canInteract)
            {
                switch(_screenID)
                {
                    case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                    if(ScreenManager.instance.currentScreenID == ScreenID.BusinessUpgrade)
                        canInteract = ScreenManager.instance.businessUpgradeScreen.canInteract;
                    break;
                    case ActionableCloseButtonScreens.StoreScreen:
                    if(ScreenManager.instance.currentScreenID == ScreenID.Store)
                        canInteract = ScreenManager.instance.storeScreen.canInteract;
                    break;
                    case ActionableCloseButtonScreens.CharacterScreen:
                    if(ScreenManager.instance.currentScreenID == ScreenID.Character)
                        canInteract = ScreenManager.instance.characterScreen.canInteract;
                    break;
                    default:
                    break;
                }

                // Yielding null between checks spreads the polling over frames, so the screen can
                // finish opening while this action waits.
                yield return null;
            }

            // The second switch uses the same _screenID, so the close button always belongs to the
            // screen that was waited on.
            switch(_screenID)
            {
                case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                _parentContainer = ScreenManager.instance.businessUpgradeScreen.closeButton.transform;
                break;
                case ActionableCloseButtonScreens.StoreScreen:
                _parentContainer = ScreenManager.instance.storeScreen.closeButton.transform;
                break;
                case ActionableCloseButtonScreens.CharacterScreen:
                _parentContainer = ScreenManager.instance.characterScreen.closeButton.transform;
                break;
                default:
                break;
            }

            if(_parentContainer)
            {
                FloatingFinger finger = FloatingFinger.GetOrCreateFloatingFinger();

                finger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            // The finger is placed in the same step in which the wait loop ends.
            yield break;
        }
    }


    /// <summary>
    /// Waits for the Store screen, resolves a card by type, and brings it into view before the
    /// finger is attached.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Store Card")]
    public class ShowFingerOnStoreCard : PlotPointAction
    {
        [Header("Finger State")]
        [SerializeField] private FloatingFingerState _fingerState;

        [Header("x")]
        [SerializeField] private float _x;

        [Header("y")]
        [SerializeField] private float _y;

        [Header("Flip")]
        [SerializeField] private bool _flip;

        [Header("StoreCardType")]
        [SerializeField] private StoreCardType _storeCardType;

        /// <summary>
        /// The crate asset is used only for the Trunks type on the live path. _index selects among
        /// Liquor, HashCoins and TimeSkip cards. The dim path passes both values whatever the type.
        /// </summary>
        [SerializeField] [WeakReference] private AssetReferenceCrateData _crateDataAssetReference;

        [Header("Index")]
        [SerializeField] private int _index;

        Transform _parentContainer;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Polls once per frame, so the action stays here until the store becomes the current
            // screen.
            while(ScreenManager.instance.currentScreenID != ScreenID.Store)
                yield return null;

            // Cleared first, so a Trunks entry without a crate asset, or an unlisted card type,
            // leaves no target and no finger is shown.
            _parentContainer = null;
            if(PlotPointDialog.dimScreen == null)
            {
                switch(_storeCardType)
                {
                    case StoreCardType.Trunks:
                        // A missing crate asset skips both the card lookup and the scroll for
                        // trunks.
                        if(_crateDataAssetReference.asset != null)
                        {
                            _parentContainer = ScreenManager.instance.storeScreen.GetTrunkCard(_crateDataAssetReference.asset).transform;
                            // The result of ScrollToFrame for the card is yielded before the
                            // finger is attached, so any wait it produces finishes before Setup
                            // runs.
                            yield return ScreenManager.instance.storeScreen.ScrollToFrame(_parentContainer.gameObject);
                        }
                        break;
                    case StoreCardType.Liquor:
                        _parentContainer = ScreenManager.instance.storeScreen.GetLiquorCard(_index).transform;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_parentContainer.gameObject);
                        break;
                    case StoreCardType.HashCoins:
                        _parentContainer = ScreenManager.instance.storeScreen.GetHashCoinsCard(_index).transform;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_parentContainer.gameObject);
                        break;
                    case StoreCardType.TimeSkip:
                        _parentContainer = ScreenManager.instance.storeScreen.GetTimeSkipCard(_index).transform;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_parentContainer.gameObject);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                // On the dim path one DimScreen call handles every card type, and .transform is
                // read straight from its result.
                _parentContainer = dim.GetOriginalStoreCard(_storeCardType, _crateDataAssetReference.asset, _index).transform;
            }

            if(_parentContainer)
            {
                FloatingFinger finger = FloatingFinger.GetOrCreateFloatingFinger();

                finger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }


    /// <summary>
    /// Finds the upgrade dialog under the dialog container and points the finger at its first
    /// Button. The business asset is read only on the dim-screen path.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Upgrade Business Button")]
    public class ShowFingerOnUpgradeBusinessButton : PlotPointAction
    {
        [Header("Finger State")]
        [SerializeField] private FloatingFingerState _fingerState;

        [Header("x")]
        [SerializeField] private float _x;

        [Header("y")]
        [SerializeField] private float _y;

        [Header("Flip")]
        [SerializeField] private bool _flip;
        [SerializeField] [WeakReference] private AssetReferenceBusinessData _businessDataAssetreference;

        Transform _parentContainer;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            UpgradeBusinessDialog upgradeBusinessDialog = null;

            if(PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;

                // Scans all children of the dialog container every frame until one has an
                // UpgradeBusinessDialog component.
                while(!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        upgradeBusinessDialog = child.gameObject.GetComponent<UpgradeBusinessDialog>();

                        if (upgradeBusinessDialog != null)
                        {
                            // GetComponentInChildren searches the dialog object first and then its
                            // descendants, and by default it skips inactive objects. The first
                            // match becomes the target.
                            _parentContainer = upgradeBusinessDialog.GetComponentInChildren<Button>().transform;
                            isDialogFound = true;
                            break;
                        }
                    }

                    // This yield also runs after a match breaks out of the foreach, so one more
                    // frame passes before the finger is placed.
                    yield return null;
                }
            }
            else
            {
                DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                // The dim path looks the button up by business asset and then takes the Button on
                // that object.
                _parentContainer = dim.GetOriginalUpgradeBusinessButton(_businessDataAssetreference.asset).GetComponent<Button>().transform;
            }

            if(_parentContainer)
            {
                FloatingFinger finger = FloatingFinger.GetOrCreateFloatingFinger();

                finger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }

    /// <summary>
    /// Same dialog search as the business version, but the dim-screen lookup is keyed by a
    /// Character resolved from the asset.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Floating Finger/Upgrade Character Button")]
    public class ShowFingerOnUpgradeCharacterButton : PlotPointAction
    {
        [Header("Finger State")]
        [SerializeField] private FloatingFingerState _fingerState;

        [Header("x")]
        [SerializeField] private float _x;

        [Header("y")]
        [SerializeField] private float _y;

        [Header("Flip")]
        [SerializeField] private bool _flip;
        [SerializeField] [WeakReference]  private AssetReferenceCharacterData _characterDataAssetReference;

        Transform _parentContainer;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // The character is resolved before branching, but only the dim-screen path uses it.
            Character character = UserData.current.GetCharacterFromCharacterData(_characterDataAssetReference.asset);
            UpgradeCharacterCardDialog upgradeCharacterCardDialog = null;

            if(PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;

                while(!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        // Each child is checked in order, and the first with the dialog component
                        // wins.
                        upgradeCharacterCardDialog = child.gameObject.GetComponent<UpgradeCharacterCardDialog>();

                        if (upgradeCharacterCardDialog != null)
                        {
                            _parentContainer = upgradeCharacterCardDialog.GetComponentInChildren<Button>().transform;
                            isDialogFound = true;
                            break;
                        }
                    }

                    // A frame passes between scans, and one more passes after a match, before
                    // Setup is called.
                    yield return null;
                }
            }
            else
            {
                DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                // The dim path gets the card's upgrade button for this character from DimScreen.
                _parentContainer = dim.GetOriginalUpgradeCharacterCardButton(character).GetComponent<Button>().transform;
            }

            if(_parentContainer)
            {
                FloatingFinger finger = FloatingFinger.GetOrCreateFloatingFinger();

                finger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }

    /// <summary>
    /// Asks GoalService to hide the goal and ends immediately, without waiting.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/HideGoal")]
    public class HideGoal : PlotPointAction
    {
        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GoalService.instance.HideGoal();

            yield break;
        }
    }

    /// <summary>
    /// Makes the map's boss fight button glow and holds the plot point until that button is
    /// clicked.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Boss Fight Button")]
    public class HighlightBossFightButton : PlotPointAction
    {
        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            Button button = ScreenManager.instance.mapScreen.goalDisplay.bossFightButton;
            Animator bossButtonAnimator = button.GetComponent<Animator>();
            bool complete = false;

            // The lambda captures the animator, plotPoint and the local complete flag. One click
            // returns the animation to "Normal", re-enables taps and releases the wait below.
            UnityAction StopGlow = () =>
            {
                bossButtonAnimator.SetTrigger("Normal");
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            // The listener is attached before the wait begins, because the click is the only thing
            // that sets complete.
            bossButtonAnimator.SetTrigger("Glowing");
            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);
            // WaitUntil re-evaluates the lambda once per frame.
            yield return new WaitUntil(() => complete);
            // RemoveListener matches by delegate instance, which is why the lambda is held in
            // StopGlow rather than written inline.
            button.onClick.RemoveListener(StopGlow);

            // Cleanup runs only after the click: the dim overlay is removed if present, then the
            // shared finger is destroyed.
            if(PlotPointDialog.dimScreen != null)
            {
                DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dim.removeDim();
            }

            if(PlotPointDialog.floatingFinger != null)
            {
                Destroy(PlotPointDialog.floatingFinger);
                // The static reference is cleared so later actions see no finger.
                PlotPointDialog.floatingFinger = null;
            }
        }
    }


    /// <summary>
    /// Same glow-and-wait flow as the boss button, applied to one of three bottom HUD buttons.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Bottom Hud Button")]
    public class HighlightBottomHudButton : PlotPointAction
    {
        /// <summary>
        /// Selects which HUD button glows. On the dim path it maps to the ScreenID passed to
        /// DimScreen.
        /// </summary>
        [SerializeField] private BottomHudButtons _bottomHudButton;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            Button button = null;
            Animator animator = null;
            bool complete = false;

            // animator is still null when this lambda is created. Because C# lambdas capture the
            // variable, not its value, the lambda sees the Animator assigned below before any
            // click can invoke it.
            UnityAction StopGlow = () =>
            {
                animator.SetTrigger("Normal");
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            // The live path takes HudManager's button object, and the dim path asks DimScreen for
            // the button that belongs to the matching ScreenID.
            switch(_bottomHudButton)
            {
                case BottomHudButtons.BusinessUpgradeScreenButton:
                    if(PlotPointDialog.dimScreen == null)
                        buttonPrefab = HudManager.instance.businessUpgradeScreenButtonPrefab;
                    else
                    {
                        DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dim.GetOriginalBottomHudButtonPrefab(ScreenID.BusinessUpgrade);
                    }
                    break;
                case BottomHudButtons.CharacterUpgradeScreenButton:
                    if(PlotPointDialog.dimScreen == null)
                        buttonPrefab = HudManager.instance.characterUpgradeScreenButtonPrefab;
                    else
                    {
                        DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dim.GetOriginalBottomHudButtonPrefab(ScreenID.Character);
                    }
                    break;
                case BottomHudButtons.StoreScreenButton:
                    if(PlotPointDialog.dimScreen == null)
                        buttonPrefab = HudManager.instance.storeScreenButtonPrefab;
                    else
                    {
                        DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dim.GetOriginalBottomHudButtonPrefab(ScreenID.Store);
                    }
                    break;
                default:
                    break;
            }

            // The Button and Animator both come from the same chosen object, so the glow and the
            // click listener always refer to one button.
            button = buttonPrefab.GetComponent<Button>();
            animator = buttonPrefab.GetComponent<Animator>();
            animator.SetTrigger("Glowing");
            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);

            // Polls once per frame, which works the same way as WaitUntil in the boss fight
            // action.
            while(!complete)
                yield return null;

            if(button != null)
                button.onClick.RemoveListener(StopGlow);

            // As in the other highlight actions, the dim and finger are cleared only after the
            // click.
            if(PlotPointDialog.dimScreen != null)
            {
                DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dim.removeDim();
            }

            if(PlotPointDialog.floatingFinger != null)
            {
                Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }
        }
    }


    /// <summary>
    /// Waits for the business upgrade screen, then blocks taps until the renovate button on one
    /// business's panel is clicked. No glow animation is triggered here.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Business Card")]
    public class HighlightBusinessCard : PlotPointAction
    {
        [WeakReference]
        [SerializeField] private AssetReferenceBusinessData _businessDataAssetreference;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // The panel lookup below depends on this screen being current, so the action polls
            // each frame until it is.
            while(ScreenManager.instance.currentScreenID != ScreenID.BusinessUpgrade)
                yield return null;

            Button button = null;
            bool complete = false;
            BusinessUpgradePanelItem businessPanelItem = null;

            // Only restores taps and marks completion, because this action starts no animation.
            UnityAction StopGlow = () =>
            {
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            if(PlotPointDialog.dimScreen == null)
            {
                // Live path: the panel item comes from the business upgrade screen, keyed by the
                // business asset.
                businessPanelItem = ScreenManager.instance.businessUpgradeScreen.GetBusinessPanelItemFromBusinessData(_businessDataAssetreference.asset);
            }
            else
            {
                DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                businessPanelItem = dim.GetOriginalBusinessPanelItem(_businessDataAssetreference.asset);
            }

            // When no panel item is found, complete is set at once, so the wait is skipped but the
            // dim and finger cleanup still runs.
            if(businessPanelItem != null)
            {
                button = businessPanelItem.renovateButtons.renovateButton;
                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(StopGlow);
            }
            else
                complete = true;

            while(!complete)
                yield return null;

            // button stays null on the not-found path, so there is no listener to remove.
            if(button != null)
                button.onClick.RemoveListener(StopGlow);

            if(PlotPointDialog.dimScreen != null)
            {
                DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dim.removeDim();
            }

            if(PlotPointDialog.floatingFinger != null)
            {
                Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }
        }
    }


    /// <summary>
    /// Waits for the character screen, makes one character's card glow, and holds until a button on
    /// that card is clicked.
    /// </summary>
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Character Card")]
    public class HighlightCharacterCard : PlotPointAction
    {
        [SerializeField] [WeakReference]
        private AssetReferenceCharacterData _characterDataAssetReference;

        override public IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            while(ScreenManager.instance.currentScreenID != ScreenID.Character)
                yield return null;

            // Resolves the runtime Character for the asset. The card lookups on both paths are
            // keyed by it.
            Character character = UserData.current.GetCharacterFromCharacterData(_characterDataAssetReference.asset);

            // When no character is found, everything below is skipped, including the dim removal
            // and finger destruction that the other highlight actions perform.
            if(character != null)
            {
                Animator animator = null;
                Button button = null;
                bool complete = false;

                // This card's animator uses the "Glow"/"StopGlow" triggers, not the
                // "Glowing"/"Normal" pair used for the buttons.
                UnityAction StopGlow = () =>
                {
                    animator.SetTrigger("StopGlow");
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };

                CharacterCardDisplay cardItem = null;

                if(PlotPointDialog.dimScreen == null)
                {
                    cardItem = ScreenManager.instance.characterScreen.GetCardItemFromCharacter(character);
                }
                else
                {
                    DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    cardItem = dim.GetOriginalCardListItem(character);
                }

                if(cardItem != null)
                {
                    // Both the Animator and the Button are the first ones found on the card object
                    // or its descendants.
                    animator = cardItem.gameObject.GetComponentInChildren<Animator>();
                    button = cardItem.gameObject.GetComponentInChildren<Button>();
                    animator.SetTrigger("Glow");
                    plotPoint.ignoreTaps = true;
                    button.onClick.AddListener(StopGlow);
                }
                else
                    complete = true;

                while(!complete)
                    yield return null;

                if(button != null)
                    button.onClick.RemoveListener(StopGlow);

                // The dim is removed and the finger destroyed only after the click, or immediately
                // if no card item was found.
                if(PlotPointDialog.dimScreen != null)
                {
                    DimScreen dim = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    dim.removeDim();
                }

                if(PlotPointDialog.floatingFinger != null)
                {
                    Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
        }
    }
}
