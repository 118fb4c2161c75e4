/*
 * Holds a user's boss-event state in GSObject properties and raises PropertyChanged only when a
 * setter actually changes a stored value. The BossData object itself is not stored, only its name.
 * Setup and UpdateCurrentBoss restore currentBoss by matching that name against the current
 * season's event boss. Reset clears the boss fields, and clears the finished-event list only when
 * asked.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Debugging;
using SoltaVex.GenericStore;

public class BossState : GSObject, INotifyPropertyChanged {

	private BossData _currentBoss;

	public event PropertyChangedEventHandler PropertyChanged;

	public BossState() { }

	/// <summary>
	/// Starts from a full reset, including clearing the finished-event list.
	/// </summary>
	public BossState(UserData userData) {
		Reset(true);
	}

	public DateTime bossSpawnTime {
		// Both the getter and setter use this key, so values already stored under it would no
		// longer be read if it were renamed.
		get { return GetProperty<DateTime>(DateTime.MinValue, "bossSpwanTime"); }
		set { SetPropertyAndNotify(value, "bossSpwanTime"); }
	}

	public Business bossSpawningBusiness {
		get { return GetProperty<Business>("bossSpawningBusiness"); }
		set { SetPropertyAndNotify(value, "bossSpawningBusiness"); }
	}

	public string currentBossName {
		get { return GetProperty<string>("currentBossName"); }
		set { SetPropertyAndNotify(value, "currentBossName"); }
	}

	/// <summary>
	/// Held only in memory. The setter also copies a non-null boss's name into currentBossName,
	/// while setting null leaves the stored name unchanged.
	/// </summary>
	public BossData currentBoss {
		get { return _currentBoss; }
		set {
			if(value != null) {
				currentBossName = value.name;
			}
			_currentBoss = value;
		}
	}

	public bool isBossActive {
		get { return GetProperty<bool>(false, "isBossActive"); }
		set { SetPropertyAndNotify(value, "isBossActive"); }
	}

	public double cashBlocked {
		get { return GetProperty<double>(0, "cashBlocked"); }
		set { SetPropertyAndNotify(value, "cashBlocked"); }
	}

	public IEnumerable<string> finishedBossEvents {
		get { return GetEnumerableForListProperty<string>("finishedBossEvents"); }
	}

	/// <summary>
	/// By default the finished-event list survives, so completed events are kept across boss
	/// resets.
	/// </summary>
	public void Reset(bool clearList = false) {
		bossSpawnTime = DateTime.MinValue;
		currentBossName = null;
		bossSpawningBusiness = null;
		isBossActive = false;
		cashBlocked = 0;
		if(clearList) {
			ClearListProperty("finishedBossEvents");
		}
	}

	public void Setup() {
		UpdateCurrentBoss();
	}

	public void UpdateCurrentBoss() {
		// currentBoss is replaced only when the season's event boss exists and its name equals the
		// stored name; otherwise it keeps its previous value.
		if (currentBossName != string.Empty && 
			SeasonService.instance.currentSeasonData != null && 
			SeasonService.instance.currentSeasonData.bossDataForEvents != null && 
			SeasonService.instance.currentSeasonData.bossDataForEvents.name == currentBossName) {
			currentBoss = SeasonService.instance.currentSeasonData.bossDataForEvents;
		}
	}

	/// <summary>
	/// Raises PropertyChanged only when SetProperty reports a change, and returns that result.
	/// </summary>
	private bool SetPropertyAndNotify<T>(T value, string propertyName) {
		if(SetProperty(value, propertyName)) {
			InvokePropertyChanged(propertyName);
			return true;
		}
		return false;
	}

	private void InvokePropertyChanged(string propertyName) {
		if (PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	}
}
