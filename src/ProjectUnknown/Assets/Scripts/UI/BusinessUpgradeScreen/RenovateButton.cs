/*
 * Shows the cost of a business's next upgrade on one button and decides what pressing it does.
 * Setup stores the business and the purchase callback and fills the card and liquor texts. Refresh
 * recomputes costs, affordability and styling, and sets canRenovate, which
 * HandleUpgradeButtonPressed reads. Pressing invokes the callback when the player can afford the
 * upgrade, or opens a dialog to buy the upgrade outright once the configured season is reached.
 * Setup must run before the button is pressed, because the press handler uses the business without
 * a null check.
 */
using System;
using SoltaVex.UI;
using SoltaVex.Threading;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Screens
{
	public class RenovateButton : MonoBehaviour
	{
		[SerializeField] private Sprite _greenButton;
		[SerializeField] private Sprite _greyButton;

		[SerializeField] private Material _regularFont;
		[SerializeField] private Material _redFont;

		[SerializeField] private TextMeshProUGUI _liquorText;
		[SerializeField] private TextMeshProUGUI _cardsOwnedText;
		[SerializeField] private TextMeshProUGUI _cardsRequiredText;

		[SerializeField] private Image _cardsImage;
		[SerializeField] private Image _liquorImage;
		[SerializeField] private TextMeshProUGUI _renovateText;

		[SerializeField] private Button _renovateButton;


		public Button renovateButton
		{
			get { return _renovateButton; }
		}

		/// <summary>
		/// Supplied by Setup, and invoked with the business only when canRenovate is true at the
		/// time of the press.
		/// </summary>
		private Action<Business> _upgradePurchaseCallback;

		private Business _business;

		/// <summary>
		/// Written only by Refresh, as the UserData affordability result. It starts false, so the
		/// callback cannot fire until Refresh has run at least once.
		/// </summary>
		private bool canRenovate;
		

		public void Setup(Business businessItem, Action<Business> upgradePurchaseCallback)
		{
			_business = businessItem;
			_upgradePurchaseCallback = upgradePurchaseCallback;
			
			UpgradeCosts upgradeCosts = _business.GetUpgradeCosts();

			float currentPayoutMultiplier = _business.payoutMultiplier;
			float nextPayoutMultiplier = _business.GetPayoutMultiplier(_business.GetUpgradeLevel() + 1);
			
			float currentTimerMultiplier =_business.timerReductionMultiplier;
			float nextTimerMultiplier =_business.GetTimerReductionMultiplier(_business.GetUpgradeLevel() + 1);
			
			float currentDiscountMultiplier = _business.discountMultiplier;
			float nextDiscountMultiplier = _business.GetDiscountMultiplier(_business.GetUpgradeLevel() + 1);

			int cardsOwned = UserData.current.cards.GetCardAmount(_business.businessData.upgradeCardData.cardType);

			// When the costs are null the texts keep their previous values here, and Refresh then
			// hides them.
			if (upgradeCosts != null )
			{
				int cardsRequired = upgradeCosts.cards;
				double cashRequired = upgradeCosts.cash;
				double liquorRequired = upgradeCosts.liquor;

				_cardsOwnedText.text = $"{cardsOwned}";
				_cardsRequiredText.text = $"/{cardsRequired}";
				_liquorText.text = FormattingUtilities.GetFormattedNumber(liquorRequired, false);
			}

		}
		
		
		public void Refresh()
		{
			if (_business == null)
			{
				return;
			}
			UpgradeCosts upgradeCosts = _business.GetUpgradeCosts();
			// With no upgrade costs the button turns grey, canRenovate becomes false, and every
			// cost text and icon is hidden. The else branch below only activates the button; it
			// never reactivates these objects.
			if (upgradeCosts == null)
			{
				_renovateButton.GetComponent<Image>().sprite = _greyButton;
				canRenovate = false;
				
				_liquorText.gameObject.SetActive(false);
				_cardsOwnedText.gameObject.SetActive(false);
				_cardsRequiredText.gameObject.SetActive(false);
				_cardsImage.gameObject.SetActive(false);
				_liquorImage.gameObject.SetActive(false);
				_renovateText.gameObject.SetActive(false);
				
			}
			else
			{
				int cardsRequired = upgradeCosts.cards;
				double cashRequired = upgradeCosts.cash;				
				double liquorRequired = upgradeCosts.liquor;
							
				int cardsOwned = UserData.current.cards.GetCardAmount(_business.businessData.upgradeCardData.cardType);
			
				_cardsOwnedText.text = $"{cardsOwned}";
				_cardsRequiredText.text = $"/{cardsRequired}";
				_liquorText.text = FormattingUtilities.GetFormattedNumber(liquorRequired, false);
			
				// Affordability comes from UserData as a whole. The colouring below checks each
				// resource separately, so only the resource that falls short is marked red.
				bool hasRequirements = UserData.current.CanAffordUpgrade(_business);
				if (!hasRequirements)
				{
					_renovateButton.GetComponent<Image>().sprite = _greenButton;
					_renovateButton.interactable = true;
					canRenovate = false;

					// Example: 5 cards required and 3 owned turns the owned count red. A
					// requirement of 0 never turns red.
					if (upgradeCosts.cards > 0 && _business.GetNumberOfOwnedCards() < upgradeCosts.cards)
					{
						_cardsOwnedText.fontMaterial = _redFont;
						_cardsRequiredText.fontMaterial = _regularFont;
					}
					else
					{
						_cardsOwnedText.fontMaterial = _regularFont;
						_cardsRequiredText.fontMaterial = _regularFont;
					}

					if (upgradeCosts.liquor > 0 && UserData.current.liquors < upgradeCosts.liquor)
					{
						_liquorText.fontMaterial = _redFont;
					}
					else
					{
						_liquorText.fontMaterial = _regularFont;
					}

					// Below the configured season, an unaffordable upgrade shows a grey button.
					// From that season on the button stays green, because pressing it opens the
					// purchase dialog (see HandleUpgradeButtonPressed).
					if (UserData.current.seasonIndex < DataManager.instance.coreConfigurationData.upsellDialogSeasonActivate)
					{
						_renovateButton.GetComponent<Image>().sprite = _greyButton;
					}
					else
					{
						_renovateButton.GetComponent<Image>().sprite = _greenButton;
					}
											
				}
				else
				{
					_renovateButton.GetComponent<Image>().sprite = _greenButton;
					_renovateButton.interactable = true;
					canRenovate = true;
					
					_cardsOwnedText.fontMaterial = _regularFont;
					_cardsRequiredText.fontMaterial = _regularFont;
					_liquorText.fontMaterial = _regularFont;
				}
			}
		}
		
		public void HandleUpgradeButtonPressed()
		{
			UpgradeCosts upgradeCosts = _business.GetUpgradeCosts();
			// The affordable path wins. Otherwise the buy dialog opens only when costs exist and
			// the same season condition that made Refresh use the green sprite holds. In any other
			// case nothing happens.
			if (_upgradePurchaseCallback != null && canRenovate)
			{
				_upgradePurchaseCallback.Invoke(_business);
			}else if (!canRenovate && upgradeCosts != null && UserData.current.seasonIndex >= DataManager.instance.coreConfigurationData.upsellDialogSeasonActivate)
			{
				// The dialog's purchase result goes to the upgrade screen's handler, not to the
				// callback given to Setup.
				ScreenManager.instance.ShowDialogAsync<BuyUpgradeBusinessDialog>("BuyUpgradeBusinessDialog", true, false, (dialog) => { dialog.Setup(_business, ScreenManager.instance.businessUpgradeScreen.HandleUpgradePurchased); }); 
			}
		}
	}
	
	
	
	
}
