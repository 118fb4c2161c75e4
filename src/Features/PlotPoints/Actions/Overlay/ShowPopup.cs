/*
 * Shows an FTUE dialog built from localized title, body and button text, and waits with taps
 * ignored until the player closes it. The close handler is what re-enables taps and ends the wait.
 */
using System.Collections;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/ShowPopup")]
    public class ShowPopup : PlotPointAction
    {
        [SerializeField]
        private LocalizableString _title;

        [SerializeField]
        private LocalizableString _content;

        [SerializeField]
        private LocalizableString _button;

        /// <summary>
        /// Forwarded unchanged to the dialog's Initialize as its last argument.
        /// </summary>
        [SerializeField]
        private float _buttonShowSeconds;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            plotPoint.ignoreTaps = true;
            bool complete = false;

            ScreenManager.instance.ShowDialogAsync<FTUEDialog>("FTUEDialog", true, false, (dialog) =>
            {
                // Localization runs inside the async callback, so the strings are fetched when the
                // dialog is ready rather than when the action starts.
                dialog.Initialize(_title.GetLocalized(), _content.GetLocalized(), _button.GetLocalized(), _buttonShowSeconds);
                dialog.onClosed += closedDialog =>
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
            });

            yield return new WaitUntil(() => complete);
        }
    }
}
