/*
 * Waits, with taps ignored, until the configured business has been collected a set number of times
 * after this action starts. Each collect event raises a local counter. When the target is reached,
 * the listener unsubscribes and releases the frame loop.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/WaitForCollect")]
    public class WaitForCollect : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceBusinessData _businessDataAssetreference;

        [SerializeField]
        private int _count = 1;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            int count = 0;
            System.Action<Business> listener = null;
            bool complete = false;
            listener = (biz) =>
            {
                count++;
                if (count >= _count)
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                    UserData.current.GetBusinessFromBusinessData(_businessDataAssetreference.asset).onCollected -= listener;
                }
            };

            UserData.current.GetBusinessFromBusinessData(_businessDataAssetreference.asset).onCollected += listener;
            plotPoint.ignoreTaps = true;
            while (!complete)
            {
                yield return null;
            }
        }
    }
}
