/*
 * Waits, with taps ignored, until the current user's business for the configured data reaches at
 * least the configured level. WaitUntil polls the level each frame; no event is used.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/WaitForUpgradeBusiness")]
    public class WaitForUpgradeBusiness : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceBusinessData _businessDataAssetreference;

        [SerializeField]
        private int _level;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            Business business = UserData.current.GetBusinessFromBusinessData(_businessDataAssetreference.asset);
            // If the user has no such business, the action finishes at once and taps are left
            // untouched.
            if (business != null)
            {
                plotPoint.ignoreTaps = true;
                // Already true when the business is at or above the target, for example level 5
                // against _level 3, so the wait passes on its first check.
                System.Func<bool> complete = () => business.level >= _level;

                yield return new WaitUntil(complete);
                plotPoint.ignoreTaps = false;
            }

            yield break;
        }
    }
}
