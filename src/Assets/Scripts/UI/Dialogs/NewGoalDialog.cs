/*
 * Fills the new-goal dialog from a goal's data. It plays the open-menu sound and sets the
 * localized title, icon and requirement text. It then writes an amount line that compares the
 * current payout per second with the goal amount, using a different format when the goal is not
 * yet met.
 */
using SoltaVex.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewGoalDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _title;

    [SerializeField]
    private Image _rewardIcon;

    [SerializeField]
    private TextMeshProUGUI _goalText;

    [SerializeField]
    private TextMeshProUGUI _amountText;

    public void Setup(GoalTargetData goalTargetData)
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1);

        _title.text = UILocalizationSettings.main.newGoalDialogTitle.GetLocalized();
        _rewardIcon.sprite = goalTargetData.GetGoalIcon(true);
        _goalText.text = goalTargetData.GetRequirementText();

        double payoutPerSecond = 0;
        // GetRequiredAmount returns the goal amount and also writes the current payout per second
        // into the ref argument.
        double goalAmount = goalTargetData.GetRequiredAmount(ref payoutPerSecond);
        // Goals that ask to collect cash or liquor, or a dynamic cash amount above zero, have
        // their payout per second zeroed. Such a goal reads as not met whenever its amount is
        // above zero.
        if (goalTargetData.cashCollectRequired > 0
            || goalTargetData.liquorCollectRequired > 0
            || (goalTargetData.dynamicCashCollectRequired != null && UserData.current.GetGoalDynamicCashRequired(goalTargetData) > 0))
        {
            payoutPerSecond = 0;
        }

        string payoutPerSecondFormatted = FormattingUtilities.GetFormattedNumber(payoutPerSecond, true, true, 2, true);
        string goalAmountFormatted = FormattingUtilities.GetFormattedNumber(goalAmount, true, true, 2, true);
        
        // For example, 120 per second against a goal of 500 uses the not-met formatting, while 500
        // or more uses the plain one.
        if (payoutPerSecond < goalAmount)
        {
            _amountText.text = UILocalizationSettings.main.newGoalDialogAmountNotMetFormatting.FormatLocalized(payoutPerSecondFormatted, goalAmountFormatted);
        }
        else
        {
            _amountText.text = UILocalizationSettings.main.newGoalDialogAmountFormatting.FormatLocalized(payoutPerSecondFormatted, goalAmountFormatted);
        }
    }
}
