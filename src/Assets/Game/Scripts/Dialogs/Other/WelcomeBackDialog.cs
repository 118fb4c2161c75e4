using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Shown when the player comes back to the game: how long they were away and the cash their automated
/// businesses earned meanwhile.
/// </summary>
public class WelcomeBackDialog : DialogBase
{
    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _youWereGoneText;
    [SerializeField] private TextMeshProUGUI _awayTimeText;
    [SerializeField] private TextMeshProUGUI _youEarnedText;
    [SerializeField] private TextMeshProUGUI _cashEarnedText;
    [SerializeField] private TextMeshProUGUI _whileYouWereAwayText;

    public void Show(TimeSpan awayTime, double cashEarned)
    {
        _titleText.text = UILocalizationSettings.main.welcomeBackTitle.GetLocalized();
        _youWereGoneText.text = UILocalizationSettings.main.welcomeBackYouWereGone.GetLocalized();
        _awayTimeText.text = FormattingUtilities.GetFormattedAwayTime(awayTime);
        _youEarnedText.text = UILocalizationSettings.main.welcomeBackYouEarned.GetLocalized();
        _cashEarnedText.text = FormattingUtilities.GetFormattedNumber(cashEarned, true);
        _whileYouWereAwayText.text = UILocalizationSettings.main.welcomeBackWhileYouWereAway.GetLocalized();
    }
}
