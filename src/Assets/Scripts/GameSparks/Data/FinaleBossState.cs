/*
 * Holds the finale boss fight's stored state (seconds left, bar index, damage dealt and time
 * purchases) and drives its countdown. StartBossTimer sets a TimerService trigger for the end time
 * and starts a task that lowers secondsRemaining once a second, so the trigger runs the callback
 * while the property tracks the time left. Pause and resume act on the trigger and the task
 * together, and Reset zeroes the state and tears both down. Each stored property raises
 * PropertyChanged through SetPropertyAndNotify.
 */
using System.Collections;
using System.ComponentModel;
using UnityEngine;
using SoltaVex;
using SoltaVex.GenericStore;
using SoltaVex.ThirdParty.TaskManager;

public class FinaleBossState : GSObject, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    
    private Task _incrementBossFightTimeTask = null;
	private TimerService.TimerEventRequest _bossFightTimer = null;

    public FinaleBossState()
    { }

	public FinaleBossState(UserData userData)
	{ }
    
    public float secondsRemaining
    {
        get { return (float)GetProperty<float>(0f, "secondsRemaining"); }
        set { SetPropertyAndNotify(value, "secondsRemaining"); }
    }

    public int barIndex
    {
        get { return (int)GetProperty<int>(0, "barIndex"); }
        set { SetPropertyAndNotify(value, "barIndex"); }
    }

    public double damageInflicted
    {
        get { return (double)GetProperty<double>(0, "damageInflicted"); }
        set { SetPropertyAndNotify(value, "damageInflicted"); }
    }

	public int addTimeCount
	{
		get { return (int)GetProperty<int>(0, "addTimeCount"); }
		set { SetPropertyAndNotify(value, "addTimeCount"); }
	}

	public TimerService.TimerEventRequest bossFightTimer { get { return _bossFightTimer; } }

	public void InitializeBossFight()
	{
		// Starts from the current season's boss duration; no timers are started here.
		secondsRemaining = SeasonService.instance.currentSeasonData.finaleBossData.duration;
		barIndex = 0;
		damageInflicted = 0;
		addTimeCount = 0;
	}

    public void Reset()
    {
        secondsRemaining = 0;
        barIndex = 0;
        damageInflicted = 0;
		addTimeCount = 0;

		if (_bossFightTimer != null)
		{
			TimerService.instance.CancelTrigger(ref _bossFightTimer);
			_bossFightTimer = null;
		}

		if (_incrementBossFightTimeTask != null)
		{
			_incrementBossFightTimeTask.Stop();
			_incrementBossFightTimeTask = null;
		}
	}

	public void StartBossTimer(System.Action callback)
	{
		// The end time reads secondsRemaining through UserData.current.finaleBossState, not
		// through this instance. This must run before Pause or Resume, which use the task created
		// here.
		_bossFightTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(UserData.current.finaleBossState.secondsRemaining), callback, false);
		_bossFightTimer.id = "BOSS FIGHT";

		_incrementBossFightTimeTask = new Task(IncrementBossFightTime(), true);
	}

	private IEnumerator IncrementBossFightTime()
	{
		WaitForSeconds interval = new WaitForSeconds(1.0f);

		while (true)
		{
			yield return interval;

			// Clamped so the value never drops below 0 while the task keeps running.
			secondsRemaining = Mathf.Max(secondsRemaining - 1, 0f);
		}
	}

	public void PauseBossTimer()
	{
		TimerService.instance.CancelTrigger(ref _bossFightTimer);

		_incrementBossFightTimeTask.Pause();
	}

	public void ResumeBossTimer(System.Action callback)
	{
		System.DateTime finalEndTime = TimerService.instance.now.AddSeconds(secondsRemaining);

		// The new end is now plus secondsRemaining, and the start is set back by the trigger's
		// initial duration. For example, 30 s left and a 120 s initial duration give an end 30 s
		// ahead and a start 90 s ago.
		TimerService.instance.AmendTrigger(_bossFightTimer, finalEndTime - _bossFightTimer.initialTimerDuration, finalEndTime, callback, false, true);

		_incrementBossFightTimeTask.Unpause();
	}

	public void AddTime()
	{
		// The cost is indexed by addTimeCount, so the nth purchase costs entry n; the count must
		// stay below the cost list's length.
		UserData.current.RemoveCurrency(UserData.Currency.HashCoins, Singleton<DataManager>.instance.bossConfigurationData.increaseBossFightTimeCosts[addTimeCount], true, "Finale Boss Fight", "Add Time");
		secondsRemaining += Singleton<DataManager>.instance.bossConfigurationData.increaseBossFightSeconds;
		++addTimeCount;
	}

	private bool SetPropertyAndNotify<T>(T value, string propertyName)
    {
        // PropertyChanged fires only when SetProperty returns true.
        if(SetProperty(value, propertyName))
        {
            InvokePropertyChanged(propertyName);
            return true;
        }
        return false;
    }

    private void InvokePropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
}
