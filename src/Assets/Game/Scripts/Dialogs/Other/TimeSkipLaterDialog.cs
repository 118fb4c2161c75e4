/*
 * Fills in the time-skip result dialog from the card's skip length and the reward, then on close
 * bursts that reward as cash from the dialog's middle before the base close runs. Setup must be
 * called before the close, since the close uses the reward Setup stored.
 */
using SoltaVex.Core;
using TMPro;
using UnityEngine;

/// <summary>
/// Shown after a time skip was bought: how much later it now is and the cash earned in the skipped time.
/// </summary>
public class TimeSkipLaterDialog : DialogBase
{
    private const int HOURS_PER_DAY = 24;

    [SerializeField] private TextMeshProUGUI _laterText;
    [SerializeField] private TextMeshProUGUI _completeText;
    [SerializeField] private TextMeshProUGUI _rewardText;
    [SerializeField] private TextMeshProUGUI _buttonText;

    private double _reward;

    public void Setup(TimeSkipCardData timeSkipData, double reward)
    {
        int hours = timeSkipData.timeSkipRewardLength;
        // Only whole days are shown as days. For example, 48 hours reads as 2 days, while 36 hours
        // and 12 hours stay in hours, so the text never shows a fraction of a day.
        bool inDays = hours >= HOURS_PER_DAY && hours % HOURS_PER_DAY == 0;
        int amount = inDays ? hours / HOURS_PER_DAY : hours;

        if (inDays)
        {
            _laterText.text = UILocalizationSettings.main.timeSkipDaysLaterDialogText.FormatLocalized(amount);
            _completeText.text = UILocalizationSettings.main.timeSkipCompleteDaysDialogText.FormatLocalized(amount);
        }
        else
        {
            _laterText.text = UILocalizationSettings.main.timeSkipHoursLaterDialogText.FormatLocalized(amount);
            _completeText.text = UILocalizationSettings.main.timeSkipCompleteHoursDialogText.FormatLocalized(amount);
        }

        // Kept for HandleCloseButtonPress. If Setup never ran, it stays 0 and the close bursts no
        // cash.
        _reward = reward;
        _rewardText.text = FormattingUtilities.GetFormattedNumber(reward, true);
        _buttonText.text = UILocalizationSettings.main.timeSkipCompleteButtonText.GetLocalized();
    }

    public override void HandleCloseButtonPress()
    {
        // The burst starts at the center of the dialog's world rect and runs before the base
        // close.
        LootExplosion.ExplodeCash(_reward, (transform as RectTransform).GetWorldRect().center, false, isOffset: true);
        base.HandleCloseButtonPress();
    }
}
