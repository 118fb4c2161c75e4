/*
 * Fills a business card shown as a trade reward. Setup looks up the business definition for the
 * card type and the player's matching business, then shows its icon and its name in upper case.
 * SetQuantity shows the amount awarded, Cleanup does nothing, and no events are subscribed.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Fluidity.App.StateManagement;

public class TradeRewardBusinessCardDisplay : NonInteractableBusinessCardDisplay, ICardDisplay, ITradableCardDisplay
{
    #region Fields

    [SerializeField] private TextMeshProUGUI _quantityText;

    #endregion

    #region ICardDisplay

    public override void Setup(ICardDisplayData cardDisplayData)
    {
        var cardData = cardDisplayData as CardData;

        _businessData = Singleton<DataManager>.instance.GetBusinessDataFromCardType(cardData.cardType);
        _business = UserData.current.GetBusinessFromBusinessData(_businessData);

        _businessIcon.sprite = _businessData.upgradeCardData.icon;
        _nameText.text = _businessData.displayName.ToUpper();
    }

    public override void Cleanup()
    {
    }

    #endregion

    #region ITradableCardDisplay

    public void SetQuantity(double quantity)
    {
        // F0 rounds to whole units, so a quantity of 2.6 shows as "x3".
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }

    #endregion
}
