/*
 * Holds the plot point until the active boss fight dialog reports its countdown complete, checking
 * once per frame. With no such dialog open, it finishes immediately.
 */
using System.Collections;
using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Boss Fight/Wait For Fight Start")]
	public class BossFightWaitForFightStart : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{

			FinaleBossFightDialog bossFightDialog = ScreenManager.instance.GetActiveDialog<FinaleBossFightDialog>();
			if (bossFightDialog != null)
			{
				yield return new WaitUntil(() => { return bossFightDialog.countdownComplete; });
			}

			yield break;
		}
	}
}
