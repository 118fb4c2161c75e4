using SoltaVex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Goal dialog that appears when popup goalbox is claimed
/// </summary>
public class GoalDialog : DialogBase
{
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Button _closeButton;
    [SerializeField]
    private Text _amountText;

    /// <summary>
    /// Shows the goal dialog with gold added text
    /// </summary>
    /// <param name="amount">Amount of gold</param>
    public void Show(double amount)
    {
        _amountText.text = FormattingUtilities.GetFormattedNumber(amount, true, true, 2, true);

        _closeButton.onClick.AddListener(Close);
        _okButton.onClick.AddListener(Close);
    }
}
