/*
 * Dims the screen around the map screen's multiplier button: it gets or creates the shared dim
 * screen, then yields until DimScreen has duplicated that button and set the dim.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Dim/Dim Multiplier Button")]
    public class DimMultiplierButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            var dimScreenScript = DimScreen.GetOrCreateDimScreen();
            yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.mapScreen.multiplierButton.gameObject);
            yield break;
        }
    }
}
