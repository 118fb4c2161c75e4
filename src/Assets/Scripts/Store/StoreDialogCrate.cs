/*
 * Shows one seasonal store crate's price and buy button, and charges the player when it is bought.
 * Setup stores the crate data and the purchase callback. It picks the currency icon and enables
 * the button only when the current balance covers the price. It then writes the price.
 * HandleBuyButtonPressed reads that stored data, so Setup must run first. The handler removes the
 * price in the crate's currency and then passes the crate's CrateData to the callback. Cleanup
 * only drops the stored crate data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoreDialogCrate : MonoBehaviour
{
    [SerializeField]
    private Image _icon = null;

    [SerializeField]
    private Button _buyButton = null;

    [SerializeField]
    private Image _buyButtonIcon = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI _buyButtonText = null;

    [SerializeField]
    private Sprite _cashIconSprite = null;

    [SerializeField]
    private Sprite _hashCoinsIconSprite = null;

    private SeasonData.SeasonalStoreCrateData _seasonalCrateData = null;

    private Action<CrateData> _onCratePurchased = null;

    public void Setup(SeasonData.SeasonalStoreCrateData seasonalCrateData, Action<CrateData> onCratePurchased)
    {
        _seasonalCrateData = seasonalCrateData;
        _onCratePurchased = onCratePurchased;

        // A currency other than Cash or HashCoins matches neither branch, so the icon sprite and
        // interactable state keep whatever values they had before.
        if (seasonalCrateData.purchaseCurrency == UserData.Currency.Cash)
        {
            _buyButtonIcon.sprite = _cashIconSprite;
            // The button is enabled only when the balance is at least the price. With a price of
            // 500, a cash balance of 499 disables it and 500 enables it. This is computed once,
            // here, and not refreshed later.
            _buyButton.interactable = (UserData.current.cash >= seasonalCrateData.purchasePrice);
        }
        else if (_seasonalCrateData.purchaseCurrency == UserData.Currency.HashCoins)
        {
            _buyButtonIcon.sprite = _hashCoinsIconSprite;
            _buyButton.interactable = (UserData.current.hashCoins >= seasonalCrateData.purchasePrice);
        }

        // The price is formatted with zero decimal places whichever currency branch ran.
        _buyButtonText.text = FormattingUtilities.GetFormattedNumber(seasonalCrateData.purchasePrice, false, decimalPlaces: 0);
    }

    public void Cleanup()
    {
        _seasonalCrateData = null;
    }

    public void HandleBuyButtonPressed()
    {
        if (_seasonalCrateData.purchaseCurrency == UserData.Currency.Cash)
        {
            UserData.current.RemoveCurrency(UserData.Currency.Cash, _seasonalCrateData.purchasePrice, true, "Store", _seasonalCrateData.crateData.name);
        }
        else if (_seasonalCrateData.purchaseCurrency == UserData.Currency.HashCoins)
        {
            UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _seasonalCrateData.purchasePrice, true, "Store", _seasonalCrateData.crateData.name);
        }

        // The callback runs after the currency has been removed, and with the crate's CrateData
        // rather than the seasonal wrapper. The null-conditional lets Setup be given no callback.
        _onCratePurchased?.Invoke(_seasonalCrateData.crateData);
    }
}
