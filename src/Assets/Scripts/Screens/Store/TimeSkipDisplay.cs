/*
 * Shows one time skip offer on a small store card. Setup fills in the name, icon and price from
 * the card data and sets the affordability badge, Refresh rechecks that badge later, and a press
 * opens a confirmation dialog for the same data. Setup must run before Refresh or a press, since
 * both read _cardData.
 */
using DG.Tweening;
using SoltaVex;
using SoltaVex.Services.Analytics;
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeSkipDisplay : MonoBehaviour
{
    #region Editor Variables
    [SerializeField]
    TextMeshProUGUI _nameText;
    [SerializeField]
    Color _nameTextColor = Color.black;
    [SerializeField]
    Image _iconImage;
    [SerializeField]
    TextMeshProUGUI _priceText;
    [SerializeField]
    Image _notificationIconImage;
    #endregion

    #region Private Variables
    private TimeSkipCardData _cardData;
    #endregion

    #region Public Functions
    public void Setup(TimeSkipCardData cardData)
    {
        _cardData = cardData;

        _nameText.text = _cardData.displayName.GetLocalized().ToUpper();
        _nameText.color = _nameTextColor;
        _iconImage.sprite = _cardData.displaySprite;
        // double.ToString formats with the current culture, so a fractional price shows that
        // culture's decimal separator.
        _priceText.text = _cardData.purchasePrice.ToString();

        // The badge is optional; when it is assigned, it shows only if the player can afford the
        // price in the card's currency.
        if (_notificationIconImage != null)
        {
            if (UserData.current.CanAfford(cardData.purchaseCurrency, cardData.purchasePrice))
                _notificationIconImage.gameObject.SetActive(true);
            else
                _notificationIconImage.gameObject.SetActive(false);
        }
    }

    public void Refresh()
    {
        if (_notificationIconImage != null)
            if (UserData.current.CanAfford(_cardData.purchaseCurrency, _cardData.purchasePrice))
                _notificationIconImage.gameObject.SetActive(true);
            else
                _notificationIconImage.gameObject.SetActive(false);
    }

    public void OnCardPressed()
    {
        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.openMenu.asset, 1f);

        // The dialog is opened by name and set up in the callback, with only the third argument
        // filled: this card's time skip data.
        ScreenManager.instance.ShowDialogAsync<SmallCardDialog>("TimeSkipConfirmDialog", true, false, (SmallCardDialog dialog) => {
            dialog.Setup(null, null, _cardData);
        });
    }
    #endregion
}
