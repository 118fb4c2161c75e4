/*
 * Shows one side of a trade as a currency card. Setup picks the currency the trade gives, or else
 * the one it takes, and fills the title, icons, backing and the player's current amount of that
 * currency. The traded quantity is set separately through SetQuantity.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Fluidity.App.StateManagement;

public class TradableCurrencyCardDisplay : CurrencyCardDisplay, ICardDisplay, ITradableCardDisplay
{
    #region Fields

    [SerializeField] private TextMeshProUGUI _quantityText;
    [SerializeField] private TextMeshProUGUI _youHaveQuantityText;
    [SerializeField] private TextMeshProUGUI _youHaveText;
    [SerializeField] private Image _smallCurrencyIcon;

    #endregion

    #region ICardDisplay

    public override void Setup(ICardDisplayData cardDisplayData)
    {
        var tradeData = cardDisplayData as TradeData;

        UserData.Currency currencyToDisplay;

        // The given currency wins whenever it is set. If both sides are None, the card shows None.
        if(tradeData.givesCurrency != UserData.Currency.None)
            currencyToDisplay = tradeData.givesCurrency;
        else
            currencyToDisplay = tradeData.takesCurrency;

        _titleText.text = Singleton<DataManager>.instance.uiLocalizationSettings.GetCurrencyString(currencyToDisplay).ToUpper();
        _currencyIconImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currencyToDisplay);
        _cardBackingImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForCurrency(currencyToDisplay);
        // The small icon reuses the sprite just assigned to the large currency icon.
        _smallCurrencyIcon.sprite = _currencyIconImage.sprite;
        _youHaveText.text = Singleton<DataManager>.instance.uiLocalizationSettings.tradeDialogYouHaveText.GetLocalized();
        // The amount is read once during Setup and does not update if the balance changes later.
        _youHaveQuantityText.text = FormattingUtilities.GetFormattedNumber(UserData.current.GetCurrencyQuantity(currencyToDisplay), true, true, 3, true);
    }

    #endregion

    #region ITradableCardDisplay

    /// <summary>
    /// F0 rounds to a whole number, so 2.6 is shown as "x3".
    /// </summary>
    public void SetQuantity(double quantity)
    {
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }

    #endregion
}
