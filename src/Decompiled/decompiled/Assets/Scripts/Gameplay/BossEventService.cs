/*
 * Schedules boss events and shows each one at a randomly chosen owned business. QueueForBossEvent
 * picks a random delay from the boss configuration and stores the spawn time in the user's boss
 * state. UpdateBossEvent then either arms a timer for that time or calls HandleBossEventAvailable
 * at once. If the player owns no business yet, every business's purchase event is hooked so that
 * the first purchase queues the event again. Initialize must run before queuing, because it
 * creates the static random generator that both the queuing and the selection use. The class also
 * switches a payout-reduction modifier from the boss configuration on and off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BossEventService : ServiceBase
{
    private static BossEventService _instance;
    private TimerService.TimerEventRequest _bossEventIntervalTimer;
    private static System.Random rnd;

    public static BossEventService instance {
        get {
            if (_instance == null)
                _instance = FindObjectOfType<BossEventService>();
            return _instance;
        }
    }
    public TimerService.TimerEventRequest bossEventIntervalTimer {
        get {
            return _bossEventIntervalTimer;
        }
    }
    public override void Initialize()
    {
        rnd = new System.Random(UnityEngine.Random.Range(0, int.MaxValue));
        base.Initialize();
    }
    protected override void OnDestroy()
    {
        // Removing a handler that was never added does nothing in C#, so every business can be
        // unhooked whether or not it was subscribed.
        foreach (Business business in UserData.current.businesses) {
            business.onPurchased -= OnBusinessPurchased;
        }
        base.OnDestroy();
    }
    public void UpdateBossEvent()
    {
        // A spawn time still ahead of now, or exactly now, is scheduled. A past time, or the unset
        // DateTime.MinValue, fires the event at once. An existing timer is amended rather than a
        // second one being created.
        if (UserData.current.bossState.bossSpawnTime >= TimerService.instance.now && UserData.current.bossState.bossSpawnTime != DateTime.MinValue) {
            UserData.current.bossState.isBossActive = false;
            if (_bossEventIntervalTimer != null) {
                TimerService.instance.AmendTrigger(_bossEventIntervalTimer, TimerService.instance.now, UserData.current.bossState.bossSpawnTime, HandleBossEventAvailable, false, true);
            } else {
                _bossEventIntervalTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, UserData.current.bossState.bossSpawnTime, HandleBossEventAvailable, false);
                _bossEventIntervalTimer.id = "BOSS INTERVAL TIMER";
            }
        } else {
            HandleBossEventAvailable();
        }
    }
    public void QueueForBossEvent(bool resetBossEventState)
    {
        if (resetBossEventState) {
            UserData.current.bossState.Reset(false);
        }
        bool anyPurchased = false;
        foreach (Business business in UserData.current.businesses) {
            if (business.purchased) {
                anyPurchased = true;
            }
        }
        if (!anyPurchased) {
            foreach (Business business in UserData.current.businesses) {
                business.onPurchased += OnBusinessPurchased;
            }
        }
        // System.Random.Next excludes its upper bound, so with a minimum of 60 and a maximum of
        // 120 the delay is 60 to 119 seconds.
        int delaySeconds = rnd.Next(SoltaVex.Singleton<DataManager>.instance.bossConfigurationData.bossSpawningIntervalMin, SoltaVex.Singleton<DataManager>.instance.bossConfigurationData.bossSpawningIntervalMax);
        UserData.current.bossState.bossSpawnTime = TimerService.instance.now.AddSeconds(delaySeconds);
        UpdateBossEvent();
    }
    public void OnBusinessPurchased(BusinessBase business)
    {
        QueueForBossEvent(false);
        // This unhooks every business after the first purchase, so later purchases do not queue
        // the event again.
        foreach (Business owned in UserData.current.businesses) {
            owned.onPurchased -= OnBusinessPurchased;
        }
    }
    public void HandleBossEventAvailable()
    {
        List<Business> businesses = UserData.current.businesses.ToList();
        if (!UserData.current.bossState.isBossActive) {
            UserData.current.bossState.currentBoss = SeasonService.instance.currentSeasonData.bossDataForEvents;
            businesses.RemoveAll(business => !business.purchased);
            // Next(0) returns 0; the count check on the next line turns an empty list into a null
            // business.
            int index = rnd.Next(businesses.Count);
            UserData.current.bossState.bossSpawningBusiness = businesses.Count == 0 ? null : businesses[index];
        }
        // && binds tighter than ||. An already active boss is shown again at its stored business;
        // otherwise the event needs both a boss and an owned business.
        if (UserData.current.bossState.isBossActive || UserData.current.bossState.currentBoss != null && businesses.Count != 0) {
            UserData.current.bossState.bossSpawningBusiness.ShowBossEvent();
        } else {
            UserData.current.bossState.isBossActive = false;
        }
    }
    public void ActivatePayoutReductionModifier(EconomyVariable variable)
    {
        // The target is assigned only while the modifier is inactive, so activating again with
        // another variable leaves the first target in place.
        if (!SoltaVex.Singleton<DataManager>.instance.bossConfigurationData.businessPayoutReduction.isActive) {
            SoltaVex.Singleton<DataManager>.instance.bossConfigurationData.businessPayoutReduction.target = variable;
            SoltaVex.Singleton<DataManager>.instance.bossConfigurationData.businessPayoutReduction.Activate(null);
        }
    }
    public void DeactivatePayoutReductionModifier(EconomyVariable variable)
    {
        if (SoltaVex.Singleton<DataManager>.instance.bossConfigurationData.businessPayoutReduction.isActive) {
            SoltaVex.Singleton<DataManager>.instance.bossConfigurationData.businessPayoutReduction.Deactivate();
            SoltaVex.Singleton<DataManager>.instance.bossConfigurationData.businessPayoutReduction.target = null;
        }
    }
}
