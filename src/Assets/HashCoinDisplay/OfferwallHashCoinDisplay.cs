/*
 * Hash-coin card variant that labels its price as free and sends presses to the offerwall. The buy
 * button sprite shows whether offers are available, checked at setup and on each screen entry. A
 * press does nothing when no offers are available.
 */
using TMPro;

public class OfferwallHashCoinDisplay : StoreHashCoinDisplay
{
    protected override void OnSetup(HashCoinsCardData cardData)
    {
        _priceText.text = DataManager.instance.uiLocalizationSettings.free.GetLocalized();
        UpdateBuyButtonState();
    }

    public override void OnCardPressed()
    {
        bool offerwallAvailable = OfferwallService.instance.offersAreAvailable;
        if (offerwallAvailable)
        {
            OfferwallService.instance.ShowOffers();
        }
    }

    public override void OnScreenEnter()
    {
        UpdateBuyButtonState();
    }

    /// <summary>
    /// Queries offer availability anew on every call, so the sprite follows the service's current
    /// state.
    /// </summary>
    void UpdateBuyButtonState()
    {
        bool offerwallAvailable = OfferwallService.instance.offersAreAvailable;
        if (offerwallAvailable)
        {
            _buyButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonEnabledIcon.asset;
        }
        else
        {
            _buyButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonDisabledIcon.asset;
        }
    }
}
