/*
 * Dims the screen around the claim button of the configured goal's display item. It waits until
 * character reveal and business sparkle sequences have ended and the goal can be claimed.
 */
using System.Collections;
using Apollo.Utilities;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Goal Display")]
	public class DimGoalDisplay : PlotPointAction
	{
		[SerializeField, WeakReference]
		private AssetReferenceGoalTargetData _goalTargetDataAssetReference;

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			MapScreen mapScreen = ScreenManager.instance.mapScreen;
			GoalDisplay goalDisplay = mapScreen.goalDisplay;
			// The claimability test is skipped when the reference or its asset is null. In that
			// case only the sequence flags hold the action back.
			while (ScreenManager.instance.inCharacterRevealSequence
				|| ScreenManager.instance.inBusinessSparkleSequence
				|| ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive()
				|| (_goalTargetDataAssetReference != null && _goalTargetDataAssetReference.asset != null && !_goalTargetDataAssetReference.asset.CanClaimGoal()))
			{
				yield return null;
			}

			DimScreen dimScreenScript = DimScreen.GetOrCreateDimScreen();
			GoalDisplayItem goalDisplayItem = goalDisplay.GetGoalDisplayFromData(_goalTargetDataAssetReference.asset);
			yield return dimScreenScript.createDuplicateAndSetDim(goalDisplayItem.claimButton.gameObject);
		}
	}
}
