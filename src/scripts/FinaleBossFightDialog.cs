/*
 * Runs the finale boss tap fight. Setup shows or hides the three special characters by unlock
 * state, prints the tap multiplier and starts a 4-second countdown trigger with a coroutine that
 * displays it. An optional plot-point sequence runs alongside the countdown. When the trigger
 * fires, StartBossFight starts the saved boss timer and BossFightSequence, which turns accumulated
 * tap damage into bar progress and advances barIndex through rewardBars. Clearing the last bar, or
 * the timer running out, leads to RunFinalSequence, which reports to Mentor, shows the result,
 * opens FinaleBossWinDialog and closes this dialog when that one closes.
 */
using System.Collections;
using System.Linq;
using SoltaVex.Services.Mentor;
using SoltaVex;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoundKit;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

//Dialog that shows the Finale Boss Fight
public class FinaleBossFightDialog : DialogBase
{
    [SerializeField]
    private ProgressBar _bossBar = null;
    [SerializeField]
    private TextMeshProUGUI _timerText = null;
    [SerializeField]
    private Image _bossImage = null;
    [SerializeField]
    private GameObject _julian = null;
    [SerializeField]
    private GameObject _bubbles = null;
    [SerializeField]
    private GameObject _ricky = null;
    [SerializeField]
    private TextMeshProUGUI _bossfightPowerText = null;
    [SerializeField]
    private PrizeSparkle _prizeDisplay = null;
    [SerializeField]
    private Image _trunkImage = null;
    [SerializeField]
    private TextMeshProUGUI _rewardCountText = null;
    [SerializeField]
    private GameObject _dimScreen = null;
    [SerializeField]
    private TextMeshProUGUI _fightDoneText = null;
    [SerializeField]
    private TextMeshProUGUI _countdownText = null;
    /// <summary>
    /// Seconds the win or time-up text stays on screen before the reward dialog opens. The value is
    /// cast to float for WaitForSeconds.
    /// </summary>
    [SerializeField]
    private double _postFightDelay;
    [SerializeField]
    private Animator _dialogAnimator = null;
    /// <summary>
    /// Hidden until StartBossFight and hidden again by RunFinalSequence. Each tap moves it unless
    /// it is already moving.
    /// </summary>
    [SerializeField]
    private BossFightTapTip _tapTipContainer = null;

    /// <summary>
    /// The countdown coroutine ends by itself. Of the three coroutines, only _bossFightCoroutine is
    /// stopped in OnClosed, and _plotPointCoroutine is awaited by RunFinalSequence.
    /// </summary>
    private Coroutine _bossFightCountdownCoroutine;
    private Coroutine _bossFightCoroutine;
    private Coroutine _plotPointCoroutine;

    /// <summary>
    /// Null while the countdown is paused. BossFightCountdownSequence then reads
    /// _cachedRemainingCountdownTime instead.
    /// </summary>
    private TimerService.TimerEventRequest _bossFightCountdownTimer;

    private FinaleBossData _finaleBossData;

    /// <summary>
    /// Seconds left when PauseCountdownTimer ran. ResumeCountdownTimer rebuilds the trigger from
    /// this value.
    /// </summary>
    private float _cachedRemainingCountdownTime;

    /// <summary>
    /// True only from StartBossFight until the last bar is cleared or the timer runs out.
    /// OnScreenTapped ignores taps at all other times.
    /// </summary>
    private bool _bossFightActive;
    private bool _countdownComplete;
    private bool _bossFightComplete;

    private Animator _julianAnimator;
    private Animator _rickyAnimator;
    private Animator _bubblesAnimator;

    private SKSound _bossMusic;
    private List<AudioClip> _bossHits;

    private const string IDLE_STATE_TRIGGER = "Idle";
    private const string FIGHT_STATE_TRIGGER = "Fight";

    public bool countdownComplete
    {
        get { return _countdownComplete; }
    }

    public bool bossFightComplete
    {
        get { return _bossFightComplete; }
    }

    //Set up the dialog
    public void Setup(FinaleBossData finaleBossData)
    {
        _finaleBossData = finaleBossData;

        // Five hit clips. OnScreenTapped picks one of them at random for each tap.
        _bossHits = new List<AudioClip>() 
        {
            DataManager.instance.audioConfigurationData.bossFightHit1.asset,
            DataManager.instance.audioConfigurationData.bossFightHit2.asset,
            DataManager.instance.audioConfigurationData.bossFightHit3.asset,
            DataManager.instance.audioConfigurationData.bossFightHit4.asset,
            DataManager.instance.audioConfigurationData.bossFightHit5.asset
        };
        
        // First() throws if no character data carries the requested SpecialCharacter value, so the
        // data must include one of each.
        CharacterData statCharacterData = DataManager.instance.allCharacterDatas.Cast<CharacterData>().Where(c => c.specialCharacter == SpecialCharacter.Julian).First();
        CharacterData statCharacterData2 = DataManager.instance.allCharacterDatas.Cast<CharacterData>().Where(c => c.specialCharacter == SpecialCharacter.Ricky).First();
        CharacterData statCharacterData3 = DataManager.instance.allCharacterDatas.Cast<CharacterData>().Where(c => c.specialCharacter == SpecialCharacter.Bubbles).First();

        _julianAnimator = _julian.GetComponent<Animator>();

        // Locked characters are deactivated. OnScreenTapped checks activeSelf before firing fight
        // triggers, while RunFinalSequence freezes all three animators regardless.
        if (UserData.current.IsCharacterUnlocked(statCharacterData) == true)
        {
            _julianAnimator.SetTrigger(IDLE_STATE_TRIGGER);
        }
        else
        {
            _julianAnimator.gameObject.SetActive(false);
        }

        _bubblesAnimator = _bubbles.GetComponent<Animator>();

        if (UserData.current.IsCharacterUnlocked(statCharacterData3) == true)
        {
            _bubblesAnimator.SetTrigger(IDLE_STATE_TRIGGER);
        }
        else
        {
            _bubblesAnimator.gameObject.SetActive(false);
        }

        _rickyAnimator = _ricky.GetComponent<Animator>();
        
        if (UserData.current.IsCharacterUnlocked(statCharacterData2) == true)
        {
            _rickyAnimator.SetTrigger(IDLE_STATE_TRIGGER);
        }
        else
        {
            _rickyAnimator.gameObject.SetActive(false);
        }        

        if (_bossfightPowerText != null)
        {            
            double multiplier = DataManager.instance.bossConfigurationData.GetPlayerTapPowerMultiplier();
            string output;
            // Fewer decimals are shown as the multiplier grows: 3.456 prints x3.46, 45.67 prints
            // x45.7 and 123.4 prints x123.
            if (multiplier < 10) { output = multiplier.ToString("F" + 2); }
            else if (multiplier < 100) { output = multiplier.ToString("F" + 1); }
            else { output = multiplier.ToString("F" + 0); }

            _bossfightPowerText.text = string.Format("x{0}", output);
        }

        _bossImage.sprite = this._finaleBossData.bossCharacterData.largeSprite;
		this._bossBar.progress = 0f;
        this._countdownText.text = string.Empty;

        // Shows the saved remaining seconds up front, because BossFightSequence only refreshes the
        // text once the fight has started.
        this._timerText.text = (UserData.current.finaleBossState.secondsRemaining.ToString()) + "s";

        this._tapTipContainer.gameObject.SetActive(false);
        
        // Relies on _finaleBossData having been assigned above. It indexes rewardBars with the
        // saved barIndex.
        this.UpdateRewardCount();

        // The flags are reset before the countdown starts, so the public getters describe only
        // this run.
        this._countdownComplete = false;
        this._bossFightComplete = false;
        this.StartBossFightCountdown();

        if (null != this._finaleBossData.plotPointData)
        {
            // The plot points play during the countdown, and RunFinalSequence waits for them
            // before showing the result.
            this._plotPointCoroutine = StartCoroutine(this.PlotPointSequence(this._finaleBossData.plotPointData));
        }

        AudioController.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.bossMusic.asset);
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // Listeners are notified before the fight loop, data and clips are released.
        base.OnClosed(dialog);

        // Stopping the loop keeps it from reading _finaleBossData and _bossHits after they are
        // nulled below.
        if (this._bossFightCoroutine != null)
        {
            StopCoroutine(_bossFightCoroutine);
            _bossFightCoroutine = null;
        }

        if (_bossMusic != null)
        {
            if (_bossMusic.audioSource.isPlaying)
            {
                _bossMusic.stop();
            }
            _bossMusic = null;
        }

        // A black overlay is shown unless a character reveal sequence is running.
        if (ScreenManager.instance.inCharacterRevealSequence == false)
        {
            ScreenManager.instance.ShowOverlay(Color.black);
        }

        this._finaleBossData = null;

        _bossHits = null;
    }

    //Start the boss fight countdown
    private void StartBossFightCountdown()
    {
        // The dim screen covers the dialog during the countdown. StartBossFight hides it through
        // SetScreenDimActive.
        if (null != _dimScreen) {  _dimScreen.SetActive(true); }

        // A fixed 4-second trigger that calls StartBossFight when it completes.
        this._bossFightCountdownTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(4), this.StartBossFight, false);
        this._bossFightCountdownTimer.id = "BOSS FIGHT";
        this._bossFightCountdownCoroutine = StartCoroutine(this.BossFightCountdownSequence());
    }

    //Boss fight countdown sequence
    private IEnumerator BossFightCountdownSequence()
    {
        while (true)
        {
            float rt = 0.0f;
            // Reads the live trigger when there is one, or the cached seconds while paused, so the
            // displayed number holds still during a pause.
            if (this._bossFightCountdownTimer != null)
                rt = (float)this._bossFightCountdownTimer.remainingTime.TotalSeconds;
            else
                rt = this._cachedRemainingCountdownTime;

            // Below one second, the localized fight text replaces the number. For example, 3.7
            // shows 3 and 0.4 shows the fight text.
            if (rt < 1)
            {
                this._countdownText.text = DataManager.instance.uiLocalizationSettings.bossFightDialogFight.GetLocalized();
            }
            else
            {
                this._countdownText.text = Mathf.FloorToInt(rt).ToString();
            }

            // The coroutine keeps looping for values between 0 and 1. It sets countdownComplete
            // and ends only once the remaining time reaches zero or less.
            if (rt <= 0.0f)
            {
                this._countdownComplete = true;
                yield break;
            }

            yield return null;
        }
    }

    //Pause the countdown timer
    public void PauseCountdownTimer()
    {
        // The remaining time is read before the trigger is cancelled. The field is then nulled so
        // the countdown coroutine switches to the cached value.
        this._cachedRemainingCountdownTime = (float)this._bossFightCountdownTimer.remainingTime.TotalSeconds;
        TimerService.instance.CancelTrigger(ref this._bossFightCountdownTimer);
        this._bossFightCountdownTimer = null;
    }

    //Resume the countdown timer
    public void ResumeCountdownTimer()
    {
        // The new trigger runs from now for the cached seconds; for example, 2.5 cached seconds
        // fire StartBossFight 2.5 s after resuming.
        this._bossFightCountdownTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(this._cachedRemainingCountdownTime), this.StartBossFight, false);
        this._bossFightCountdownTimer.id = "BOSS FIGHT";
    }

    //Pause the boss timer
    public void PauseBossTimer()
    {
        // Pauses the saved boss timer and shows the dim screen together with the countdown text.
        UserData.current.finaleBossState.PauseBossTimer();
        this.SetScreenDimActive(true);
    }

    //Resume the boss timer
    public void ResumeBossTimer()
    {
        // HandleTimerFinished is passed again as the expiry callback when the timer resumes.
        UserData.current.finaleBossState.ResumeBossTimer(this.HandleTimerFinished);
        this.SetScreenDimActive(false);
    }

    //Start the timer and the boss fight countdown sequence
    private void StartBossFight()
    {
        // The saved timer calls HandleTimerFinished if time runs out before every bar is cleared.
        UserData.current.finaleBossState.StartBossTimer(this.HandleTimerFinished);
        this._bossFightCoroutine = StartCoroutine(this.BossFightSequence());
        
        this.SetScreenDimActive(false);
        this._tapTipContainer.gameObject.SetActive(true);
        // From this point on, OnScreenTapped applies damage.
        this._bossFightActive = true;
    }

    private void UpgradePrize()
    {
        if (this._prizeDisplay != null)
        {
            // Called right after barIndex increments, so the sparkle shows the reward count of the
            // newly reached bar.
            this._prizeDisplay.Setup(null, _finaleBossData.rewardBars[UserData.current.finaleBossState.barIndex].rewardCrate.numberOfRewards);

            Animator prizeAnimator = _prizeDisplay.GetComponent<Animator>();

            if(prizeAnimator != null)
            {
                prizeAnimator.SetTrigger("Sparkle");
            }
        }
    }

    private void UpdateRewardCount()
    {
        // Reads the crate of the current bar, which in Setup is the saved barIndex.
        int rewardCount = _finaleBossData.rewardBars[UserData.current.finaleBossState.barIndex].rewardCrate.numberOfRewards;

        this._rewardCountText.text = rewardCount.ToString();
    }

    //Screen is tapped and the boss recieves damage
    public void OnScreenTapped()
    {
        if (this._bossFightActive)
        {
            // Only characters left active, that is unlocked ones, play the fight animation.
            if (this._julianAnimator.gameObject.activeSelf == true)
            {
                this._julianAnimator.SetTrigger(FIGHT_STATE_TRIGGER);
            }

            if (this._bubblesAnimator.gameObject.activeSelf == true)
            {
                this._bubblesAnimator.SetTrigger(FIGHT_STATE_TRIGGER);
            }

            if (this._rickyAnimator.gameObject.activeSelf == true)
            {
                this._rickyAnimator.SetTrigger(FIGHT_STATE_TRIGGER);
            }

            // Damage accumulates in the saved fight state. BossFightSequence converts it into bar
            // progress on its next frame.
            UserData.current.finaleBossState.damageInflicted += DataManager.instance.bossConfigurationData.GetPlayerTapPower();
            // Random.Range with int bounds excludes the upper bound, so the index is 0 to 4.
            AudioController.instance.PlayOneShot(_bossHits[Random.Range(0, _bossHits.Count)]);

            if (_tapTipContainer.isMoving == false)
            {
                _tapTipContainer.Move();
            }
        }
    }

    //Boss fight sequence that continues as long as you're still fighting and time is still running
    private IEnumerator BossFightSequence()
    {
        while(true)
        {
            // The timer text updates only while the saved boss timer exists.
            if (UserData.current.finaleBossState.bossFightTimer != null)
            {
                this._timerText.text = (UserData.current.finaleBossState.secondsRemaining.ToString()) + "s";
            }

            // A bar is cleared once accumulated damage reaches that bar's health.
            if (UserData.current.finaleBossState.damageInflicted >= this._finaleBossData.rewardBars[UserData.current.finaleBossState.barIndex].barHealth)
            {
                // Damage above the bar's health is dropped. For example, 130 damage against 100
                // health resets to 0, not 30.
                UserData.current.finaleBossState.damageInflicted = 0;

                // On the last bar, taps stop, the bar shows full and the timer pauses. barIndex
                // then becomes rewardBars.Count, which RunFinalSequence treats as a win.
                if (UserData.current.finaleBossState.barIndex == this._finaleBossData.rewardBars.Count - 1)
                {
                    this._bossFightActive = false;
					this._bossBar.progress = 1;
                    UserData.current.finaleBossState.PauseBossTimer();

                    yield return new WaitForSeconds(0.1f);
                    UserData.current.finaleBossState.barIndex++;

                    // Waits for the whole final sequence, then ends this loop.
                    yield return this.StartCoroutine(this.RunFinalSequence());

                    yield break;
                }
                else
                {                    
                    // Otherwise the fight moves on to the next bar with fresh damage and refreshes
                    // the prize display.
                    UserData.current.finaleBossState.barIndex++;
                    this.UpgradePrize();
                }
            }

            // Progress is damage divided by the current bar's health; for example, 40 of 160 gives
            // 0.25.
            this._bossBar.progress = (float)(UserData.current.finaleBossState.damageInflicted / this._finaleBossData.rewardBars[UserData.current.finaleBossState.barIndex].barHealth);

            yield return null;
        }
    }

    //Timer has finished
    private void HandleTimerFinished()
    {
        // On timeout, taps stop and the remaining seconds are zeroed. barIndex stays below
        // rewardBars.Count, so the result shows as time up.
        this._bossFightActive = false;
        UserData.current.finaleBossState.secondsRemaining = 0;
        this.StartCoroutine(this.RunFinalSequence());
    }

    private IEnumerator RunFinalSequence()
    {
        // Uses the last cleared bar, clamped at 0. For example, barIndex 3 picks bar 2, and
        // barIndex 0 (nothing cleared) picks bar 0.
        int barIndex = Mathf.Max(0, UserData.current.finaleBossState.barIndex - 1);
        this.SendBossFightMentorEvent(barIndex);

        this._bossFightComplete = true;
        this._tapTipContainer.gameObject.SetActive(false);

        // Waits for the plot-point coroutine, if one was started, before showing the result.
        if (null != this._plotPointCoroutine)
        {
            yield return _plotPointCoroutine;
        }

        // barIndex equals rewardBars.Count only after BossFightSequence cleared the final bar.
        if (UserData.current.finaleBossState.barIndex == this._finaleBossData.rewardBars.Count)
        {
            this._fightDoneText.text = DataManager.instance.uiLocalizationSettings.bossFightDialogWin.GetLocalized();
        }
        else
        {
            this._fightDoneText.text = DataManager.instance.uiLocalizationSettings.bossFightDialogTimeUp.GetLocalized();
        }

        if (this._julianAnimator != null)
        {
            // A speed of 0 freezes each animator on its current frame.
            this._julianAnimator.speed = 0;
        }
        if (this._rickyAnimator != null)
        {
            this._rickyAnimator.speed = 0;
        }
        if (this._bubblesAnimator != null)
        {
            this._bubblesAnimator.speed = 0;
        }
        
        this._dimScreen.SetActive(true);
        this._fightDoneText.gameObject.SetActive(true);

        yield return new WaitForSeconds((float)this._postFightDelay);

        this._fightDoneText.gameObject.SetActive(false);

        // The reward dialog receives the same index that was sent to Mentor, and when it closes,
        // this dialog closes too.
        ScreenManager.instance.ShowDialogAsync<FinaleBossWinDialog>
        (
            "FinaleBossWinDialog",
            true,
            false,
            (dialog) =>
            {
                dialog.Setup(this._finaleBossData, barIndex);
                dialog.onClosed += (winDialog) => { this.Close(); };
            }
        );
    }

    private void SendBossFightMentorEvent(int rewardIndex)
    {
        // The result value is 0 when at least one bar has been cleared and 1 otherwise.
        BossFightCompleteEvent.Result result = (BossFightCompleteEvent.Result)((UserData.current.finaleBossState.barIndex > 0) ? 0 : 1);
        // Rounded up, so 12.2 seconds are reported as 13.
        int remainingTime = Mathf.CeilToInt(UserData.current.finaleBossState.secondsRemaining);

        double multiplier = DataManager.instance.bossConfigurationData.GetPlayerTapPowerMultiplier();
        // Evaluates the configured tap-damage expression with a "multiplier" variable.
        // Convert.ToInt32 then rounds it half to even, so 2.5 becomes 2.
        double evalMult = DataManager.instance.bossConfigurationData.playerTapDamage.Evaluate(new System.Collections.Generic.Dictionary<string, double>() { { "multiplier", multiplier } }, false);
        int taps = System.Convert.ToInt32(evalMult);

        // The reward id is the name of the chosen bar's crate.
        string rewardId = this._finaleBossData.rewardBars[rewardIndex].rewardCrate.name;

        var evt = new BossFightCompleteEvent(result, remainingTime, taps, rewardId);
        Mentor.Instance.SendEvent(evt);
    }

    private void SetScreenDimActive(bool active)
    {
        // The dim screen and the countdown text always switch on and off together.
        this._dimScreen.SetActive(active);
        this._countdownText.gameObject.SetActive(active);
    }

    private IEnumerator PlotPointSequence(PlotPointSequenceData plotPointData)
    {
        var complete = false;

        PlotPointDialog.ShowPlotPointSequence(plotPointData, null, () =>
        {
            // The completion callback sets the local flag, and WaitUntil checks it every frame.
            complete = true;
        }, false, false, true);
        yield return new WaitUntil(() => complete);
    }

    /// <summary>
    /// Left empty, so the back key does nothing during the fight.
    /// </summary>
    protected override void HandleBackButtonPressed()
    {
    }
}
