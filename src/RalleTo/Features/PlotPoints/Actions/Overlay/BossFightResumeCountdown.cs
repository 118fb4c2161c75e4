/*
 * Plot-point action that resumes the countdown timer on the active finale boss fight dialog, skips
 * silently when none is open, and completes at once.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Boss Fight/Resume Countdown")]
	public class BossFightResumeCountdown : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			FinaleBossFightDialog dialog = ScreenManager.instance.GetActiveDialog<FinaleBossFightDialog>();
			if (dialog != null)
			{
				dialog.ResumeCountdownTimer();
			}
			yield break;
		}
	}
}
