/*
 * Same flow as the business card action, but for the character screen. Once that screen is
 * current, the configured character data is resolved to the user's character and its card is
 * scrolled into view. The card is then dimmed around a duplicate and tied to it by a ScrollLink.
 */
using System.Collections;
using Apollo.Utilities;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Character Card")]
	public class DimCharacterCard : PlotPointAction
	{
		[SerializeField, WeakReference]
		private AssetReferenceCharacterData _characterDataAssetReference;

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			while (ScreenManager.instance.currentScreenID != ScreenID.Character)
			{
				yield return null;
			}

			Character character = UserData.current.GetCharacterFromCharacterData(_characterDataAssetReference.asset);
			CharacterCardDisplay cardItem = ScreenManager.instance.characterScreen.GetCardItemFromCharacter(character);

			if (cardItem != null)
			{
				yield return ScreenManager.instance.characterScreen.ScrollToFrame(cardItem.gameObject);
			}
			
			// Dimming needs the character, its card, and the character screen still being current
			// after the scroll. If any is missing, the action ends without dimming.
			if (character != null && cardItem != null && ScreenManager.instance.currentScreenID == ScreenID.Character)
			{
				DimScreen dimScreenScript = DimScreen.GetOrCreateDimScreen();
				yield return dimScreenScript.createDuplicateAndSetDim(cardItem.gameObject);

				GameObject dupe = dimScreenScript.GetDuplicate(cardItem.gameObject);
				ScrollLink link = cardItem.gameObject.AddComponent<ScrollLink>();
				link.SetLinkedObject(dupe);
			}
		}
	}
}
