/*
 * Asks the player whether to watch a rewarded video for liquor and reports the answer to an
 * IVideoAdHandler. Initialize must run first: it stores the handler and fills the localized texts,
 * a randomly chosen message and the configured reward amount. Each of the three exits reports a
 * different result to the handler before the dialog closes: closing means delayed, watching means
 * started and cancelling means canceled.
 */
using UnityEngine;
using TMPro;

public class LiquorAdConfirmDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _messageText;

    [SerializeField]
    private TextMeshProUGUI _watchToGetVideoText;

    [SerializeField]
    private TextMeshProUGUI _watchButtonText;

    [SerializeField]
    private TextMeshProUGUI _cancelButtonText;

    [SerializeField]
    private TextMeshProUGUI _liquorAmountText;

    /// <summary>
    /// Used by every button handler without a null check, so Initialize has to be called before any
    /// button can be pressed.
    /// </summary>
    private IVideoAdHandler _controller;

    public void Initialize(IVideoAdHandler controller)
    {
        _controller = controller;

        _titleText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsDialogTitle.GetLocalized();
        _messageText.text = DataManager.instance.uiLocalizationSettings.GetRandomLiquorDialog();
        _watchToGetVideoText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsWatchVideo.GetLocalized();
        _watchButtonText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsWatchNow.GetLocalized();
        _cancelButtonText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsCancel.GetLocalized();

        double reward = DataManager.instance.adMediationConfigurationData.liquorVideoAdReward;
        // F0 drops the fraction, so a configured reward of 3.4 displays as "x3".
        _liquorAmountText.text = string.Format("x{0:F0}", reward);
    }

    public override void HandleCloseButtonPress()
    {
        // The handler is told the video was delayed before the base close runs, so closing through
        // the close button is not treated as a cancel.
        _controller.OnVideoWatchDelayed();

        base.HandleCloseButtonPress();
    }

    public void HandleWatchButtonPressed()
    {
        _controller.OnVideoWatchStarted();

        Close();
    }

    public void HandleCancelButtonPressed()
    {
        _controller.OnVideoWatchCanceled();

        Close();
    }
}
