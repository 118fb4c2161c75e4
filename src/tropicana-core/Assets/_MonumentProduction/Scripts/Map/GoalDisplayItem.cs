/*
 * Shows one goal slot: its requirement title and icon, plus either a progress bar with
 * current/required text or a claim button once the goal can be claimed. GoalDisplay calls Setup
 * with a goal's data, Refresh on later HUD updates and Cleanup to detach it. While no data is
 * attached, SetState and Refresh do nothing. Pressing claim opens a dialog for the attached goal
 * and refreshes the slot when that dialog closes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoalDisplayItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private Image _goalIcon;
    [SerializeField] private Image _rewardIcon;
    [SerializeField] private Image _unclaimedGoalBacking;
    [SerializeField] private ProgressBar _progressBar;
    [SerializeField] private TextMeshProUGUI _progressText;
    [SerializeField] private GameObject _claimButton;
    [SerializeField] private Image _claimButtonRewardIcon;
    [SerializeField] private Animator _animator;

    public ProgressBar progressBar
    {
        get { return _progressBar; }
    }

    public TextMeshProUGUI progressText
    {
        get { return _progressText; }
    }

    public GameObject claimButton
    {
        get { return _claimButton; }
    }

    /// <summary>
    /// The attached goal. Null marks the slot as empty, and GoalDisplay then treats it as needing a
    /// fresh Setup.
    /// </summary>
    private GoalTargetData _goalTargetData;

    public GoalTargetData goalTargetData
    {
        get
        {
            return _goalTargetData;
        }
    }

    /// <summary>
    /// goalTargetData must not be null, because the title and icon are read from it straight away.
    /// The animator state follows the user's goalsOpen flag.
    /// </summary>
    public void Setup(GoalTargetData goalTargetData)
    {
        _goalTargetData = goalTargetData;
        _titleText.text = _goalTargetData.GetRequirementText();
        _goalIcon.sprite = _goalTargetData.GetGoalIcon(false);
        SetState(UserData.current.goalsOpen ? "Opened" : "Closed");
        Refresh();
    }

    public void Cleanup()
    {
        _goalTargetData = null;
    }

    /// <summary>
    /// state is an animator trigger name, such as the "Opened" or "Closed" used by callers. isReady
    /// is updated alongside it so the animator reflects whether the goal can be claimed.
    /// </summary>
    public void SetState(string state)
    {
        if (_goalTargetData != null)
        {
            _animator.SetBool("isReady", _goalTargetData.CanClaimGoal());
            _animator.SetTrigger(state);
        }
    }

    public void Refresh()
    {

        if (_goalTargetData == null)
        {
            return;
        }

        _animator.SetBool("isReady", _goalTargetData.CanClaimGoal());
        // Claimable: hides the progress visuals and shows an enabled claim button with the reward
        // icon.
        if (_goalTargetData.CanClaimGoal())
        {
            _progressBar.gameObject.SetActive(false);
            _goalIcon.gameObject.SetActive(false);
            _claimButton.gameObject.SetActive(true);
            _claimButton.GetComponent<Button>().interactable = true;
            _unclaimedGoalBacking.GetComponent<Image>().enabled = false;
            _rewardIcon.gameObject.SetActive(false);
            _claimButtonRewardIcon.sprite = _goalTargetData.GetRewardIcon();
        }
        else
        {
            _unclaimedGoalBacking.GetComponent<Image>().enabled = true;
            _rewardIcon.sprite = _goalTargetData.GetRewardIcon();
            _goalIcon.gameObject.SetActive(true);
            _rewardIcon.gameObject.SetActive(true);
            _progressBar.gameObject.SetActive(true);
            _claimButton.gameObject.SetActive(false);
            double current = 0;
            // GetRequiredAmount returns the required total and writes the current amount through
            // the ref argument. Example: current 250 and total 1000 give progress 0.25.
            double total = _goalTargetData.GetRequiredAmount(ref current);
            _progressBar.progress = (float)(current / total);
            int currentDecimals = 0;
            int totalDecimals = 0;

            // Values above 10000 get one decimal place. If both formatted strings still match, the
            // check below retries with the third formatter argument set to false. If those also
            // match, both values are formatted again with two decimals, so a value just short of
            // its total, such as 12340 of 12350, does not display as equal to it.
            if (current > 10000f)
            {
                currentDecimals = 1;
            }

            if (total > 10000f)
            {
                totalDecimals = 1;
            }
            
            string currentStr = FormattingUtilities.GetFormattedNumber(current, true, true, decimalPlaces:currentDecimals);
            string totalStr = FormattingUtilities.GetFormattedNumber(total, true, true, decimalPlaces:totalDecimals);

            if (total > 10000f && currentStr == totalStr)
            {
                string currentStrWOSuffix = FormattingUtilities.GetFormattedNumber(current, true, false, decimalPlaces:currentDecimals);
                string totalStrWOSuffix = FormattingUtilities.GetFormattedNumber(total, true, false, decimalPlaces:totalDecimals);
            
                if (currentStrWOSuffix == totalStrWOSuffix)
                {
                    currentDecimals = 2;
                    totalDecimals = 2;
                    currentStr = FormattingUtilities.GetFormattedNumber(current, true, true, decimalPlaces:currentDecimals);
                    totalStr = FormattingUtilities.GetFormattedNumber(total, true, true, decimalPlaces:totalDecimals);
                }
            }

            _progressText.SetText(currentStr + "/" + totalStr);
        }
    }

    /// <summary>
    /// Disables the button first to block double claims. With data attached, it interrupts any
    /// running map breakpoint sequences and opens the claim dialog. The dialog reads
    /// _goalTargetData when it finishes loading, not when the button was pressed, and calls Refresh
    /// when closed. With no data attached, the button is re-enabled.
    /// </summary>
    public void HandleClaimButtonPressed()
    {
        _claimButton.GetComponent<Button>().interactable = false;

        if (_goalTargetData != null)
        {
            if (ScreenManager.instance.mapScreen.GetBreakpointSequenceCount() > 0)
            {
                ScreenManager.instance.mapScreen.InterruptBreakpointSequences();
            }
            ScreenManager.instance.ShowDialogAsync<GoalClaimedDialog>("GoalClaimedDialog", true, false, (GoalClaimedDialog dialog) =>
            {
                dialog.Setup(_goalTargetData);
                dialog.onClosed += closedDialog =>
                {
                    Refresh();
                };
            });
        }
        else
        {
            if (_claimButton != null)
            {
                _claimButton.GetComponent<Button>().interactable = true;
            }
        }
    }
}
