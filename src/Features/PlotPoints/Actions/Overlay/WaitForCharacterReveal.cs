/*
 * Holds the sequence for as long as the screen manager reports a character reveal sequence in
 * progress; if none is running, it passes on the first check.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/WaitForCharacterReveal")]
    public class WaitForCharacterReveal : PlotPointAction
    {			
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            yield return new WaitWhile(() => ScreenManager.instance.inCharacterRevealSequence);
            yield break;
        }
    }
}
