/*
 * Shows a seasonal promo pack with a featured character card, the crate's maximum rewards, a
 * countdown to promo expiry and a price line, and runs the store purchase. Setup must run first,
 * since every other method reads _promoData. Buying subscribes to the store's completion and
 * failure events; each handler removes itself, and OnClosed removes both and stops the countdown.
 * Closing after expiry goes through a last-chance dialog, and only confirming it deactivates the
 * promo and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

using TMPro;
using UnityEngine.Purchasing;

public class SeasonalPromoDialog : PromoDialog
{
    [SerializeField] private GameObject _confirmationOverlay = null;
    [SerializeField] private TextMeshProUGUI _timerText = null;
    [SerializeField] private TextMeshProUGUI _liquorText = null;
    [SerializeField] private TextMeshProUGUI _hashCoinsText = null;
    [SerializeField] protected GameObject _cardQuantityContainer = null;
    [SerializeField] private TextMeshProUGUI _cardQuantityText = null;
    [SerializeField] private TextMeshProUGUI _purchaseValueText = null;
    [SerializeField] private TextMeshProUGUI _cancelButtonText = null;
    [SerializeField] private TextMeshProUGUI _buyButtonText = null;
    [SerializeField] protected GameObject _newBadge = null;
    [SerializeField] protected Image _cardBackingImage = null;
    [SerializeField] protected Image _characterImage = null;
    [SerializeField] protected TextMeshProUGUI _nameText = null;
    [SerializeField] protected TextMeshProUGUI _characterLevelText = null;
    [SerializeField] protected TextMeshProUGUI _cardCountText = null;
    [SerializeField] protected GameObject _cardCountContainer = null;
    /// <summary>
    /// FormerlySerializedAs keeps inspector values saved under the name _cardCoundProgressBar.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("_cardCoundProgressBar")] protected Slider _cardCountProgressBar = null;
    [SerializeField] protected Image _upgradeTypeImage = null;
    [SerializeField] protected TextMeshProUGUI _rarityText = null;

    private SeasonalPromoData _promoData = null;
    private Coroutine _timerCoroutine = null;

    /// <summary>
    /// The featured character. It stays null when the crate has neither a character unlock nor a
    /// specific character card, and the card fields are then left unchanged.
    /// </summary>
    protected CharacterData _characterData;

	public override void Setup(PromoData promoData) {
        _confirmationOverlay.SetActive(false);
        _promoData = promoData as SeasonalPromoData;

        //Card
        var characterUnlocks = _promoData.crateData.GetSortedCharacterUnlocks();
        // A crate that unlocks a character features its first sorted unlock, so the card quantity
        // and owned-card progress widgets are hidden.
        if (characterUnlocks.Count > 0)
        {
            _characterData = characterUnlocks[0];
            _cardQuantityContainer.gameObject.SetActive(false);
            _cardCountContainer.gameObject.SetActive(false);
        }
        else 
        {
            // Otherwise the first specific character card is featured, the new badge is hidden,
            // and owned-card progress is shown for that character.
            var characterCards = _promoData.crateData.GetSpecificCharacterCards();
            if(characterCards.Count > 0)
            {
                _characterData = characterCards[0].Key;
            }
            _newBadge.SetActive(false);
            UpdateCardCountWidget();
        }

        SetupCharacterCard();
        SetupCardCountText();

        // The handle is kept so OnClosed can stop the countdown.
        _timerCoroutine = StartCoroutine(UpdateTimerCoroutine());

        _cancelButtonText.text = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoDontBuyButton.GetLocalized();
        _buyButtonText.text = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoBuyButton.GetLocalized();
        SetupLiquorValueText();
        SetupHashCoinValueText();
        SetupPurchaseValueText();
    }

    public void OnBuyButtonPressed()
    {
        string productName = _promoData.purchaseReferenceName;
        // Handlers are attached before the purchase starts, so a result raised during the call is
        // not missed.
        StoreService.instance.onPurchaseComplete += OnPurchaseComplete;
        StoreService.instance.onPurchaseFailed += OnPurchaseFailed;
        StoreService.instance.PurchaseProductByName(productName, 1);
    }

    #region Overrides

    public override void HandleCloseButtonPress()
    {
        // After expiry, the close is intercepted: the confirmation overlay is shown, and a
        // last-chance dialog receives OnCloseDenied and OnCloseConfirmed as its two callbacks.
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
        // completed purchase. Removing a handler that is absent has no effect on a C# event.
        if (StoreService.instance != null)
        {
            StoreService.instance.onPurchaseComplete -= OnPurchaseComplete;
            StoreService.instance.onPurchaseFailed -= OnPurchaseFailed;
        }
        base.OnClosed(dialog);
    }

    protected override void OnPurchaseComplete(Product product)
    {
        // Only the completion handler is removed here; the failure handler stays attached until
        // OnClosed.
        StoreService.instance.onPurchaseComplete -= OnPurchaseComplete;
        // Passes the promo to the base crate dialog with source and pack-type labels, the crate
        // name and the promo name.
        ShowCrateDialog(_promoData, "In-App Purchase", _promoData.crateData.name, "Seasonal Pack", _promoData.name);
    }

    protected override void OnPurchaseFailed(Product product, string error, PurchaseFailureReason reason)
    {
        StoreService.instance.onPurchaseFailed -= OnPurchaseFailed;
        // User cancellations and an already pending purchase are only logged; any other reason
        // shows an error dialog.
        if (reason != PurchaseFailureReason.UserCancelled && reason != PurchaseFailureReason.ExistingPurchasePending)
        {
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
            {
                var title = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.error.GetLocalized();
                var buttonText = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.okButton.GetLocalized();
                var body = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.purchaseErrorMessage.GetLocalized();
                // Fills the {0} placeholder of the localized message with the reason's enum name,
                // such as PaymentDeclined.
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
        // Shows the crate's maximum, not a guaranteed amount. F0 rounds a fractional value to a
        // whole number, for example 1234.6 becomes 1235, and the currency name follows on a second
        // line.
        var maxReward = _promoData.crateData.GetMaximumLiquorRewardCount();
        var moneyString = string.Format("{0:F0}", maxReward);
        var currencyString = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.Liquor);
        var format = "{0}\n{1}!";
        _liquorText.text = string.Format(format, moneyString, currencyString);
    }

    private void SetupHashCoinValueText()
    {
        // Same layout as the liquor text, for the hash coin maximum.
        var maxReward = _promoData.crateData.GetMaximumHashCoinRewardCount();
        var moneyString = string.Format("{0:F0}", maxReward);
        var currencyString = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.HashCoins);
        var format = "{0}\n{1}!";
        _hashCoinsText.text = string.Format(format, moneyString, currencyString);
    }

    private void SetupCardCountText()
    {
        // Unlike the currency texts, no F0 is applied, so a maximum of 3 shows as x3 and a
        // fractional 2.5 shows as x2.5.
        double cardRewardCount = _promoData.crateData.GetMaximumCardRewardCount();
        _cardQuantityText.text = string.Format("x{0}", cardRewardCount);
    }

    /// <summary>
    /// Protected, so subclasses can call it as well. It does nothing while the dialog is inactive
    /// in the hierarchy or no character is featured.
    /// </summary>
    protected void UpdateCardCountWidget()
    {
        if (_characterData != null && gameObject.activeInHierarchy)
        {
            var character = UserData.current.GetCharacterFromCharacterData(_characterData);
            if (character != null)
            {
                var cardCount = character.GetNumberOfOwnedCards();
                var level = character.level;
                _characterLevelText.text = level.ToString();
                var cost = character.GetUpgradeCosts();
                // With a positive card cost, progress is owned over required: for example, 3 of 10
                // cards gives a bar value of 0.3 and the text 3/10, and the float cast keeps the
                // division fractional. No cost, or a cost of zero cards, shows a full bar and the
                // localized complete text, which also avoids dividing by zero.
                if (cost != null && cost.cards > 0)
                {
                    _cardCountProgressBar.value = (float)cardCount / cost.cards;
                    _cardCountText.text = string.Format("{0}/{1}", cardCount, cost.cards);
                }
                else
                {
                    _cardCountProgressBar.value = 1f;
                    _cardCountText.text = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.complete.GetLocalized();
                }
            }
        }
    }

    private void SetupCharacterCard()
    {
        if (_characterData != null)
        {
            _nameText.text = _characterData.displayName.ToUpper();
            _cardBackingImage.sprite = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForRarity(_characterData.characterRarity);
            _characterImage.sprite = _characterData.cardSprite;

            // The upgrade icon follows what the character boosts. Tap power and all businesses use
            // icons from the core configuration; a single business uses that business's icon when
            // one is set. Any other value leaves the icon unchanged.
            switch (_characterData.businessInfluence)
            {
                case BusinessInfluence.TapPower:
                    {
                        _upgradeTypeImage.sprite = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.fuckOffIcon.asset;
                        break;
                    }
                case BusinessInfluence.One:
                    {
                        if (_characterData.upgradeBusinessData != null)
                        {
                            _upgradeTypeImage.sprite = _characterData.upgradeBusinessData.iconSprite;
                        }
                        break;
                    }
                case BusinessInfluence.All:
                    {
                        _upgradeTypeImage.sprite = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.allBusinessesIconLarge.asset;
                        break;
                    }
            }
            _rarityText.text = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.GetRarityString(_characterData.characterRarity);
        }
    }

    private void SetupPurchaseValueText()
    {
        var format = SoltaVex.Singleton<DataManager>.instance.uiLocalizationSettings.promoValueFormat.GetLocalized();
        // Both values keep this fallback text when the store has no product under the promo's
        // reference name.
        var dollarValue = "<$0>";
        var productFormat = "<$0>";
        var product = StoreService.instance.GetProductByName(_promoData.purchaseReferenceName);
        if (product != null)
        {
            productFormat = product.metadata.localizedPriceString;
            // The shown worth is the store price times the promo's value multiplier, rounded up
            // and formatted as currency of the current culture. For example, a 4.99 price with
            // multiplier 3 gives 14.97, shown as 15.00 in a dollar culture. The store's own price
            // string fills the second format slot.
            decimal realValue = System.Convert.ToDecimal(_promoData.purchaseValueMultiplier) * product.metadata.localizedPrice;
            dollarValue = System.Math.Ceiling(realValue).ToString("C");
        }
        _purchaseValueText.text = string.Format(format, dollarValue, productFormat);
    }

    private void OnCloseDenied()
    {
        _confirmationOverlay.SetActive(false);
    }

    /// <summary>
    /// Deactivates the promo and then calls the base close directly, bypassing this class's
    /// override so the expiry check does not reopen the last-chance dialog.
    /// </summary>
    private void OnCloseConfirmed()
    {
        _confirmationOverlay.SetActive(false);
        PromoService.instance.DeactivatePromo();
        base.HandleCloseButtonPress();
    }

    /// <summary>
    /// Refreshes the remaining time once per second until expiry, then shows the last-chance text
    /// and ends. The expiry is reread from user data on each pass, so a changed expiry takes effect
    /// on the next tick.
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
