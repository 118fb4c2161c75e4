/*
 * Waits for an upgrade character card dialog to appear among the dialog container's children. Once
 * that dialog says it is ready to duplicate, it dims the screen around the dialog's upgrade
 * button.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Dim/Dim Upgrade Character Button")]
    public class DimUpgradeCharacterButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            UpgradeCharacterCardDialog upgradeCharacterCardDialogScript = null;
            bool isDialogFound = false;
            while (!isDialogFound)
            {
                // Searches direct children only and stops at the first one with the component; if
                // none has it, the scan runs again on the next frame.
                foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                {
                    upgradeCharacterCardDialogScript =
                        child.gameObject.GetComponent<UpgradeCharacterCardDialog>();

                    if (upgradeCharacterCardDialogScript != null)
                    {
                        isDialogFound = true;
                        break;
                    }
                }

                yield return null;
            }


            if (upgradeCharacterCardDialogScript != null)
            {
                var dimScreenScript = DimScreen.GetOrCreateDimScreen();
                // WaitUntil polls this each frame, and the duplicate is made only after it returns
                // true.
                yield return new WaitUntil(() => upgradeCharacterCardDialogScript.IsReadyToDuplicate());
                yield return dimScreenScript.createDuplicateAndSetDim(upgradeCharacterCardDialogScript.upgradeButton
                    .gameObject);
            }
        }
    }
}
