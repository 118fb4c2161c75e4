/*
 * Waits for the end-season dialog to appear, then for it to be ready to duplicate, and then dims
 * the screen around its yes button.
 */
using System.Collections;
using Apollo.Utilities;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim End Season Dialog Button")]
	public class DimEndSeasonDialogButton : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			EndSeasonDialog endSeasonDialog = null;
			bool isDialogFound = false;
			while (!isDialogFound)
			{
				// Only direct children of the dialog container are checked, once per frame. One
				// more frame is yielded after the dialog is found.
				foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
				{
					endSeasonDialog = child.gameObject.GetComponent<EndSeasonDialog>();
					if (endSeasonDialog != null)
					{
						isDialogFound = true;
						break;
					}
				}
				yield return null;
			}

			if (endSeasonDialog != null)
			{
				DimScreen dimScreenScript = DimScreen.GetOrCreateDimScreen();
				yield return new WaitUntil(() => { return endSeasonDialog.IsReadyToDuplicate(); });
				yield return dimScreenScript.createDuplicateAndSetDim(endSeasonDialog.yesButton);
			}
		}
	}
}
