/*
 * Shows the result of a lost boss fight: the boss art, the loss text, the blocked cash and a tip.
 * Confirming switches to the business upgrade screen. Any close removes the boss event from the
 * business that spawned it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BossLoseDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _lossingDescription;

    [SerializeField]
    private Image _bossImage;

    [SerializeField]
    private TextMeshProUGUI _cashAmount;

    [SerializeField]
    private TextMeshProUGUI _tip;

    #region Public Functions

    public void Setup(BossData boss)
    {
        _bossImage.sprite = boss.largeSprite;
        _lossingDescription.text = boss.playerLostDescription;
        _cashAmount.text = FormattingUtilities.GetFormattedNumber(UserData.current.bossState.cashBlocked, true, true, 2, true);
        _tip.text = UILocalizationSettings.main.bossLoseDialogTip;
    }

    /// <summary>
    /// The screen switch is requested before Close.
    /// </summary>
    public void OnConfirmation()
    {
        // Switch Screens
        ScreenManager.instance.ShowScreen(ScreenID.BusinessUpgrade);

        Close();
    }

    /// <summary>
    /// The boss event is removed on every close, not only on confirmation. It happens before the
    /// base close handling runs.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        UserData.current.bossState.bossSpawningBusiness.RemoveBossEvent();
        base.OnClosed(dialog);
    }
    #endregion
}
