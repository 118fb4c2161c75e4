/*
 * Blocks the sequence, with taps ignored, until GoalService raises its goal ready event for any
 * goal. The listener ends the wait and unsubscribes on the first event, so later goals have no
 * effect on this action.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/WaitForGoalComplete")]
    public class WaitForGoalComplete : PlotPointAction
    {
        /// <summary>
        /// A no-op override, so previewing does not subscribe to goal events.
        /// </summary>
        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }


        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            System.Action<GoalTargetData> listener = null;
            bool complete = false;
            listener = (goalTargetData) =>
            {
                plotPoint.ignoreTaps = false;
                complete = true;
                GoalService.instance.onGoalReady -= listener;
            };

            GoalService.instance.onGoalReady += listener;
            plotPoint.ignoreTaps = true;
            while (!complete)
            {
                yield return null;
            }
        }
    }
}
