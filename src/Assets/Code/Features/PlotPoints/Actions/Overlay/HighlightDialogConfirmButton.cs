/*
 * Waits for a purchase confirmation dialog under the screen manager's dialog container, picks its
 * confirm button and holds the plot point until that button is clicked. Without a dim screen the
 * button comes from the live dialog. With one, the dim screen returns the button for the chosen
 * dialog kind and the dialog's data. The button plays an attracting animation while plot point
 * taps are ignored, and the click listener undoes both before the dim screen and floating finger
 * are cleared.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.RalleTo.Features.Screens.ScreenInteractions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Dialog Confirm Button")]
    public class HighlightDialogConfirmButton : PlotPointAction
    {
        /// <summary>
        /// Only UpgradeBusinessAutomation changes the live lookup, taking the auto-collect dialog's
        /// upgrade object instead of the buy button; the dim screen lookup receives the value as it
        /// is.
        /// </summary>
        [SerializeField] private ActionableConfirmDialogs _confirmDialog;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // get confirm dialog before constructing onClick callback below
            IConfirmPurchaseDialog purchaseDialog = null;
            // The do-while yields a frame even after the dialog is found, and keeps polling once
            // per frame while none is present.
            do
            {
                purchaseDialog = ScreenManager.instance.dialogContainer
                    .GetComponentInChildren<IConfirmPurchaseDialog>();
                yield return null;
            } while (purchaseDialog == null);
            
            Button button = null;
            //if the target dialog confirm button isn't displaced by dim screen, just attract the target dialog buy button
            if (PlotPointDialog.dimScreen == null)
            {
                if (_confirmDialog == ActionableConfirmDialogs.UpgradeBusinessAutomation)
                {
                    button = (purchaseDialog as BuyAutoCollectDialog).upgradeObject.GetComponent<Button>();
                }
                else
                {
                    button = purchaseDialog.buyButton;
                }
            }
            else
            {
                // otherwise fetch current target dialog buy button from Copied Asset 
                DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                GameObject dialogButtonObject = (dimScreenScript.GetOriginalDialogConfirmButton(_confirmDialog, purchaseDialog.data));
                // If the dim screen has no matching button the step ends here, before taps are
                // blocked or the dim is removed.
                if (dialogButtonObject == null)
                {
                    yield break;
                }
                
                button = dialogButtonObject.GetComponent<Button>();
            }
            
            var duplicatable = purchaseDialog as IDuplicatable;
            if (duplicatable == null)
            {
                yield break; //trackable fails
            }
            yield return new WaitUntil(() => duplicatable.IsReadyToDuplicate());
            
            button.interactable = true;
            if (button != null)
            {
                Animator animator = button.GetComponent<Animator>();
                bool complete = false;
                // Resets the animation, re-enables plot point taps and releases the wait below,
                // after which the listener is removed.
                UnityAction stop = delegate
                {
                    animator.SetTrigger("Normal");
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
                animator.SetTrigger("Attracting");
                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(stop);
                yield return new WaitUntil(() => complete == true);
                button.onClick.RemoveListener(stop);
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
            yield break;
        }
    }
}
