/*
 * Hash-coin card variant sold through the platform store. Setup and each screen entry show the
 * reward quantity and look up the localized price by store product name. A missing price shows
 * "N/A" with the disabled buy icon, and pressing that card does nothing. A priced card plays a
 * sound and opens SmallCardDialog with only the hash-coin data.
 */
using TMPro;

public class PurchasableHashCoinDisplay : StoreHashCoinDisplay
{
    [UnityEngine.SerializeField]
    private TextMeshProUGUI _quantityText = null;

    protected override void OnSetup(HashCoinsCardData cardData)
    {
        _quantityText.text = string.Format("x{0}", _cardData.rewardQuantity);
        UpdateCardPrice();
    }

    public override void OnScreenEnter()
    {
        _quantityText.text = string.Format("x{0}", _cardData.rewardQuantity);
        UpdateCardPrice();
    }

    public override void OnCardPressed()
    {
        string productPrice = StoreService.instance.GetLocalizedPrice(_cardData.storeProductName);
        // A null or empty price string counts as the product being unavailable, the same test
        // UpdateCardPrice uses to show "N/A".
        if (!string.IsNullOrEmpty(productPrice))
        {
            AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
            ScreenManager.instance.ShowDialogAsync<SmallCardDialog>("SmallCardDialog", true, false, (dialog) =>
            {
                dialog.Setup(null, _cardData);
            });
        }
    }

    void UpdateCardPrice()
    {
        string productName = _cardData.storeProductName;
        string productPrice = StoreService.instance.GetLocalizedPrice(productName);
        if (!string.IsNullOrEmpty(productPrice))
        {
            _priceText.text = productPrice;
            // The buy button image is optional; a null one is skipped and only the price text
            // changes.
            if (_buyButtonImage != null)
            {
                _buyButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonEnabledIcon.asset;
            }
        }
        else
        {
            _priceText.text = "N/A";
            if (_buyButtonImage != null)
            {
                _buyButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonDisabledIcon.asset;
            }
        }
    }
}
