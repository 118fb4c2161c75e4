/*
 * Plot-point action that pauses the boss timer on the active finale boss fight dialog; with no
 * such dialog open it does nothing, and it always completes immediately.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Boss Fight/Pause Fight")]
	public class BossFightPauseFight : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			FinaleBossFightDialog dialog = ScreenManager.instance.GetActiveDialog<FinaleBossFightDialog>();
			if (dialog != null)
			{
				dialog.PauseBossTimer();
			}
			yield break;
		}
	}
}
