/*
 * Clears the dim by calling removeDim on the DimScreen component of PlotPointDialog.dimScreen. The
 * step does nothing when no dim screen object exists, and it never waits a frame.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Dim/Remove Dim")]
    public class RemoveDim : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            if (PlotPointDialog.dimScreen != null)
            {
                var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dimScreenScript.removeDim();
            }

            yield break;
        }
    }
}
