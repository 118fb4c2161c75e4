/*
 * Dims the screen around one of three bottom HUD buttons, chosen in the inspector. It duplicates
 * the matching HudManager object onto the shared dim screen and waits for that step to finish.
 */
using System.Collections;
using Apollo.Utilities;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Bottom Hud Button")]
	public class DimBottomHudButton : PlotPointAction
	{
		/// <summary>
		/// Selects which HudManager button is duplicated. A value outside the three enum members
		/// matches no case, so nothing is dimmed and the action simply ends.
		/// </summary>
		[SerializeField] private BottomHudButtons _bottomHudButton;

		private enum BottomHudButtons
		{
			BusinessUpgradeScreenButton,
			CharacterUpgradeScreenButton,
			StoreScreenButton
		}
		
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			DimScreen dimScreenScript = DimScreen.GetOrCreateDimScreen();

			switch (_bottomHudButton)
			{
				case BottomHudButtons.BusinessUpgradeScreenButton:
					yield return dimScreenScript.createDuplicateAndSetDim(HudManager.instance.businessUpgradeScreenButtonPrefab);
					break;
				case BottomHudButtons.CharacterUpgradeScreenButton:
					yield return dimScreenScript.createDuplicateAndSetDim(HudManager.instance.characterUpgradeScreenButtonPrefab);
					break;
				case BottomHudButtons.StoreScreenButton:
					yield return dimScreenScript.createDuplicateAndSetDim(HudManager.instance.storeScreenButtonPrefab);
					break;
			}
			yield break;
		}
	}
}
