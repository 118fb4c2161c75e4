/*
 * Shows a non-interactable character card, looked up by the reward's card type, and plays a
 * sparkle. _wasSetup makes Cleanup run only after an earlier Setup, both on re-setup and on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterCardGroup : MonoBehaviour
{
	[SerializeField]
    private NonInteractableCharacterCardDisplay _cardDisplay;
	[SerializeField]
	private Animator _sparkles;
	private bool _wasSetup = false;

	public void Setup(CrateItemDataBase item)
	{
		var cardData = item as CardCrateItemData;

		CharacterData character = SoltaVex.Singleton<DataManager>.instance.GetCharacterDataFromCardType(cardData.card.cardType);

		if (_wasSetup)
		{
			_cardDisplay.Cleanup();
		}
		_cardDisplay.Setup(character);
		_sparkles.SetTrigger("Sparkle");
		_wasSetup = true;
	}

	private void OnDestroy()
	{
		if (_wasSetup)
		{
			_cardDisplay.Cleanup();
		}
	}
}
