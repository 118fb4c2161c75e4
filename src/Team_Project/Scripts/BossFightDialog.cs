/*
 * Runs a timed boss fight. Setup picks a random special character and starts a countdown timer and
 * a per-frame coroutine. Each tap plays the character's attack animation and lowers the boss's
 * health. The coroutine updates the timer and boss bars each frame. If health reaches zero, it
 * opens BossWinDialog and closes this dialog. If the timer ends first, HandleTimerFinished opens
 * BossLoseDialog instead. OnClosed cancels the timer and stops the coroutine, so whichever outcome
 * closes the dialog first stops the other path from also running.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Random = System.Random;

public class BossFightDialog : DialogBase
{
    [SerializeField]
    private ProgressBar _BossBar;

    [SerializeField]
    private ProgressBar _TimerBar;

    [SerializeField]
    private TMPro.TextMeshProUGUI _TimerText;

    [SerializeField]
    private Image _bossImage;

    [SerializeField]
    private Image _characterImage;

    [SerializeField]
    private Animator _characterController;

    private Coroutine _bossFightCoroutine;

    /// <summary>
    /// This field is static and is replaced with a new generator on every Setup call.
    /// </summary>
    private static Random rnd;
    private TimerService.TimerEventRequest _bossFightTimer;

    private BossData _boss;
    /// <summary>
    /// The value is -1 until Setup copies the boss's full health into it.
    /// </summary>
    private double _bossCurrentHealth = -1;
    private SpecialCharacter _character; 

    #region Public Functions

    public void Setup(BossData boss)
    {
        _bossImage.sprite = boss.largeSprite;
        _boss = boss;
        _bossCurrentHealth = boss.bossHealth;
        rnd = new Random();
        Array values = Enum.GetValues(typeof(SpecialCharacter));
        // Random.Next's upper bound is exclusive, so the index runs from 1 to Length-1 and the
        // first value in GetValues order is never chosen. For example, with four enum values, the
        // indices are 1, 2 or 3.
        _character = (SpecialCharacter)values.GetValue(rnd.Next(1, values.Length));

        switch (_character)
        {
            case SpecialCharacter.Bubbles:
                _characterController.SetTrigger("BubblesIdle");
                break;
            case SpecialCharacter.Julian:
                _characterController.SetTrigger("JulianIdle");
                break;
            case SpecialCharacter.Ricky:
                _characterController.SetTrigger("RickyIdle");
                break;
        }

        // The trigger spans from now to now plus bossFightDuration seconds and calls
        // HandleTimerFinished when it completes. The id set on the next line labels it.
        _bossFightTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(_boss.bossFightDuration), HandleTimerFinished, false);
        _bossFightTimer.id = "BOSS FIGHT";
        _bossFightCoroutine = StartCoroutine(BossFightSequence());
    }

    /// <summary>
    /// Cancelling the timer and stopping the coroutine here means a win close stops the lose
    /// callback, and a lose close stops the win check.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);

        if (_bossFightTimer != null)
        {
            TimerService.instance.CancelTrigger(ref _bossFightTimer);
            _bossFightTimer = null;
        }

        if (_bossFightCoroutine != null)
        {
            StopCoroutine(_bossFightCoroutine);
            _bossFightCoroutine = null;
        }
    }

    public void OnScreenTapped()
    {
        if (_character != SpecialCharacter.None)
        {
            switch (_character)
            {
                case SpecialCharacter.Bubbles:
                    _characterController.SetTrigger("BubblesFight");
                    break;
                case SpecialCharacter.Julian:
                    _characterController.SetTrigger("JulianFight");
                    break;
                case SpecialCharacter.Ricky:
                    _characterController.SetTrigger("RickyFight");
                    break;
            }
        }

        // Each tap subtracts the configured tap power with no lower clamp, so health can go below
        // zero.
        _bossCurrentHealth -= DataManager.instance.bossConfigurationData.GetPlayerTapPower();
    }

    #endregion

    #region Private Functions

    private IEnumerator BossFightSequence()
    {
        while (true)
        {
            if (_bossFightTimer != null)
            {
                _TimerBar.progress = _bossFightTimer.progressionPercent;
                // TimeSpan.Seconds is the 0–59 seconds component, not the total. For example, 75
                // seconds remaining shows "15s".
                _TimerText.text = _bossFightTimer.remainingTime.Seconds.ToString() + "s";
            }

            if (_boss != null)
            {
                // Boss bar progress is the fraction of health lost. For example, 1000 max with 250
                // left gives 1 - 0.25 = 0.75. Negative health gives a value above 1.
                _BossBar.progress = (float)(1 - (_bossCurrentHealth / _boss.bossHealth));
            }

            // After a 0.1 second pause, the win dialog is requested with the chosen character and
            // boss. This dialog then closes, and OnClosed cancels the timer.
            if (_bossCurrentHealth <= 0)
            {

                // Boss is Defeated
                yield return new WaitForSeconds(0.1f);

                ScreenManager.instance.ShowDialogAsync<BossWinDialog>("BossWinDialog", true, false, dialog =>
                {
                    dialog.Setup(_character, _boss);
                });

                Close();
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The timer reached its end before health hit zero. Showing the lose dialog and closing this
    /// one ends the fight.
    /// </summary>
    private void HandleTimerFinished()
    {
        ScreenManager.instance.ShowDialogAsync<BossLoseDialog>("BossLoseDialog", true, false, dialog =>
        {
            dialog.Setup(_boss);
        });

        Close();
    }

    #endregion
}
