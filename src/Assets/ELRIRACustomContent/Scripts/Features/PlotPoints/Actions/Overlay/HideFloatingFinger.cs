/*
 * Destroys the floating finger stored in PlotPointDialog.floatingFinger and sets that field to
 * null; if no finger is stored, the step does nothing and ends at once.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Hide Floating Finger")]
    public class HideFloatingFinger : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            if (PlotPointDialog.floatingFinger != null)
            {
                Object.Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }

            yield break;
        }
    }
}
