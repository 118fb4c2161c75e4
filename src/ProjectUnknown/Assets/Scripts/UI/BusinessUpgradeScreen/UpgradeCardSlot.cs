/*
 * Card slot for a business's upgrade card. Setup shows owned versus required cards with a progress
 * bar and chooses backdrop sprites by the business's rarity. Pressing the slot opens a dialog with
 * the card's name and icon. When no cards are required the slot hides itself, but it still updates
 * its sprites and texts.
 */
using SoltaVex.UI;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Screens
{
	public class UpgradeCardSlot : MonoBehaviour
	{
		[SerializeField] private Image _panel;
		[SerializeField] private Image _icon;
		[SerializeField] private ProgressBar _progressBar;
		[SerializeField] private TextMeshProUGUI _amountText;
		[SerializeField] private Material _grayscaleMaterial;

		[SerializeField] private TextMeshProUGUI _cardLevel;
		[SerializeField] private Image _cardNameBackdrop;
		[SerializeField] private TextMeshProUGUI _cardName;

		[SerializeField] private Sprite _commonBackground;
		[SerializeField] private Sprite _commonTitle;

		[SerializeField] private Sprite _rareBackground;
		[SerializeField] private Sprite _rareTitle;


		[SerializeField] private Sprite _epicBackground;
		[SerializeField] private Sprite _epicTitle;
	
		private Business _business;
		private CardData _cardData;

		public void Setup(Business business, int amountRequired, bool isDim)
		{
			_business = business;
			
			_cardData = _business.businessData.upgradeCardData;

			if (amountRequired > 0 )
			{
				gameObject.SetActive(true);
				
				int amountOwned = UserData.current.cards.GetCardAmount(_cardData.cardType);
				_icon.sprite = _cardData.icon;
				_amountText.text = $"{amountOwned}/{amountRequired}";
				// Fraction of the requirement that is owned: 3 of 6 gives 0.5, and 8 of 4 gives 2,
				// because the value is not clamped here.
				_progressBar.progress = (float)amountOwned / (float)amountRequired;
			}
			else
			{
				gameObject.SetActive(false);
			}
			
			// Legendary reuses the epic sprites. A rarity with no case keeps whatever sprites the
			// slot already had.
			switch (_business.GetRarity())
			{
				case ItemRarity.Common:
					_panel.sprite = _commonBackground;
					_cardNameBackdrop.sprite = _commonTitle;
					break;
				case ItemRarity.Rare:
					_panel.sprite = _rareBackground;
					_cardNameBackdrop.sprite = _rareTitle;
					break;
				case ItemRarity.Epic:
					_panel.sprite = _epicBackground;
					_cardNameBackdrop.sprite = _epicTitle;
					break;
				case ItemRarity.Legendary:
					_panel.sprite = _epicBackground;
					_cardNameBackdrop.sprite = _epicTitle;
					break;
			}
			
			_cardName.text = _cardData.displayName;
			_cardLevel.text = _business.cardUpgradeLevel.ToString();
		}

		private void OnDestroy()
		{
			_cardData = null;
		}

		/// <summary>
		/// Reads _cardData, so Setup must have run, and OnDestroy must not have run yet.
		/// </summary>
		public void HandleCardSlotPressed()
		{
			ScreenManager.instance.ShowDialogAsync<UpgradeCardItemDialog>("UpgradeCardItemDialog", true, false, (dialog) => { dialog.Show(_cardData.displayName, _cardData.icon); });
		}
	}
}
