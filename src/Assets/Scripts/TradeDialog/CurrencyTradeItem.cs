/*
 * Fills one trade-dialog row for a currency amount. Setup sets the localized currency name and
 * uses the same configured sprite for both the large and small icons. It writes the traded amount.
 * Then it either hides the "you have" bar and label for reward views or shows the user's current
 * balance. Both numbers are formatted with zero decimal places.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyTradeItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _title = null;

    [SerializeField]
    private Image _icon = null;

    [SerializeField]
    private TextMeshProUGUI _givesAmount = null;

    [SerializeField]
    private TextMeshProUGUI _youHaveLabel = null;

    [SerializeField]
    private Image _smallIcon = null;

    [SerializeField]
    private TextMeshProUGUI _youHaveAmount = null;

    [SerializeField]
    private GameObject _youHaveBar = null;

    public void Setup(UserData.Currency currency, double amount, bool isRewardView = false)
    {
        _title.text = UILocalizationSettings.main.GetCurrencyString(currency);
        _icon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currency);
        _smallIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currency);

        _givesAmount.text = FormattingUtilities.GetFormattedNumber(amount, true, decimalPlaces: 0);

        if (isRewardView)
        {
            _youHaveBar.SetActive(false);
            _youHaveLabel.gameObject.SetActive(false);

        }
        else
        {
            _youHaveLabel.text = UILocalizationSettings.main.tradeDialogYouHaveText.GetLocalized();
            // The balance is read once, at Setup; later currency changes do not update this text.
            _youHaveAmount.text = FormattingUtilities.GetFormattedNumber(UserData.current.GetCurrencyQuantity(currency), true, decimalPlaces: 0);
        }
    }
}
