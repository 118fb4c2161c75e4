/*
 * Waits each frame until the business upgrade screen is current, then finds the panel item for the
 * configured business and scrolls it into view. It then dims the screen around a duplicate of the
 * item and links the original to that duplicate with a ScrollLink.
 */
using System.Collections;
using Apollo.Utilities;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Business Card")]
	public class DimBusinessCard : PlotPointAction
	{
		[SerializeField, WeakReference]
		private AssetReferenceBusinessData _businessDataAssetreference;

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			while (ScreenManager.instance.currentScreenID != ScreenID.BusinessUpgrade)
			{
				yield return null;
			}

			BusinessUpgradePanelItem businessPanelItem = ScreenManager.instance.businessUpgradeScreen.GetBusinessPanelItemFromBusinessData(_businessDataAssetreference.asset);

			if (businessPanelItem != null)
			{
				yield return ScreenManager.instance.businessUpgradeScreen.ScrollToFrame(businessPanelItem.gameObject);
			}
			
			// The screen is checked again because scrolling spans frames and the player may leave
			// meanwhile. A missing panel item skips both the scroll and the dimming, and the
			// action just ends.
			if (businessPanelItem != null && ScreenManager.instance.currentScreenID == ScreenID.BusinessUpgrade)
			{
				DimScreen dimScreenScript = DimScreen.GetOrCreateDimScreen();
				yield return dimScreenScript.createDuplicateAndSetDim(businessPanelItem.gameObject);

				GameObject dupe = dimScreenScript.GetDuplicate(businessPanelItem.gameObject);
				ScrollLink link = businessPanelItem.gameObject.AddComponent<ScrollLink>();
				link.SetLinkedObject(dupe);
			}
		}
	}
}
