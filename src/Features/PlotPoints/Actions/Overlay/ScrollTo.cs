/*
 * Scrolls the map screen to the panel item of a configured business and holds the sequence until
 * the scroll finishes. Coordination goes through the shared SequenceService.delaySequence flag: it
 * is set before scrolling, cleared by the completion callback, and polled each frame by the
 * coroutine.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/ScrollTo")]
    public class ScrollTo : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        [Header("Target Business Data")]
        private AssetReferenceBusinessData _targetBusinessDataAssetreference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // If the asset or its map item is missing, no scroll starts and the flag is not set
            // here, so the loop below exits at once unless the flag was already set elsewhere.
            if (_targetBusinessDataAssetreference.asset != null)
            {                
                MapPanelItem item = ScreenManager.instance.mapScreen.GetMapPanelItem(_targetBusinessDataAssetreference.asset);
                if (null != item)
                {
                    // Block the sequence
                    SequenceService.instance.delaySequence = true;
                    ScreenManager.instance.mapScreen.ScrollToFrame(item.gameObject, doneScrolling);
                }
            }

            while (SequenceService.instance.delaySequence)
            {
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Completion callback handed to ScrollToFrame; clearing the shared flag is what lets
        /// Perform finish.
        /// </summary>
        private void doneScrolling()
        {
            SequenceService.instance.delaySequence = false;
        }
    }
}
