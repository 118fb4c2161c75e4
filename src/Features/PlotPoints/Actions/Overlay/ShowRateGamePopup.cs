/*
 * Shows the rate game dialog when the current user's rateGameReminder flag is set; otherwise it
 * finishes immediately. Taps are ignored while the dialog is shown. After it closes, the coroutine
 * also waits for any active RateLaterDialog to go away before ending.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.Features.AppRater.Scripts;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/ShowRateGamePopup")]
    public class ShowRateGamePopup : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            if (UserData.current.rateGameReminder)
            {
                plotPoint.ignoreTaps = true;
                bool complete = false;

                // Setup and the close handler are attached once the async dialog exists; closing
                // restores taps and ends the first wait.
                ScreenManager.instance.ShowDialogAsync<RateGameDialog>("RateGameDialog", true, false, dialog =>
                {
                    dialog.Setup();

                    dialog.onClosed += closedDialog =>
                    {
                        plotPoint.ignoreTaps = false;
                        complete = true;
                    };
                });

                while (!complete)
                {
                    yield return null;
                }

                // now check to see if we have open the rate later one.  If so, we need to wait until that is closed
                RateLaterDialog rateLaterDialog = ScreenManager.instance.GetActiveDialog<RateLaterDialog>();
                while (null != rateLaterDialog)
                {
                    yield return null;
                    rateLaterDialog = ScreenManager.instance.GetActiveDialog<RateLaterDialog>();
                }
                    

                yield return new WaitUntil(() => complete);
            }
        }
    }
}
