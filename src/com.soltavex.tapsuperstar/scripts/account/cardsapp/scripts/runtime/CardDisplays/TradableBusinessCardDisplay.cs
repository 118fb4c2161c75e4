/*
 * Fills a business card in the trade dialog. Setup looks up the business definition and the
 * player's business from the card type, shows the icon and upper-cased name, and calls Refresh. It
 * then subscribes to business upgrades and the current user's liquor and card events, and sets the
 * localized "you have" label. SetQuantity shows the traded amount without decimals.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Fluidity.App.StateManagement;

public class TradableBusinessCardDisplay : NonInteractableBusinessCardDisplay, ICardDisplay, ITradableCardDisplay
{
    #region Fields

    [SerializeField] private TextMeshProUGUI _quantityText;
    [SerializeField] private TextMeshProUGUI _youHaveText;

    #endregion

    #region ICardDisplay

    public override void Setup(ICardDisplayData cardDisplayData)
    {
        var cardData = cardDisplayData as CardData;

        _businessData = Singleton<DataManager>.instance.GetBusinessDataFromCardType(cardData.cardType);
        _business = UserData.current.GetBusinessFromBusinessData(_businessData);

        _businessIcon.sprite = _businessData.upgradeCardData.icon;
        _nameText.text = _businessData.displayName.ToUpper();

        Refresh();

        // These handlers are attached after the first Refresh, so they only react to later
        // changes.
        _business.onUpgraded += HandleBusinessUpgraded;

        UserData.current.onLiquorsChanged += HandleLiquorChanged;
        UserData.current.cards.onCardsChanged += HandleCardsChanged;
        _youHaveText.text = Singleton<DataManager>.instance.uiLocalizationSettings.tradeDialogYouHaveText.GetLocalized();
    }

    #endregion

    #region ITradableCardDisplay

    public void SetQuantity(double quantity)
    {
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }

    #endregion
}
