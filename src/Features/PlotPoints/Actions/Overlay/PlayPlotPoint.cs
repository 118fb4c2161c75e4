/*
 * Plays another plot point sequence from within the current one and blocks until that nested
 * sequence reports completion through its callback. A serialized flag chooses whether it is shown
 * as an overlay or as a regular plot point sequence, and the outer plot point ignores taps for the
 * whole time.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/PlayPlotPoint")]
    public class PlayPlotPoint : PlotPointAction
    {
        [Tooltip("The Plot Point Sequence to play")]
        [SerializeField]
        [SoltaVex.Core.WeakReference]
        private AssetReferencePlotPointSequenceData _plotPointAssetReference;

        [SerializeField]
        [Tooltip("Is the Plot Point Sequence an overlay?")]
        private bool _isOverlay = false;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            bool complete = false;

            // new plot point callback
            var complete_callback = new System.Action(delegate
            {
                plotPoint.ignoreTaps = false;
                complete = true;
            }); 

            if (_isOverlay)
            {
                plotPoint.ignoreTaps = true;
                PlotPointDialog.ShowOverlaySequence(_plotPointAssetReference.asset, null, complete_callback, true);
            }
            else
            {
                plotPoint.ignoreTaps = true;
                PlotPointDialog.ShowPlotPointSequence(_plotPointAssetReference.asset, null, complete_callback, false, false, true);
            }

            // Polled once per frame; the action ends only when the callback runs.
            while (!complete)
            {
                yield return null;
            }

            yield break;
        }
    }
}
