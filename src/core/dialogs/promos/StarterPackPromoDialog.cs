/*
 * Shows a starter-pack promo with a new-character label, the crate's maximum liquor, hash coin and
 * card rewards, a countdown to expiry and a price line, and runs the store purchase. Setup must
 * run first, as every other method reads _promoData. Buying subscribes to the store's completion
 * and failure events; each handler removes itself when it fires, and OnClosed removes both and
 * stops the countdown. Closing after expiry goes through a last-chance dialog, and only confirming
 * it deactivates the promo.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using UnityEngine.Purchasing;

public class StarterPackPromoDialog : PromoDialog
{
    [SerializeField] private GameObject _confirmationOverlay = null;
    [SerializeField] private TextMeshProUGUI _timerText = null;
    [SerializeField] private TextMeshProUGUI _newCharacterText = null;
    [SerializeField] private TextMeshProUGUI _liquorText = null;
    [SerializeField] private TextMeshProUGUI _hashCoinsText = null;
    [SerializeField] private TextMeshProUGUI _cardCountText = null;
    [SerializeField] private TextMeshProUGUI _purchaseValueText = null;
    [SerializeField] private TextMeshProUGUI _cancelButtonText = null;
    [SerializeField] private TextMeshProUGUI _buyButtonText = null;

    private StarterPackPromoData _promoData = null;
    private Coroutine _timerCoroutine = null;

	public override void Setup(PromoData promoData)
    {
        _confirmationOverlay.SetActive(false);
        // The as cast leaves _promoData null for any other PromoData subtype.
        _promoData = promoData as StarterPackPromoData;
        _timerCoroutine = StartCoroutine(UpdateTimerCoroutine());
        _newCharacterText.text = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoNewCharacter.GetLocalized();
        _cancelButtonText.text = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoDontBuyButton.GetLocalized();
        _buyButtonText.text = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoBuyButton.GetLocalized();
        
        SetupLiquorValueText();
        SetupHashCoinValueText();
        SetupCardCountText();
        SetupPurchaseValueText();
    }

    public void OnBuyButtonPressed()
    {
        string productName = _promoData.purchaseReferenceName;
        // Attached before the purchase starts, so a result raised during the call is not missed.
        StoreService.instance.onPurchaseComplete += OnPurchaseComplete;
        StoreService.instance.onPurchaseFailed += OnPurchaseFailed;
        StoreService.instance.PurchaseProductByName(productName, 1);
    }

    #region Overrides

    public override void HandleCloseButtonPress()
    {
        // Once the promo has expired, closing shows the confirmation overlay and a last-chance
        // dialog with OnCloseDenied and OnCloseConfirmed as its callbacks, instead of closing
        // directly.
        if (PromoService.instance.IsPromoExpired())
        {
            _confirmationOverlay.SetActive(true);
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
            {
                var title = _promoData.lastChanceDialogTitle;
                var body = _promoData.lastChanceDialogContent;
                var buttonText = _promoData.lastChanceDialogButtonText;
                dialog.Initialize(title, body, buttonText, OnCloseDenied, OnCloseConfirmed, false, true);

            });
        }
        else
        {
            base.HandleCloseButtonPress();
        }
    }

    protected override void OnClosed(DialogBase dialog)
    {
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
        }
        // Removes whichever handler is still attached, such as the failure handler after a
        // completed purchase. Removing an absent handler has no effect.
        if (StoreService.instance != null)
        {
            StoreService.instance.onPurchaseComplete -= OnPurchaseComplete;
            StoreService.instance.onPurchaseFailed -= OnPurchaseFailed;
        }
        base.OnClosed(dialog);
    }

    protected override void OnPurchaseComplete(Product product)
    {
        StoreService.instance.onPurchaseComplete -= OnPurchaseComplete;
        // Passes the store transaction ID along with the source and pack-type labels and the promo
        // name.
        ShowCrateDialog(_promoData, "In-App Purchase", product.transactionID, "Starter Pack", _promoData.name);
    }

    protected override void OnPurchaseFailed(Product product, string error, PurchaseFailureReason reason)
    {
        StoreService.instance.onPurchaseFailed -= OnPurchaseFailed;
        // Failures other than a user cancel or an already pending purchase show the error dialog;
        // those two are only logged.
        if (reason != PurchaseFailureReason.UserCancelled && reason != PurchaseFailureReason.ExistingPurchasePending)
        {
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
            {
                var title = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.error.GetLocalized();
                var buttonText = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.okButton.GetLocalized();
                var body = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.purchaseErrorMessage.GetLocalized();
                body = string.Format(body, reason);
                dialog.Initialize(title, body, buttonText, null, null, false, false);
            });
        }
        else
        {
            Debug.LogWarning("Tried to make a purchase while another purchase is pending, or the user cancelled.");
        }
    }

    #endregion //Overrides

    #region Private Utility

    private void SetupLiquorValueText()
    {
        var maxReward = _promoData.crateData.GetMaximumLiquorRewardCount();
        // F0 rounds a fractional maximum to a whole number before the currency name is added on a
        // second line.
        var moneyString = string.Format("{0:F0}", maxReward);
        var currencyString = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.Liquor);
        var format = "{0}\n{1}!";
        _liquorText.text = string.Format(format, moneyString, currencyString);
    }

    private void SetupHashCoinValueText()
    {
        var maxReward = _promoData.crateData.GetMaximumHashCoinRewardCount();
        var moneyString = string.Format("{0:F0}", maxReward);
        var currencyString = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.HashCoins);
        var format = "{0}\n{1}!";
        _hashCoinsText.text = string.Format(format, moneyString, currencyString);
    }

    private void SetupCardCountText()
    {
        double cardRewardCount = _promoData.crateData.GetMaximumCardRewardCount();
        // F0 rounds the maximum card count to a whole number, for example 4.6 gives 5. It is then
        // placed with the pack's localized card rarity into the localized card-count format.
        string cardCountString = string.Format("{0:F0}", cardRewardCount);
        string cardRarityString = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.GetRarityString(_promoData.cardRarity);
        var format = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoCardCountFormat.GetLocalized();
        _cardCountText.text = string.Format(format, cardCountString, cardRarityString);
    }

    private void SetupPurchaseValueText()
    {
        var format = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoValueFormat.GetLocalized();
        // Kept when the store has no product under the promo's reference name.
        var dollarValue = "<$0>";
        var productFormat = "<$0>";
        var product = StoreService.instance.GetProductByName(_promoData.purchaseReferenceName);
        if (product != null)
        {
            productFormat = product.metadata.localizedPriceString;
            // The shown worth is the price times the value multiplier, rounded up and formatted as
            // current-culture currency. For example, 1.99 times 5 is 9.95, shown as 10.00 in a
            // dollar culture. The store's own price string fills the second slot.
            decimal realValue = System.Convert.ToDecimal(_promoData.purchaseValueMultiplier) * product.metadata.localizedPrice;
            dollarValue = System.Math.Ceiling(realValue).ToString("C");
        }
        _purchaseValueText.text = string.Format(format, dollarValue, productFormat);
    }

    private void OnCloseDenied()
    {
        _confirmationOverlay.SetActive(false);
    }

    private void OnCloseConfirmed()
    {
        _confirmationOverlay.SetActive(false);
        PromoService.instance.DeactivatePromo();
        // Calls the base close directly, bypassing this class's override so the expiry check is
        // not repeated after deactivation.
        base.HandleCloseButtonPress();
    }

    /// <summary>
    /// Updates the countdown once a second from the user's stored expiry time; once that time is
    /// reached, it shows the last-chance text and stops.
    /// </summary>
    private System.Collections.IEnumerator UpdateTimerCoroutine()
    {
        while (true)
        {
            var expireTime = UserData.current.promoState.promoExpirationTime;
            var now = TimerService.instance.now;
            if (expireTime > now)
            {
                var timeRemaining = expireTime - TimerService.instance.now;
                var timerText = FormattingUtilities.GetFormattedFriendlyTime(timeRemaining);
                _timerText.text = timerText;
                yield return new WaitForSeconds(1);
            }
            else
            {
                _timerText.text = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoLastChance.GetLocalized();
                yield break;
            }
        }
    }

    #endregion //Private Utility
}
