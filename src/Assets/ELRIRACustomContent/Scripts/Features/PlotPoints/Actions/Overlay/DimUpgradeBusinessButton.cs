/*
 * Waits for an upgrade business dialog to appear under the dialog container. Once that dialog
 * reports it is ready to be duplicated, it dims the screen around the dialog's upgrade button.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using SoltaVex.Screens;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Dim/Dim Upgrade Business Button")]
    public class DimUpgradeBusinessButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            UpgradeBusinessDialog upgradeBusinessDialogScript = null;
            bool isDialogFound = false;
            while (!isDialogFound)
            {
                // Only direct children are checked, and the first one with the component wins;
                // with no match, the search repeats on the next frame.
                foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                {
                    upgradeBusinessDialogScript =
                        child.gameObject.GetComponent<UpgradeBusinessDialog>();

                    if (upgradeBusinessDialogScript != null)
                    {
                        isDialogFound = true;
                        break;
                    }
                }

                // Runs even after a match, so the readiness wait starts one frame later.
                yield return null;
            }


            if (upgradeBusinessDialogScript != null)
            {
                var dimScreenScript = DimScreen.GetOrCreateDimScreen();
                yield return new WaitUntil(() => upgradeBusinessDialogScript.IsReadyToDuplicate());
                yield return dimScreenScript.createDuplicateAndSetDim(upgradeBusinessDialogScript.upgradeButton
                    .gameObject);
            }
        }
    }
}
