/*
 * Speeds up the current user's business for a configured business data asset and finishes in the
 * same frame.
 */
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/SpeedUpBusiness")]
    public class SpeedUpBusiness : PlotPointAction
    {
        [WeakReference]
        [SerializeField]
        private AssetReferenceBusinessData _businessDataAssetreference;

        /// <summary>
        /// A no-op override, so previewing this action leaves the business untouched.
        /// </summary>
        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // The lookup result is used directly, so a business must exist for this data.
            UserData.current.GetBusinessFromBusinessData(_businessDataAssetreference.asset).SpeedUp();
            yield break;
        }
    }
}
