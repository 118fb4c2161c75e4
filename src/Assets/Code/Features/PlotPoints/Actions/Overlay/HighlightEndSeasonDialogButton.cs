/*
 * Holds a plot point step until the player presses the yes button of the end season dialog.
 * Without a dim screen it scans the dialog container's children every frame until one carries an
 * EndSeasonDialog; with a dim screen the button comes from the dim screen instead. While waiting
 * the plot point ignores taps, and the click listener clears that flag. Afterwards the listener,
 * the dim screen and the floating finger are removed; no animation trigger is set here.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.RalleTo.Features.Screens.ScreenSaveManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight End Season Dialog Button")]
    public class HighlightEndSeasonDialogButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            EndSeasonDialog endSeasonDialog = null;
            Button button = null;
            if (PlotPointDialog.dimScreen == null)
            {
                // wait for end season dialog to spawn
                bool isDialogFound = false;
                // The break only leaves the foreach, and the frame yield follows the scan even
                // when a dialog was found, so the step continues one frame later.
                while(!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        endSeasonDialog = child.gameObject.GetComponent<EndSeasonDialog>();
                        if(endSeasonDialog != null)
                        {
                            button = endSeasonDialog.yesButton.GetComponent<Button>();
                            isDialogFound = true;
                            break;
                        }
                    }
                    yield return null;
                }
            }
            else
            {
                // fetch target dialog submit button nested within Copied Asset (prefab)
                DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                button = (dimScreenScript.GetOriginalEndSeasonDialogButton().GetComponent<Button>());
            }

            // With no button the step finishes without touching taps, the dim screen or the
            // finger.
            if (button != null)
            {
                bool complete = false;
                UnityAction StopGlow = delegate
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(StopGlow);
                
                // Checked once per frame; the flag is set only by the click listener.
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
