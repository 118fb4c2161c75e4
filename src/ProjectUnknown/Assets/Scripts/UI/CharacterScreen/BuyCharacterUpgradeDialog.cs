/*
 * Offers to finish a character upgrade by paying hashcoins for the cards and liquor the player
 * lacks. Setup computes both shortfalls, shows only the non-zero ones, and prices them through a
 * rarity-specific card cost function plus a liquor cost function from the core configuration. On
 * purchase, if the player has enough hashcoins, the price is removed, the missing cards and liquor
 * are added, the character is upgraded and its reveal plays. Otherwise a hashcoin upsell dialog
 * opens. The dialog closes in both cases.
 */
using SoltaVex.Core;
using SoltaVex.Localization;
using SoltaVex.PersistentData;
using SoltaVex.Screens;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Screens
{
	public class BuyCharacterUpgradeDialog : DialogBase
	{
		[SerializeField] private Button _purchaseButton;
		[SerializeField] private TextMeshProUGUI _priceText;
		[SerializeField] private TextMeshProUGUI _noButtonText;
		[SerializeField] private TextMeshProUGUI _titleText;
		[SerializeField] private TextMeshProUGUI _currentLevel;
		[SerializeField] private TextMeshProUGUI _nextLevel;
		[SerializeField] private Image _characterIcon;
		
		[SerializeField] private TextMeshProUGUI _missingText;

		[SerializeField] private GameObject _cardsContainer;
		[SerializeField] private TextMeshProUGUI _cardsRequiredText;

		[SerializeField] private GameObject _liquorContainer;
		[SerializeField] private TextMeshProUGUI _liquorRequiredText;

		[SerializeField] private GameObject _requirementsLayout;
		
		private Character _character;

		/// <summary>
		/// Shortfalls computed in Setup and clamped at zero. They are both the amounts that get
		/// priced and the amounts granted on purchase.
		/// </summary>
		private int _requiredCards;
		private double _requiredLiquor;

		/// <summary>
		/// Total hashcoin cost captured in Setup. The purchase compares against this value without
		/// recomputing it, so inventory changes after Setup are not reflected.
		/// </summary>
		private double _hashcoinPrice;

		public Button purchaseButton
		{
			get { return _purchaseButton; }
		}
		public void Setup(Character character)
		{
			_character = character;

			_currentLevel.text = $"Lvl {_character.level}";
			_nextLevel.text = $"Lvl {_character.level+1}";

			_noButtonText.text =  DataManager.instance.uiLocalizationSettings.renovationPurchaseNoWay.GetLocalized();
			_missingText.text = DataManager.instance.uiLocalizationSettings.renovationPurchaseMissing.GetLocalized();

			_characterIcon.sprite = _character.characterData.headSprite;

			int cardsOwned = UserData.current.cards.GetCardAmount(_character.characterData.upgradeCardData.cardType);
			double playerLiquors = UserData.current.liquors;

			UpgradeCosts costs = _character.GetUpgradeCosts();

			// Example: 10 cards needed and 7 owned gives 3, which is shown as the required text.
			// Owning 12 gives -2, which is clamped to 0 and hides the container.
			_requiredCards = costs.cards - cardsOwned;
			if (_requiredCards <= 0)
			{
				_requiredCards = 0;
				_cardsContainer.gameObject.SetActive(false);
			}
			
			// Liquor works the same way. 500 needed with 650 held gives 0 and hides the container.
			// 500 needed with 320.4 held gives 179.6, displayed as 180 by the 0 format.
			_requiredLiquor = costs.liquor - playerLiquors;
			if (_requiredLiquor <= 0)
			{
				_requiredLiquor = 0;
				_liquorContainer.gameObject.SetActive(false);
			}
			
			// Reactivation is needed because a container hidden by an earlier Setup on the same
			// instance would otherwise stay hidden.
			if (_requiredCards > 0)
			{
				_cardsContainer.gameObject.SetActive(true);
				_cardsRequiredText.text = $"{_requiredCards}";
			}
			
			if (_requiredLiquor > 0)
			{
				_liquorContainer.gameObject.SetActive(true);
				_liquorRequiredText.text = $"{_requiredLiquor:0}";
			}
			
			// The containers were just toggled, so they are rebuilt first. The outer requirements
			// layout is rebuilt last so it measures their new sizes within this frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_liquorContainer.transform as RectTransform);
			LayoutRebuilder.ForceRebuildLayoutImmediate(_cardsContainer.transform as RectTransform);
			LayoutRebuilder.ForceRebuildLayoutImmediate((_requirementsLayout.transform) as RectTransform);

			// Calculate hashcoin price

			double cardCost = 0;
			// A rarity with no case leaves cardCost at 0, so only liquor is charged.
			switch (_character.GetRarity())
			{
				case ItemRarity.Common:
					cardCost = DataManager.instance.coreConfigurationData.GetMissingCommonCharacterCardHashcoinCost(_requiredCards);
					break;

				case ItemRarity.Rare:
					cardCost = DataManager.instance.coreConfigurationData.GetMissingRareCharacterCardHashcoinCost(_requiredCards);
					break;

				case ItemRarity.Epic:
					cardCost = DataManager.instance.coreConfigurationData.GetMissingEpicCharacterCardHashcoinCost(_requiredCards);
					break;

				case ItemRarity.Legendary:
					cardCost = DataManager.instance.coreConfigurationData.GetMissingLegendaryCharacterCardHashcoinCost(_requiredCards);
					break;
			}

			double liquorCost = DataManager.instance.coreConfigurationData.GetMissingLiquorHashcoinCost(_requiredLiquor);

			_hashcoinPrice = cardCost + liquorCost;
			// The price text is rounded by the 0 format, but the unrounded price is what gets
			// charged.
			_priceText.text = $"{_hashcoinPrice:0}";
		}

		public void HandlePurchaseButtonPressed()
		{
			AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset);


			// Order matters here: hashcoins are removed, then the exact shortfalls are granted,
			// and only then does Upgrade run, followed by the reveal.
			if (UserData.current.hashCoins >= _hashcoinPrice)
			{
				// Subtract the proper amount of Hashcoins
				UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _hashcoinPrice, true, "Upgrade Character", string.Empty, "character", string.Empty, _character.characterDataName, string.Empty, 0, _character.level + 1);

				// Add left over character cards. The user will already have cards in this inventory
				UserData.current.cards.AddCards(_character.GetCardData().cardType, _requiredCards, true, "Upgrade Character", string.Empty, "character", _character.characterDataName, _character.level + 1);

				// Add left over liquors. This user will already have liquors.
				UserData.current.AddCurrency(UserData.Currency.Liquor, _requiredLiquor, true, "Upgrade Character", string.Empty, "character", string.Empty, _character.characterDataName, string.Empty, 0, _character.level + 1);

				// Upgrade the character
				_character.Upgrade();
				// Play character upgraded animation
				ScreenManager.instance.StartCharacterReveal(_character.characterData, null, false);
			}
			else if (UserData.current.hashCoins < _hashcoinPrice)
			{
				// This condition is the exact inverse of the one above, so exactly one branch
				// runs.
				ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, (dialog) => { dialog.Setup(); });
			}

			// Closes after either branch, including right after the upsell dialog has been
			// requested.
			Close();
		}
	}
}
