/*
 * Resumes the boss timer if a boss fight dialog is active, then stops the plot point handling
 * taps. The tap flags are set even when no dialog is found, and the action ends at once.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Boss Fight/Resume Fight")]
	public class BossFightResumeFight : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			FinaleBossFightDialog dialog = ScreenManager.instance.GetActiveDialog<FinaleBossFightDialog>();
			if (dialog != null)
			{
				dialog.ResumeBossTimer();
			}
			plotPoint.ignoreTaps = true;
			plotPoint.handlePlayerTap = false;
			yield break;
		}
	}
}
