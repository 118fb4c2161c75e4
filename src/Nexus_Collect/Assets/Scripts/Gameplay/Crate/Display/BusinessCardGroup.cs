/*
 * Shows a non-interactable business card for a card crate reward and plays a sparkle animation.
 * The previous display is cleaned up before each later Setup and again on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusinessCardGroup : MonoBehaviour
{
	[SerializeField]
	private NonInteractableBusinessCardDisplay _cardDisplay;
	[SerializeField]
	private Animator _sparkles;
	private bool _wasSetup = false;

	public void Setup(CrateItemDataBase item)
	{
		var cardData = item as CardCrateItemData;

		var business = UserData.current.GetBusinessForCardType(cardData.card.cardType);

		if (_wasSetup)
		{
			_cardDisplay.Cleanup();
		}

		_cardDisplay.Setup(business.businessData);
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
