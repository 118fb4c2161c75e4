/*
 * Waits for a chosen screen to become current and ready, then makes the player press its close
 * button before the plot point goes on. The first loop polls once per frame until the screen
 * manager's current screen matches the serialized choice and that screen's canInteract flag is
 * true. The second switch picks the close button, from the live screen without a dim screen, or
 * from the dim screen's lookup by screen ID with one. The button gets a glowing trigger while plot
 * point taps are ignored. The click listener restores taps and ends the wait, and the listener,
 * dim screen and floating finger are then cleared.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.AddressablePrefabs;
using SoltaVex.RalleTo.Features.Audio;
using SoltaVex.RalleTo.Features.Overlay;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.RalleTo.Features.Screens.ScreenSaveManager;
using SoltaVex.RalleTo.Features.Screens.ScreenTimeSkip;
using SoltaVex.RalleTo.Features.UserStats;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Screen Close Button")]
    public class HighlightScreenCloseButton : PlotPointAction
    {
        /// <summary>
        /// Chooses both the screen to wait for and the close button; each of the three handled
        /// values maps to one ScreenID.
        /// </summary>
        [SerializeField] private ActionableCloseButtonScreens _screenID;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            //screens initialize after confirm dialog with Copy Asset take place. We need that button to complete
            // its startup coroutine.
            bool canInteract = false;
            while (!canInteract)
            {
                // A flag is read only while its screen is the current one, so a ready screen that
                // is not shown does not end the loop; a value outside the three cases never sets
                // the flag, so the loop keeps waiting.
                switch (_screenID)
                {
                    case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                        if (ScreenManager.instance.currentScreenID == ScreenID.BusinessUpgrade)
                        {
                            canInteract = ScreenManager.instance.businessUpgradeScreen.canInteract;
                        }
                        break;
                    case ActionableCloseButtonScreens.StoreScreen:
                        if (ScreenManager.instance.currentScreenID == ScreenID.Store)
                        {
                            canInteract = ScreenManager.instance.storeScreen.canInteract;
                        }
                        break;
                    case ActionableCloseButtonScreens.CharacterScreen:
                        if (ScreenManager.instance.currentScreenID == ScreenID.Character)
                        {
                            canInteract = ScreenManager.instance.characterScreen.canInteract;
                        }
                        break;
                }
                
                // The yield comes after the check, so even a screen that is already ready is acted
                // on one frame later.
                yield return null;
            }

            GameObject buttonPrefab = null;
            Button button = null;
            // Uses the same three cases as the wait above, so the button belongs to the screen
            // that was waited for.
            switch (_screenID)
            {
                case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        button = ScreenManager.instance.businessUpgradeScreen.closeButton;
                    }
                    else
                    {
                        DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = (dimScreenScript.GetOriginalScreenCloseButtonPrefab(ScreenID.BusinessUpgrade));
                        button = buttonPrefab.GetComponent("Button") as Button;
                    }
                    break;
                case ActionableCloseButtonScreens.StoreScreen:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        button = ScreenManager.instance.storeScreen.closeButton;
                    }
                    else
                    {
                        DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = (dimScreenScript.GetOriginalScreenCloseButtonPrefab(ScreenID.Store));
                        button = buttonPrefab.GetComponent("Button") as Button;
                    }
                    break;
                case ActionableCloseButtonScreens.CharacterScreen:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        button = ScreenManager.instance.characterScreen.closeButton;
                    }
                    else
                    {
                        DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = (dimScreenScript.GetOriginalScreenCloseButtonPrefab(ScreenID.Character));
                        button = buttonPrefab.GetComponent("Button") as Button;
                    }
                    break;
            }
            
            Animator animator = null;
            // Without a button the step ends with taps, the dim screen and the finger left
            // unchanged.
            if (button != null)
            {
                bool complete = false;
                // This listener sets no Normal trigger, unlike the map and multiplier steps, so
                // only the tap flag and the wait are reset.
                UnityAction StopGlow = delegate
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
                animator = (button.gameObject.GetComponent("Animator") as Animator);
                animator.SetTrigger("Glowing");
                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(StopGlow);
                
                while (!complete)
                {
                    yield return null;
                }
                if (button != null)
                {
                    button.onClick.RemoveListener(StopGlow);
                }
                if (PlotPointDialog.dimScreen != null)
                {
                    DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    dimScreen.removeDim();
                }
                if (PlotPointDialog.floatingFinger != null)
                {
                    GameObject.Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
        }
    }
}
