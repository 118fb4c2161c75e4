/*
 * Shows a character card with a sparkle effect for a character crate item, cleaning up the
 * previous card before each new Setup and again on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewCharacterGroup : MonoBehaviour
{
	[SerializeField]
	private NonInteractableCharacterCardDisplay _cardDisplay;

	[SerializeField]
	private Animator _sparkles;

	/// <summary>
	/// Guards Cleanup so that it runs only after a card has been set up.
	/// </summary>
	private bool _wasSetup = false;

	public void Setup (CrateItemDataBase item)
	{
		CharacterCrateItemData characterItem = item as CharacterCrateItemData;
		Character character = UserData.current.GetCharacterFromCharacterData(characterItem.characterData);

		if (_wasSetup)
		{
			_cardDisplay.Cleanup();
		}

		_cardDisplay.Setup(character.characterData);
		_sparkles.SetTrigger("Sparkle");

		_wasSetup = true;
	}

	void OnDestroy ()
	{
		if (_wasSetup)
		{
			_cardDisplay.Cleanup();
		}
	}
}
