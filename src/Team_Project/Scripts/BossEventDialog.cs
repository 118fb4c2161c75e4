/*
 * Announces a boss event. It shows the boss name, its description, a stealing message, a tip and
 * the blocked cash amount. Starting the fight opens BossFightDialog and closes this dialog.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BossEventDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _title;

    [SerializeField]
    private TextMeshProUGUI _descriptionText;

    [SerializeField]
    private TextMeshProUGUI _stealingText;

    [SerializeField]
    private Image _bossImage;

    [SerializeField]
    private TextMeshProUGUI _cashBlocked;

    [SerializeField]
    private TextMeshProUGUI _tip;

    private BossData _boss;

    #region Public Functions

    public void Setup(BossData boss)
    {
        // The title format string takes the boss name in upper case. The stealing text on the next
        // lines uses the name as given.
        _title.text = string.Format(UILocalizationSettings.main.bossEventDialogTitle, boss.displayName.ToUpper());
        _descriptionText.text = boss.description;
        _stealingText.text = string.Format(UILocalizationSettings.main.bossEventDialogStealingText, boss.displayName);
        _tip.text = UILocalizationSettings.main.bossEventDialogTip;
        // cashBlocked is read from the current user's boss state, not from the BossData passed in.
        _cashBlocked.text = FormattingUtilities.GetFormattedNumber(UserData.current.bossState.cashBlocked, true, true, 2, true);

        _boss = boss;
    }

    public void StartBossFight()
    {
        // The fight dialog is set up from UserData.current.bossState.currentBoss, not from the
        // boss passed to Setup.
        ScreenManager.instance.ShowDialogAsync<BossFightDialog>("BossFightDialog", true, false, dialog =>
        {
            dialog.Setup(UserData.current.bossState.currentBoss);
        });

        Close();
    }

    #endregion
}
