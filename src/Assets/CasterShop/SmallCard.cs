/*
 * Shows one store card for either a liquor offer or a hash-coin offer, and opens SmallCardDialog
 * when the card is pressed. Setup stores both data objects and fills in the name, reward and
 * currency icon. It then calls Refresh, which rewrites the price text; OnScreenEnter runs the same
 * refresh again. When both data objects are set, the display uses the liquor data, but the press
 * handler checks the hash-coin data first. In either case both objects are passed on to the
 * dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SmallCard : MonoBehaviour
{
    [SerializeField]
    private Image _background;
    [SerializeField]
    private TextMeshProUGUI _cardName;
    [SerializeField]
    private Image _frameBackground;
    [SerializeField]
    private Image _rewardImage;
    [SerializeField]
    private TextMeshProUGUI _rewardQuantity;
    [SerializeField]
    private Image _purchaseCurrency;
    [SerializeField]
    private TextMeshProUGUI _purchaseQuantity;

    private StoreLiquorCardData _liquorCardData;
    private HashCoinsCardData _hashCoinsCardData;

    public StoreLiquorCardData liquorCardData { get { return _liquorCardData; } }
    public HashCoinsCardData hashCoinsCardData { get { return _hashCoinsCardData; } }

    /// <summary>
    /// Either argument may be null. If both are null, no fields are filled in, and Refresh then
    /// does nothing either.
    /// </summary>
    public void Setup(StoreLiquorCardData liquorCardData, HashCoinsCardData hashCoinsCardData)
    {
        _liquorCardData = liquorCardData;
        _hashCoinsCardData = hashCoinsCardData;

        if (_liquorCardData != null)
        {
            _cardName.text = _liquorCardData.displayName;
            _rewardImage.sprite = DataManager.instance.storeConfigurationData.GetLiquorImageFromLiquorImageType(_liquorCardData.liquorCardImageType);
            _rewardQuantity.text = string.Format("x{0}", _liquorCardData.liquorRewardQuantity);

            // A USD price hides the currency icon, and Refresh shows a dollar sign in its place.
            // Any other currency shows its sprite beside a bare number.
            if (_liquorCardData.purchaseCurrency == UserData.Currency.USD)
            {
                _purchaseCurrency.gameObject.SetActive(false);
            }
            else
            {
                _purchaseCurrency.gameObject.SetActive(true);
                _purchaseCurrency.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(_liquorCardData.purchaseCurrency);
            }
        }
        else if (_hashCoinsCardData != null)
        {
            _cardName.text = _hashCoinsCardData.displayName;
            _rewardQuantity.text = string.Format("x{0}", _hashCoinsCardData.rewardQuantity);

            // This raw number is replaced at once. HashCoinsCardData always reports USD, so the
            // branch below runs and writes the store's localized price, and Refresh writes it
            // again.
            _purchaseQuantity.text = _hashCoinsCardData.purchasePrice.ToString();

            if (_hashCoinsCardData.purchaseCurrency == UserData.Currency.USD)
            {
                _purchaseCurrency.gameObject.SetActive(false);
                _purchaseQuantity.text = StoreService.instance.GetLocalizedPrice(_hashCoinsCardData.storeProductName);
            }
            else
            {
                _purchaseCurrency.gameObject.SetActive(true);
                _purchaseCurrency.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(_hashCoinsCardData.purchaseCurrency);
            }
        }

        // Refresh fills the price text from the same data, so its branches must stay in step with
        // the ones above.
        Refresh();
    }

    public void OnScreenEnter()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (_liquorCardData != null)
        {
            if (_liquorCardData.purchaseCurrency == UserData.Currency.USD)
            {
                // For example, a USD price of 5 shows as "$5".
                _purchaseQuantity.text = "$" + _liquorCardData.purchasePrice.ToString();
            }
            else
            {
                _purchaseQuantity.text = _liquorCardData.purchasePrice.ToString();
            }
        }
        else if (_hashCoinsCardData != null)
        {
            if (_hashCoinsCardData.purchaseCurrency == UserData.Currency.USD)
            {
                _purchaseQuantity.text = StoreService.instance.GetLocalizedPrice(_hashCoinsCardData.storeProductName);
            }
            else
            {
                _purchaseQuantity.text = _hashCoinsCardData.purchasePrice.ToString();
            }
        }
    }

    public void OnCardPressed()
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
        // Hash-coin data is checked before liquor data here, the reverse of the order used in
        // Setup and Refresh.
        if (_hashCoinsCardData != null)
        {
            // A card priced at zero or below opens no dialog, though the sound above has already
            // played.
            if (_hashCoinsCardData.purchasePrice > 0.0d)
            {
                ScreenManager.instance.ShowDialogAsync<SmallCardDialog>("SmallCardDialog", true, false, (dialog) =>
                {
                    dialog.Setup(_liquorCardData, _hashCoinsCardData);
                });
            }
        }
        else if (_liquorCardData != null)
        {
            if (_liquorCardData.purchasePrice > 0.0d)
            {
                ScreenManager.instance.ShowDialogAsync<SmallCardDialog>("SmallCardDialog", true, false, (dialog) =>
                {
                    dialog.Setup(_liquorCardData, _hashCoinsCardData);
                });
            }
        }
    }    
}
