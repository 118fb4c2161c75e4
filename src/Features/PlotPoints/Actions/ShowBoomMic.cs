/*
 * Shows the boom mic on one side of the template and hides the other, then yields one frame.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
    [PlotPointListedAction(null)]
    public class ShowBoomMic : PlotPointAction
    {
        [SerializeField]
        private bool _useRightSide;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Both BoomMicRight and BoomMicLeft must exist under the template root, because the
            // result of Find is used without a check.
            plotPoint.LookupTemplateRoot().transform.Find("BoomMicRight").gameObject.SetActive(_useRightSide);
            plotPoint.LookupTemplateRoot().transform.Find("BoomMicLeft").gameObject.SetActive(!_useRightSide);
            yield return null;
        }

        /// <summary>
        /// Preview is a no-op, so the mics are only switched during Perform.
        /// </summary>
        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }
    }
}
