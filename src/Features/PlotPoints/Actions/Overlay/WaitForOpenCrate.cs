/*
 * Blocks the sequence, with taps ignored, until the current user raises its crate opened event for
 * any crate type. The one-shot listener restores taps, unsubscribes from UserData.current and lets
 * the frame loop end.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/WaitForOpenCrate")]
    public class WaitForOpenCrate : PlotPointAction
    {
        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }
		
		
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            System.Action<CrateType> listener = null;
            bool complete = false;
            listener = (crateType) =>
            {
                plotPoint.ignoreTaps = false;
                complete = true;
                UserData.current.onCrateOpened -= listener;
            };

            UserData.current.onCrateOpened += listener;
            plotPoint.ignoreTaps = true;
            while (!complete)
            {
                yield return null;
            }
        }		
    }
}
