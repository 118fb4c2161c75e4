/*
 * Plot-point action that tells the goal service whether to automate its display, using the
 * serialized flag, and finishes at once.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/AutomateGoalDisplay")]
	public class AutomateGoalDisplay : PlotPointAction
	{
		[UnityEngine.SerializeField]
		private bool _automate;

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			GoalService.instance.AutomateDisplay(_automate);
			yield break;
		}
	}
}
