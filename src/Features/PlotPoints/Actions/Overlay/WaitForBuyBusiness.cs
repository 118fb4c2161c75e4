/*
 * Waits, with plot point taps ignored, until the configured business raises its purchase event.
 * The listener removes itself on the first purchase, so it acts at most once per Perform.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/WaitForBuyBusiness")]
    public class WaitForBuyBusiness : PlotPointAction
    {
        [WeakReference]
        [SerializeField]
        private AssetReferenceBusinessData _businessDataAssetreference;

        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            System.Action<BusinessBase> listener = null;
            bool complete = false;
            listener = (biz) =>
            {
                plotPoint.ignoreTaps = false;
                complete = true;
                // Looks the business up again, so unsubscribing relies on this lookup returning
                // the same object that was subscribed to below.
                UserData.current.GetBusinessFromBusinessData(_businessDataAssetreference.asset).onPurchased -= listener;
            };

            UserData.current.GetBusinessFromBusinessData(_businessDataAssetreference.asset).onPurchased += listener;
            plotPoint.ignoreTaps = true;
            while (!complete)
            {
                yield return null;
            }
        }
    }
}
