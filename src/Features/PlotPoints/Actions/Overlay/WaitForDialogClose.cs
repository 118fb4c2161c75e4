/*
 * Waits for a dialog of the configured kind to appear in the screen manager's dialog container,
 * then waits with plot point taps ignored until it closes. The lookup maps the serialized enum to
 * a dialog component and is polled every frame until it returns a dialog. The close listener
 * removes itself and sets the flag that the second loop polls.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/WaitForDialogClose")]
    public class WaitForDialogClose : PlotPointAction
    {
        [SerializeField]
        private ActionableCloseDialogs _dialog;

        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }


        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            DialogBase dialog = null;
            // Polls once per frame; a kind with no matching case never yields a dialog, so this
            // loop keeps waiting.
            while (dialog == null)
            {
                dialog = GetActionableDialog(_dialog);
                yield return null;
            }

            System.Action<DialogBase> listener = null;
            bool complete = false;
            listener = (closedDialog) =>
            {
                plotPoint.ignoreTaps = false;
                complete = true;
                // Unsubscribes from the captured dialog, the same instance subscribed to below.
                dialog.onClosed -= listener;
            };

            dialog.onClosed += listener;
            plotPoint.ignoreTaps = true;
            while (!complete)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Scans the dialog container's direct children in order and returns the first one carrying
        /// the component for the requested kind; only AUTO_COLLECT has a mapping, and any other
        /// kind returns null.
        /// </summary>
        private DialogBase GetActionableDialog(ActionableCloseDialogs actionableDialog)
        {
            

            foreach (Transform dialogTransform in ScreenManager.instance.dialogContainer.transform)
            {
                switch (actionableDialog)
                {
                    case ActionableCloseDialogs.AUTO_COLLECT:
                        BuyAutoCollectDialog dialog = dialogTransform.gameObject.GetComponent<BuyAutoCollectDialog>();
                        if (dialog != null)
                        {
                            return dialog;
                        }
                        break;
                    default:
                        break;

                }
            }

            return null;
        }
    }
}
