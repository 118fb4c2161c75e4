/*
 * Shows one business or character card from the store and buys it with the currency that the store
 * configuration assigns to the card's rarity. Setup shows the matching display, hides the other
 * one, and subscribes Refresh to card and store-state change events. OnClosed removes those
 * subscriptions, so each Setup must be paired with a close. Refresh recomputes currency and cost
 * each time and enables buying only when the player holds at least the cost.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVex;
using TMPro;

public class StoreCardDialog : DialogBase
{
	[SerializeField] private TextMeshProUGUI _titleText;
	[SerializeField] private NonInteractableBusinessCardDisplay _businessCardDisplay;
	[SerializeField] private NonInteractableCharacterCardDisplay _characterCardDisplay;
	[SerializeField] private TextMeshProUGUI _buyButtonText;
	[SerializeField] private Image _buyButtonCurrencyIcon;
	[SerializeField] private Button _buyButton;

	/// <summary>
	/// Set in Setup and cleared in OnClosed. Refresh and the buy handler read it without a null
	/// check.
	/// </summary>
	private IUpgradeable _cardUpgradeable;
	private ICardDisplay _cardDisplay;

	public void Setup(IUpgradeable cardUpgradeable)
	{
		AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);

		_cardUpgradeable = cardUpgradeable;

		ICardDisplayData displayData = DataManager.instance.GetCardDisplayDataForUpgradeable(cardUpgradeable);

		// Each branch hides the other display, and the chosen one is activated after the branch,
		// so only one display is visible.
		if (_cardUpgradeable.GetUpgradeableType() == UpgradeableType.Business)
		{
			_characterCardDisplay.gameObject.SetActive(false);
			_cardDisplay = _businessCardDisplay;
		}
		else if (_cardUpgradeable.GetUpgradeableType() == UpgradeableType.Character)
		{
			_businessCardDisplay.gameObject.SetActive(false);
			_cardDisplay = _characterCardDisplay;
		}

		_cardDisplay.gameObject.SetActive(true);
		_cardDisplay.Setup(displayData);

		// Both handlers are removed in OnClosed. Refresh also runs once immediately so the dialog
		// is filled before any event fires.
		UserData.current.cards.onCardsChanged += Refresh;
		UserData.current.storeState.onCardsUpdated += Refresh;
		Refresh();
	}

	protected override void OnClosed(DialogBase dialog)
	{
		_cardUpgradeable = null;

		_cardDisplay.Cleanup();

		UserData.current.cards.onCardsChanged -= Refresh;
		UserData.current.storeState.onCardsUpdated -= Refresh;
		

		base.OnClosed(dialog);
	}

	private void Refresh()
	{
		_titleText.text = _cardUpgradeable.GetCardData().displayName.ToUpper();

		_cardDisplay.Refresh();

		ItemRarity cardRarity = _cardUpgradeable.GetRarity();
		UserData.Currency currency = DataManager.instance.storeConfigurationData.GetCurrencyForCardRarity(cardRarity);
		double cost = DataManager.instance.storeConfigurationData.GetCostForUpgradeable(_cardUpgradeable);

		_buyButtonCurrencyIcon.sprite = DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency(currency);
		_buyButtonText.text = FormattingUtilities.GetFormattedNumber(cost, true, true, 3, true);

		// The check is greater-or-equal, so holding exactly the cost (500 of 500) enables the
		// button.
		_buyButton.interactable = UserData.current.GetCurrencyQuantity(currency) >= cost;
	}

	/// <summary>
	/// Checks the balance again because it may have changed since the last Refresh. On success it
	/// records the purchase in store state, removes the currency and adds one copy of the card.
	/// </summary>
	public void HandleBuyButtonPressed()
	{
		ItemRarity cardRarity = _cardUpgradeable.GetRarity();
		UserData.Currency currency = DataManager.instance.storeConfigurationData.GetCurrencyForCardRarity(cardRarity);
		double cost = DataManager.instance.storeConfigurationData.GetCostForUpgradeable(_cardUpgradeable);

		if(UserData.current.GetCurrencyQuantity(currency) >= cost)
		{
			AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset);

			UserData.current.storeState.AddCardPurchase(_cardUpgradeable.GetCardData());

            //Logging for Cortex / Kinesis Stream
            UpgradeableType upgradeableType = _cardUpgradeable.GetUpgradeableType();
            
            string logString = (upgradeableType == UpgradeableType.Business ? "Bought Business Card" : "Bought Character Card");
            string itemType = (upgradeableType == UpgradeableType.Business ? "business" : "character");

			// Liquor payments are removed with extra logging fields, including the item type and
			// display name. Other currencies use the short "Store" form.
			if (currency == UserData.Currency.Liquor)
            {
				UserData.current.RemoveCurrency(UserData.Currency.Liquor, cost, true, logString, string.Empty, itemType, string.Empty, _cardUpgradeable.GetDisplayName(), string.Empty, 1);
			}
			else
			{
				UserData.current.RemoveCurrency(currency, cost, true, "Store", _cardUpgradeable.GetCardData().name);
			}

			// Adds exactly one card of this card's type, logged with the same string used for a
			// Liquor payment.
			UserData.current.cards.AddCards(_cardUpgradeable.GetCardData().cardType, 1, true, logString, _cardUpgradeable.GetCardData().name);
		}
		else
		{
			ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
			{
				// cost is inserted as a raw double, unlike the formatted price on the button.
				dialog.Initialize("Empty Pockets!", string.Format("You don't have {0} {1}s, Buy it for [xxx]?", cost, currency.ToString()), "OK", null, null, false, false);
			});
		}
	}
}
