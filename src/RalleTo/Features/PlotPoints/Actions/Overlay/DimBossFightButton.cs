/*
 * Dims the screen around the map goal display's boss fight button. It fetches or creates the
 * shared dim screen and waits for the duplicate-and-dim coroutine to finish before the action
 * completes.
 */
using System.Collections;
using Apollo.Utilities;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Boss Fight Button")]
	public class DimBossFightButton : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			Button bossFightButton = ScreenManager.instance.mapScreen.goalDisplay.bossFightButton;
			DimScreen dimScreen = DimScreen.GetOrCreateDimScreen();
			yield return dimScreen.createDuplicateAndSetDim(bossFightButton.gameObject);
			yield break;
		}
	}
}
