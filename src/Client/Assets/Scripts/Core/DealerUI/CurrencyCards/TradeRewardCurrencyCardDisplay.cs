/*
 * Shows the currency side of a trade as a card. Setup picks the currency, then sets the localized
 * upper-case title, the text colour, the icon and the card backing for it. SetQuantity writes the
 * amount separately.
 */
using UnityEngine;
using SoltaVex;
using SoltaVex.Services.Debugging;
using TMPro;
using System.Collections.Generic;

public class TradeRewardCurrencyCardDisplay : CurrencyCardDisplay, ICardDisplay, ITradableCardDisplay
{
    [SerializeField] private TextMeshProUGUI _quantityText;
    [SerializeField] private List<CurrencyColor> _currencyColors = new List<CurrencyColor>();

    public override void Setup(ICardDisplayData cardDisplayData)
    {
        TradeData tradeData = cardDisplayData as TradeData;

        // The given currency is used first, and the taken currency only when givesCurrency is
        // None.
        UserData.Currency currency = (tradeData.givesCurrency != UserData.Currency.None) ?
            tradeData.givesCurrency :
            tradeData.takesCurrency;

        _titleText.text = DataManager.instance.uiLocalizationSettings.GetCurrencyString(currency).ToUpper();

        CurrencyColor currencyColor = _currencyColors.Find(color => color.currency == currency);

        // With no matching colour entry, both text colours stay as they were.
        if (currencyColor != null)
        {
            _titleText.color = currencyColor.color;
            _quantityText.color = currencyColor.color;
        }

        _currencyIconImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currency);
        _cardBackingImage.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForCurrency(currency);
    }

    public void SetQuantity(double quantity)
    {
        // F0 rounds to a whole number, so 12.6 shows as x13.
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }
}
