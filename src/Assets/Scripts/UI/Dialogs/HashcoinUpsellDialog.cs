/*
 * Builds the upsell dialog shown when the player wants hashcoins, offering two routes: buying them
 * in the store or earning free ones from the offerwall. Setup fills the localized texts and greys
 * out the free-coins button image when no offers are loaded. Each button handler acts on shared
 * singletons (ScreenManager, OfferwallService) rather than on state kept by the dialog.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class HashcoinUpsellDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _dialogText;

    [SerializeField]
    private TextMeshProUGUI _buyHashcoinsText;

    [SerializeField]
    private Button _buyHashcoinsButton;

    [SerializeField]
    private TextMeshProUGUI _freeHashcoinsText;

    [SerializeField]
    private Button _freeHashcoinsButton;

    [SerializeField]
    private Image _freeHashcoinsButtonImage;

    public void Setup()
    {
        _dialogText.text = DataManager.instance.uiLocalizationSettings.hashcoinUpsellTitle.GetLocalized();
        _buyHashcoinsText.text = DataManager.instance.uiLocalizationSettings.hashcoinUpsellGetHashcoins.GetLocalized();
        _freeHashcoinsText.text = DataManager.instance.uiLocalizationSettings.hashcoinUpsellFreeHashcoins.GetLocalized();

        // Offer availability is read once here only to choose the button sprite; the button stays
        // clickable, so the press handler checks availability again.
        bool available = OfferwallService.instance.offersAreAvailable;

        if (!available)
        {
            _freeHashcoinsButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonDisabledIcon.asset;
        }
    }

    public void OnBuyHashcoinsButtonPressed()
    {
        // The store screen is shown first so that storeScreen is active before its scroll
        // coroutine starts; the dialog then closes itself.
        ScreenManager.instance.ShowScreen(ScreenID.Store);
        ScreenManager.instance.storeScreen.StartScrollToHashCoinsCoroutine();
        Close();
    }

    public void OnFreeHashcoinsButtonPressed()
    {
        // This is read at press time, not taken from Setup, so offers that load after the dialog
        // opened can still be shown; when none are available the press does nothing.
        bool available = OfferwallService.instance.offersAreAvailable;
        if (available)
        {
            OfferwallService.instance.ShowOffers();
        }
    }
}
