/*
 * Card requirement row. Setup shows the card's icon and the text owned/required, e.g. 3/5, reading
 * the current user's card count at the time it is called.
 */
using SoltaVex.UI;

using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SoltaVex.Screens
{
	public class UpgradeBusinessDialogCardItem : MonoBehaviour
	{
		[SerializeField] private Image _icon;
		[SerializeField] private TextMeshProUGUI _text;

		public void Setup(CardData cardData, int amountRequired)
		{
			_icon.sprite = cardData.icon;
			_text.text = $"{UserData.current.cards.GetCardAmount(cardData.cardType)}/{amountRequired}";
		}
	}
}
