/*
 * Shows the reward confirmation after a liquor video ad finishes. Initialize fills the title, a
 * randomly chosen awarded message, the button label and the configured reward amount. Nothing else
 * in the class acts on it.
 */
using UnityEngine;
using TMPro;

public class LiquorAdSuccessfulDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _messageText;

    [SerializeField]
    private TextMeshProUGUI _heresSomeLiquorText;

    [SerializeField]
    private TextMeshProUGUI _okButtonText;

    [SerializeField]
    private TextMeshProUGUI _liquorAmountText;

    public void Initialize()
    {
        _titleText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsDialogTitle.GetLocalized();
        _messageText.text = DataManager.instance.uiLocalizationSettings.GetRandomAwardedLiquorDialog();
        _heresSomeLiquorText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsHeresLiquor.GetLocalized();
        _okButtonText.text = DataManager.instance.uiLocalizationSettings.decent.GetLocalized();

        double reward = DataManager.instance.adMediationConfigurationData.liquorVideoAdReward;
        // This uses the same format as the confirm dialog, so both show the same rounded amount,
        // for example "x5" for a reward of 5.
        _liquorAmountText.text = string.Format("x{0:F0}", reward);
    }
}
