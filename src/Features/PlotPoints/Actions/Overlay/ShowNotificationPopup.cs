/*
 * Declares a notification popup step with serialized text and name fields. Its Perform completes
 * on the first check of its wait.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Services.Localization;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/ShowNotificationPopup")]
    public class ShowNotificationPopup : PlotPointAction
    {
        [SerializeField]
        [Header("Text")]
        private LocalizableString _text;

        [SerializeField]
        [Header("Notification Name")]
        private string _notificationName = string.Empty;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Taps are turned off and straight back on, and the flag is set before the wait, so
            // WaitUntil finds it true on its first check.
            plotPoint.ignoreTaps = true;
            bool complete = false;   

            plotPoint.ignoreTaps = false;
            complete = true;

            yield return new WaitUntil(() => complete);
        }
    }
}
