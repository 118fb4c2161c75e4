/*
 * Confirms a store purchase and pays it out visually. Setup fills the text and currency image from
 * the card data and keeps the card and callback. The close button spawns a loot explosion of the
 * reward and then closes. Setup must run first, because the close handler reads _cardData.
 */
using UnityEngine;
using TMPro;
using SoltaVex.Core;

public class PurchaseSuccessfulDialog : DialogBase
{
    [SerializeField]
    TextMeshProUGUI _titleText;

    [SerializeField]
    TextMeshProUGUI _contentText;

    [SerializeField]
    UnityEngine.UI.Image _currencyImage;

    IStoreCurrencyCardData _cardData;

    System.Action _onAllItemsCollected;

    public void Setup(IStoreCurrencyCardData cardData, System.Action onAllItemsCollected)
    {
        _titleText.text = DataManager.instance.uiLocalizationSettings.purchaseSuccessful.GetLocalized();

        // The currency name is inserted as {0} into the localized success message.
        string purchaseSuccessfulMessage = DataManager.instance.uiLocalizationSettings.GetCurrencyString(cardData.rewardCurrency);
        string purchaseSuccessfulMessageFormat = DataManager.instance.uiLocalizationSettings.purchaseSuccessfulMessage.GetLocalized();
        _contentText.text = string.Format(purchaseSuccessfulMessageFormat, purchaseSuccessfulMessage);
        _cardData = cardData;
        _onAllItemsCollected = onAllItemsCollected;
        _currencyImage.sprite = _cardData.displaySprite;
        _currencyImage.SetNativeSize();
    }

    public override void HandleCloseButtonPress()
    {
        // Loot starts from the centre of the dialog's rect in world space.
        Vector3 spawnPosition = (transform as RectTransform).GetWorldRect().center;

        // Only Cash and HashCoins spawn loot; for any other currency nothing is exploded and
        // _onAllItemsCollected is not passed on here.
        switch (_cardData.rewardCurrency)
        {
            case UserData.Currency.Cash:
                LootExplosion.ExplodeCash(_cardData.rewardQuantity, spawnPosition, false, onAllItemsCollected: _onAllItemsCollected, isOffset: true);
                break;
            case UserData.Currency.HashCoins:
                LootExplosion.ExplodeHashcoins(_cardData.rewardQuantity, spawnPosition, false, onAllItemsCollected: _onAllItemsCollected, isOffset: true);
                break;
        }
        base.HandleCloseButtonPress();
    }};
