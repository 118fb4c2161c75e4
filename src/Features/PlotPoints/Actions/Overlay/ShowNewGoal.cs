/*
 * Opens the new goal dialog for a configured goal target and holds the sequence, with taps
 * ignored, until that dialog closes. The dialog is created asynchronously, so its setup and close
 * handler are attached in the callback once it exists.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/ShowNewGoal")]
    public class ShowNewGoal : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceGoalTargetData _goalTargetDataAssetReference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            plotPoint.ignoreTaps = true;
            bool complete = false;

            ScreenManager.instance.ShowDialogAsync<NewGoalDialog>("NewGoalDialog", true, false, (dialog) =>
            {
                dialog.Setup(_goalTargetDataAssetReference.asset);
                dialog.onClosed += closedDialog =>
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
            });

            // The flag is only set by the close handler, so the action waits as long as the dialog
            // stays open.
            yield return new WaitUntil(() => complete);
        }
    }
}
