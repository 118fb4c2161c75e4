/*
 * Runs one purchasable business in an idle economy. It times production cycles through
 * TimerService, pays cash when a cycle is collected by hand or automatically, and unlocks level
 * breakpoints. Build or Purchase calls StartProduction, which creates or amends _timerCompletion.
 * When that timer fires, HandleProductionComplete either marks cash as waiting or calls
 * CollectProduction. With auto-collect and a cycle no longer than MIN_COLLECTION_TIME, payouts
 * pile up in _cachedOnCollectedAmount and a separate half-second trigger pays them. Idle, skip and
 * resume methods shift _productionStartingTime and award the missed cycles. Persisted state goes
 * through property storage; multipliers and breakpoint levels are cached in fields that
 * UpdateUpgradeMultipliers and UpdateBreakpoints refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Business : BusinessBase
{
    /// <summary>
    /// Raised after HandleProductionComplete updates the start time and waiting flag, and before
    /// any automatic collection runs.
    /// </summary>
    public event Action<Business> onProductionCompleted;
    /// <summary>
    /// Raised at once by CollectProduction for slow or manual cycles; for fast auto-collected
    /// cycles it is raised by OnCollectionTriggerComplete when the batch is paid.
    /// </summary>
    public event Action<Business> onCollected;
    public event Action<Business> onCustomersAdded;
    public event Action<Business> onAutoCollectPurchased;
    public event Action<Business> onBusinessBuilt;
    /// <summary>
    /// Raised once for each breakpoint that UpdateBreakpoints newly unlocks, after its unlock
    /// actions have run.
    /// </summary>
    public event Action<BusinessData.Breakpoint> onBreakpointReached;
    public event Action onShowBossEvent;
    public event Action onRemoveBossEvent;

    /// <summary>
    /// Returns null if the cached base data is not a BusinessData.
    /// </summary>
    public BusinessData businessData { get { return _businessDataBaseCache as BusinessData; } }
    /// <summary>
    /// Looks up the active season's version of this business's data on each access; an empty list
    /// stands in when there is none, so callers can iterate without checking for null.
    /// </summary>
    public List<BusinessData.Breakpoint> currentBreakpoints
    {
        get
        {
            var activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(businessData);
            if(activeBusinessData != null)
            {
                return activeBusinessData.breakpoints;
            }
            return new List<BusinessData.Breakpoint>();
        }
    }
    /// <summary>
    /// Level of the first locked breakpoint in list order, or 0 when every breakpoint is unlocked;
    /// NextBreakpointProgressRatio reads 0 as having no next breakpoint.
    /// </summary>
    private int _nextBreakpointLevel;
    public int nextBreakpointLevel { get { return _nextBreakpointLevel; } }
    public IEnumerable<BusinessData.Breakpoint> unlockedBreakpoints
    { 
        get 
        {
            // Stored IDs that do not match a breakpoint in the current season are dropped by the
            // join, and the result follows currentBreakpoints order.
            var unlockedIds = GetEnumerableForListProperty<string>("unlockedBreakpointIDs");
            return currentBreakpoints.AsEnumerable().Join(unlockedIds,
                x => x.id,
                x => x,
                (x, y) => x);
        } 
    }
    
    /// <summary>
    /// Does not check whether the breakpoint is already unlocked, so callers such as
    /// UpdateBreakpoints must filter first or the ID is stored twice and the actions run twice.
    /// </summary>
    public void AddUnlockedBreakpoint(BusinessData.Breakpoint breakpoint)
    {
        AddItemToListProperty(breakpoint.id, "unlockedBreakpointIDs");
        foreach(UnlockAction action in breakpoint.unlockActions)
        {
            action.Perform();
        }
    }

    /// <summary>
    /// Mirrors AddUnlockedBreakpoint: drops the stored ID, then undoes each unlock action.
    /// </summary>
    public void RemoveUnlockedBreakpoint(BusinessData.Breakpoint breakpoint)
    {
        RemoveItemFromListProperty(breakpoint.id, "unlockedBreakpointIDs");
        foreach(UnlockAction action in breakpoint.unlockActions)
        {
            action.Undo();
        }
    }
    
    public bool isBuilt { get { return GetProperty<bool>(false); } private set { SetProperty<bool>(value); } }
    public bool hasAutoCollect { get { return GetProperty<bool>(false); } private set { SetProperty<bool>(value); } }

    /// <summary>
    /// DateTime.MinValue means no cycle is running; HandleProductionComplete sets it for manual
    /// businesses while cash waits to be collected.
    /// </summary>
    private DateTime _productionStartingTime
    {
        get { return GetProperty<DateTime>(DateTime.MinValue, "productionStartingTime"); }
        set { SetProperty<DateTime>(value, "productionStartingTime"); }
    }

    /// <summary>
    /// Set by HandleProductionComplete for manual businesses and cleared by CollectProduction;
    /// IsCashWaiting also requires the business to be purchased and built.
    /// </summary>
    private bool _isCashWaiting
    {
        get { return GetProperty<bool>(false, "isCashWaiting"); }
        set { SetProperty<bool>(value, "isCashWaiting"); }
    }

    /// <summary>
    /// Incremented on every CollectProduction call and reset to zero on ascension.
    /// </summary>
    public int numberOfCollect
    {
        get { return GetProperty<int>(0); }
        set { SetProperty<int>(value); }
    }

    private float _payoutMultiplier;
    public float payoutMultiplier { get { return _payoutMultiplier; } }

    private float _timerReductionMultiplier;
    public float timerReductionMultiplier { get { return _timerReductionMultiplier; } }

    private float _tapPowerMultiplier;
    public float tapPowerMultiplier { get { return _tapPowerMultiplier; } }

    /// <summary>
    /// Ratio of a breakpoint's modifier value after unlocking to its value before, e.g. 2.0 before
    /// and 3.0 after gives 1.5; reset to 1 by both reset methods.
    /// </summary>
    private double _breakpointModifier;
    public double breakpointModifier { get { return _breakpointModifier; } }

    /// <summary>
    /// Level of the last unlocked breakpoint in list order, or 0 if none; the lower bound for
    /// NextBreakpointProgressRatio.
    /// </summary>
    private int _previousBreakpointLevel;

    /// <summary>
    /// Production cycle timer; stays null until StartProduction runs, and is cleared again by
    /// SimulateIdlePeriod or ascension.
    /// </summary>
    private TimerService.TimerEventRequest _timerCompletion;

    /// <summary>
    /// Non-repeating half-second trigger that pays batched fast auto-collect payouts.
    /// </summary>
    private TimerService.TimerEventRequest _onCollectedTrigger;

    private double _cachedOnCollectedAmount;

    /// <summary>
    /// Cycle length in seconds at or below which auto-collected payouts are batched instead of paid
    /// one by one.
    /// </summary>
    public const float MIN_COLLECTION_TIME = 0.5f;

    /// <summary>
    /// Unsubscribes from the pause event, guarded in case the controller is already gone.
    /// </summary>
    ~Business()
    {
        if(BaseGameController.instance != null)
        {
            BaseGameController.instance.onApplicationPause -= OnApplicationPause;
        }
    }

    /// <summary>
    /// Runs after saved data loads: breakpoints are resynced to the restored level, and fast
    /// auto-collect businesses get their batching trigger back. Production itself is not started
    /// here.
    /// </summary>
    public override void PostUserDataInitialized()
    {
        base.PostUserDataInitialized();
        UpdateBreakpoints();
        double timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
        if (hasAutoCollect && timerDuration <= MIN_COLLECTION_TIME)
        {
            RegisterCollectionTrigger();
        }
        BaseGameController.instance.onApplicationPause += OnApplicationPause;
    }

    /// <summary>
    /// Must run after card upgrades or character changes, because payout and cycle length read
    /// these cached fields rather than recomputing.
    /// </summary>
    public override void UpdateUpgradeMultipliers()
    {
        base.UpdateUpgradeMultipliers();
        _payoutMultiplier = GetPayoutMultiplier();
        _timerReductionMultiplier = GetTimerReductionMultiplier();
        _tapPowerMultiplier = GetTapPowerMultiplier();
    }

    public float GetPayoutMultiplier()
    {
        return GetPayoutMultiplier(cardUpgradeLevel);
    }

    /// <summary>
    /// Multiplies the payout bonuses of the first upgradeLevel upgrades, then each relevant
    /// character's multiplier. For example, bonuses 2, 1.5, 3 at level 2 give 3, and a character at
    /// 1.2 makes 3.6. Zero or a negative level applies no upgrade bonus.
    /// </summary>
    public float GetPayoutMultiplier(int upgradeLevel)
    {
        var multiplier = 1f;
        for (int i = 0; i < _businessDataBaseCache.upgradeBonuses.Count; i++)
        {
            if (i >= upgradeLevel)
            {
                break;
            }
            multiplier *= _businessDataBaseCache.upgradeBonuses[i].payoutMultiplier;
        }
        foreach (var character in UserData.current.characters)
        {
            if (character.characterData.affectAllBusinesses || character.characterData.upgradeBusinessData == _businessDataBaseCache)
            {
                multiplier *= character.GetPayoutMultiplier();
            }
        }
        return multiplier;
    }

    /// <summary>
    /// Same product as GetPayoutMultiplier(int) but without any character bonuses.
    /// </summary>
    public float GetBusinessPayoutMultiplier(int upgradeLevel)
    {
        var multiplier = 1f;
        for (int i = 0; i < _businessDataBaseCache.upgradeBonuses.Count; i++)
        {
            if (i >= upgradeLevel)
            {
                break;
            }
            multiplier *= _businessDataBaseCache.upgradeBonuses[i].payoutMultiplier;
        }

        return multiplier;
    }

    public float GetTimerReductionMultiplier()
    {
        return GetTimerReductionMultiplier(cardUpgradeLevel);
    }

    /// <summary>
    /// Builds its product the same way as the payout version, but from speedMultiplier and
    /// character timer reductions; the result is passed to GetTimerDuration.
    /// </summary>
    public float GetTimerReductionMultiplier(int upgradeLevel)
    {
        var multiplier = 1f;
        for (int i = 0; i < _businessDataBaseCache.upgradeBonuses.Count; i++)
        {
            if (i >= upgradeLevel)
            {
                break;
            }
            multiplier *= _businessDataBaseCache.upgradeBonuses[i].speedMultiplier;
        }
        foreach (var character in UserData.current.characters)
        {
            if (character.characterData.affectAllBusinesses || character.characterData.upgradeBusinessData == _businessDataBaseCache)
            {
                multiplier *= character.GetTimerReductionMultiplier();
            }
        }
        return multiplier;
    }

    /// <summary>
    /// Upgrade speed bonuses alone, with no character contribution.
    /// </summary>
    public float GetBusinessTimerReductionMultiplier(int upgradeLevel)
    {
        var multiplier = 1f;
        for (int i = 0; i < _businessDataBaseCache.upgradeBonuses.Count; i++)
        {
            if (i >= upgradeLevel)
            {
                break;
            }
            multiplier *= _businessDataBaseCache.upgradeBonuses[i].speedMultiplier;
        }

        return multiplier;
    }

    public float GetTapPowerMultiplier()
    {
        return GetTapPowerMultiplier(cardUpgradeLevel);
    }

    /// <summary>
    /// Same pattern for tap power: upgrade bonuses up to upgradeLevel, then characters that affect
    /// all businesses or this one.
    /// </summary>
    public float GetTapPowerMultiplier(int upgradeLevel)
    {
        var multiplier = 1f;
        for (int i = 0; i < _businessDataBaseCache.upgradeBonuses.Count; i++)
        {
            if (i >= upgradeLevel)
            {
                break;
            }
            multiplier *= _businessDataBaseCache.upgradeBonuses[i].tapPowerMultiplier;
        }
        foreach (var character in UserData.current.characters)
        {
            if (character.characterData.affectAllBusinesses || character.characterData.upgradeBusinessData == _businessDataBaseCache)
            {
                multiplier *= character.GetTapPowerMultiplier();
            }
        }
        return multiplier;
    }

    /// <summary>
    /// A successful purchase builds the business without charging the build cost.
    /// </summary>
    public override void Purchase()
    {
        base.Purchase();
        if(purchased)
        {
            Build(false);
        }
    }

    /// <summary>
    /// When payment is required and cash is short, it returns without building or raising any
    /// event. isBuilt must be set before StartProduction, which refuses to run unless the business
    /// is built. Multipliers and breakpoints are refreshed first so the first cycle uses the
    /// current duration.
    /// </summary>
    public void Build(bool payInitialCost = true)
    {
        if(payInitialCost)
        {
            if (UserData.current.cash >= _businessDataBaseCache.buyingCost)
            {
                UserData.current.RemoveCurrency(UserData.Currency.Cash, _businessDataBaseCache.buyingCost, true, "Build Business", _businessDataBaseCache.name);
            }
            else
            {
                return;
            }
        }
        
        isBuilt = true;
        UpdateUpgradeMultipliers();
        UpdateBreakpoints();
        StartProduction();
        
        if (onBusinessBuilt != null)
        {
            onBusinessBuilt.Invoke(this);
        }

        SeasonService.instance.CheckForPromoAfterBusinessBuilt(businessData);
    }

    public bool HasTrade()
    {
        // True only when a trade is active and its character is one of this business's associated
        // characters.
        return UserData.current.tradeState.currentTradeData != null && _businessDataBaseCache.associatedCharacters.Contains(UserData.current.tradeState.currentTradeData.tradeCharacter);
    }

    /// <summary>
    /// Marks the boss as active and applies a payout reduction keyed by this business's
    /// basePayoutBonus before notifying listeners.
    /// </summary>
    public void ShowBossEvent()
    {
        UserData.current.bossState.isBossActive = true;
        BossEventService.instance.ActivatePayoutReductionModifier(businessData.basePayoutBonus);
        
        if (onShowBossEvent != null)
        {
            onShowBossEvent.Invoke();
        }
    }

    /// <summary>
    /// Clears the boss flag and blocked cash, removes the same payout reduction, notifies
    /// listeners, and only then queues the next boss event.
    /// </summary>
    public void RemoveBossEvent()
    {
        UserData.current.bossState.isBossActive = false;
        UserData.current.bossState.cashBlocked = 0;
        BossEventService.instance.DeactivatePayoutReductionModifier(businessData.basePayoutBonus);

        if (onRemoveBossEvent != null)
        {
            onRemoveBossEvent.Invoke();
        }

        BossEventService.instance.QueueForBossEvent(false);
    }

    private void UpdateBreakpoints()
    {
        // Breakpoints at or below the current level that are not yet unlocked.
        var breakpointsToUnlock = currentBreakpoints.Where((bk) => level >= bk.level).AsEnumerable().Except(unlockedBreakpoints);
        // Unlocked breakpoints above the current level, which get their actions undone.
        var unlockedBreakpointsToRevert = currentBreakpoints.Where((bk) => level < bk.level).AsEnumerable().Intersect(unlockedBreakpoints);
        var numberOfBreakpointsToUnlock = breakpointsToUnlock.Count();

        // The modifier is sampled only when something unlocks, so _breakpointModifier changes only
        // then.
        var modifierBefore = 0.0;
        if(numberOfBreakpointsToUnlock > 0)
        {
            modifierBefore = GetBreakpointModifierForLevel(level);
        }
        foreach(BusinessData.Breakpoint breakpoint in breakpointsToUnlock)
        {
            AddUnlockedBreakpoint(breakpoint);
            if (onBreakpointReached != null)
            {
                onBreakpointReached.Invoke(breakpoint);
            }
        }
        foreach(BusinessData.Breakpoint breakpoint in unlockedBreakpointsToRevert)
        {
            RemoveUnlockedBreakpoint(breakpoint);
        }
        if(numberOfBreakpointsToUnlock > 0)
        {
            var modifierAfter = GetBreakpointModifierForLevel(level);
            // Without a modifier at exactly the current level, the before value is 0 and the
            // previous _breakpointModifier is kept, avoiding a division by zero.
            if (modifierBefore != 0)
            {
                _breakpointModifier = modifierAfter / modifierBefore;
            }
        }

        // For breakpoints at 10, 25 and 50 with level 30, next becomes 50 and previous 25; with
        // all unlocked, next is 0.
        _nextBreakpointLevel = currentBreakpoints.AsEnumerable().Except(unlockedBreakpoints).Select(x => x.level).FirstOrDefault();
        _previousBreakpointLevel = unlockedBreakpoints.Select(x => x.level).LastOrDefault();
    }

    /// <summary>
    /// Only a breakpoint whose level equals the given level counts. Its first
    /// GiveModifierUnlockAction supplies the evaluated value, and 0 is returned otherwise.
    /// </summary>
    private double GetBreakpointModifierForLevel(int level)
    {
        var breakpoint = currentBreakpoints.Find((bp) => { return bp.level == level; });
        if(breakpoint != null)
        {
            var modifierAction = breakpoint.unlockActionsList.Find((action) => action is GiveModifierUnlockAction) as GiveModifierUnlockAction;
            if(modifierAction != null)
            {
                return modifierAction.modifier.target.Evaluate();
            }
        }
        return 0.0;
    }

    /// <summary>
    /// Counts by level alone, ignoring unlock state: breakpoints at 10, 25 and 50 with level 25
    /// give 2.
    /// </summary>
    public int GetNumberOfCompletedBreakpoints(int level)
    {
        var breakpointCount = 0;

        for (int i = 0; i < currentBreakpoints.Count; i++)
        {
            var breakpoint = currentBreakpoints[i];
            if (level >= breakpoint.level)
            {
                breakpointCount++;
            }
        }

        return breakpointCount;
    }

    public BusinessData.Breakpoint GetNextBreakpoint()
    {
        return currentBreakpoints.AsEnumerable().Except(unlockedBreakpoints).FirstOrDefault();
    }

    /// <summary>
    /// Progress from the previous breakpoint to the next: previous 25, next 50 and level 30 give
    /// 5/25 = 0.2. With no next breakpoint, or equal bounds, it reports 1.
    /// </summary>
    public float NextBreakpointProgressRatio()
    {
        if(_nextBreakpointLevel > 0)
        {
            var len = _nextBreakpointLevel - _previousBreakpointLevel;
            var prog = level - _previousBreakpointLevel;
            return len != 0 ? (float)prog / (float)len : 1f;
        }
        return 1;
    }

    /// <summary>
    /// Applies only once purchased and built; the cost comes from the active season's data. The
    /// flag is set before the steps below so that collection and production see auto-collect.
    /// Waiting cash is collected first, so the business becomes startable again.
    /// </summary>
    public void PurchaseAutoCollect()
    {
        if(purchased && isBuilt)
        {
            UserData.current.RemoveCurrency(UserData.Currency.Cash, SeasonService.instance.currentSeasonData.GetActiveBusinessData(businessData).autoCollectCost.Evaluate(), true, "Auto Collect", _businessDataBaseCache.name);
            hasAutoCollect = true;
            CoryManager.Instance.AddToAutomatedBusinesses(businessData);
            double timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
            if (timerDuration <= MIN_COLLECTION_TIME)
            {
                RegisterCollectionTrigger();
            }
            if (IsCashWaiting())
            {
                CollectProduction(true);
            }
            if (IsProductionStartable())
            {
                StartProduction();
            }
            else
            {
                // A cycle already running is switched to repeat instead of being restarted.
                _timerCompletion.SetRepetitiveness(true);
            }
            
            if (onAutoCollectPurchased != null)
            {
                onAutoCollectPurchased.Invoke(this);
            }
        }
    }

    private bool IsProductionStartable()
    {
        return purchased && isBuilt && !IsCashWaiting() && !IsProducing();
    }

    /// <summary>
    /// Splits the whole cycles between the production start and finishingTime at the ad-bonus end.
    /// With a 10s cycle, finishing at start+100s and the bonus ending at start+35s, 3 cycles get
    /// the bonus and 7 do not. A bonus that ended before the start gives 0 bonus cycles.
    /// </summary>
    public void GetMissedCyclesInfos(DateTime finishingTime, out int cyclesWithBonus, out int cyclesWithoutBonus)
    {
        var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);

        // The cast truncates, so a partly finished cycle is not counted.
        var missedCycles = (int)((finishingTime - _productionStartingTime).TotalSeconds / timerDuration);
        if((finishingTime - _productionStartingTime).TotalSeconds < 0)
        {
            cyclesWithBonus = 0;
            cyclesWithoutBonus = 0;
            return;
        }
        if (UserData.current.adBonusEndTime != DateTime.MinValue)
        {
            var adBonusTime = UserData.current.adBonusEndTime;
            var timeOfAdBonusEnd = finishingTime < adBonusTime ? finishingTime : adBonusTime;

            cyclesWithBonus = Math.Max(0, (int)((timeOfAdBonusEnd - _productionStartingTime).TotalSeconds / timerDuration));
            cyclesWithoutBonus = missedCycles - cyclesWithBonus;
        }
        else
        {
            cyclesWithBonus = 0;
            cyclesWithoutBonus = missedCycles;
        }
    }
    
    /// <summary>
    /// Auto-collect keeps the elapsed part of the current cycle. With a 60s cycle started 100s ago,
    /// a 1h skip gives 3700s, 61 cycles and 40s excess, so the start moves to now-40s. No cash is
    /// awarded here.
    /// </summary>
    public void SkipTime(double timeInHours)
    {
        if(hasAutoCollect)
        {
            var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
            var timeSinceStart = TimerService.instance.now.AddHours(timeInHours) - _productionStartingTime;
            var prevCycles = (int)(timeSinceStart.TotalSeconds / timerDuration);
            var excess = timeSinceStart.TotalSeconds - (prevCycles * timerDuration);
            _productionStartingTime = TimerService.instance.now.AddSeconds(-excess);
            var completionTime = _productionStartingTime.AddSeconds(businessData.GetTimerDuration(level, timerReductionMultiplier));
            TimerService.instance.AmendTrigger(_timerCompletion, _productionStartingTime, completionTime, () => HandleProductionComplete(), hasAutoCollect, true);
        }
        else if(isBuilt && _productionStartingTime != DateTime.MinValue)
        {
            _productionStartingTime = _productionStartingTime.AddHours(-timeInHours);
            var completionTime = _productionStartingTime.AddSeconds(businessData.GetTimerDuration(level, timerReductionMultiplier));
            TimerService.instance.AmendTrigger(_timerCompletion, _productionStartingTime, completionTime, () => HandleProductionComplete(), hasAutoCollect, true);
        }
    }

    /// <summary>
    /// Resumes a saved start time when there is one, otherwise starts now. The first call creates
    /// the trigger and later calls amend it; the trigger repeats only with auto-collect.
    /// </summary>
    public void StartProduction()                                                          
    {
        if(!IsProductionStartable())
        {
            return;
        }

        DateTime completionTime;
        if(_productionStartingTime != DateTime.MinValue)
        {
            var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
            if (hasAutoCollect)
            {
                // Moves the start forward by whole elapsed cycles so the completion lands on the
                // next future cycle boundary. A 10s cycle started 25s ago advances 20s, so it
                // completes in 5s.
                var timeSinceStart = TimerService.instance.now - _productionStartingTime;
                var prevCycles = (int)(timeSinceStart.TotalSeconds / timerDuration);
                if(prevCycles > 0)
                {
                    _productionStartingTime = _productionStartingTime.AddSeconds(timerDuration * prevCycles);
                }
            }
            
            completionTime = _productionStartingTime.AddSeconds(timerDuration);
        }
        else
        {
            _productionStartingTime = TimerService.instance.now;
            completionTime = _productionStartingTime.AddSeconds(businessData.GetTimerDuration(level, timerReductionMultiplier));
        }

        if (_timerCompletion == null)
        {
            _timerCompletion = TimerService.instance.CreateTrigger(_productionStartingTime, completionTime, () => HandleProductionComplete(), hasAutoCollect);
            _timerCompletion.id = "PRODUCT COMPLETE:" + GetDisplayName();
        }
        else
        {
            TimerService.instance.AmendTrigger(_timerCompletion, _productionStartingTime, completionTime, () => HandleProductionComplete(), hasAutoCollect, true);
        }
    }

    /// <summary>
    /// Drops both triggers for auto-collect businesses; IsProducing then reports false until
    /// StartProduction creates a new timer.
    /// </summary>
    public void SimulateIdlePeriod()
    {
        if(hasAutoCollect)
        {
            if(_timerCompletion != null)
            {
                TimerService.instance.DeleteEventRequest(_timerCompletion);
            }
            if(_onCollectedTrigger != null)
            {
                TimerService.instance.DeleteEventRequest(_onCollectedTrigger);
            }
            _timerCompletion = null;
            _onCollectedTrigger = null;
        }
    }

    public bool IsProducing()
    {
        // Needs both a timer and a start time; a manual business with cash waiting has a timer but
        // MinValue as its start.
        return _timerCompletion != null && _productionStartingTime != DateTime.MinValue;
    }

    public bool IsCashWaiting()
    {
        return _isCashWaiting && purchased && isBuilt;
    }

    /// <summary>
    /// Sets both the trigger's start and its scheduled time to the cycle's normal completion time,
    /// so the window has zero length.
    /// </summary>
    public void SpeedUp()
    {
        var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
        var completionTime = _productionStartingTime.AddSeconds(timerDuration);
        TimerService.instance.AmendTrigger(_timerCompletion, completionTime, completionTime, () => HandleProductionComplete(), hasAutoCollect, true);
    }

    /// <summary>
    /// Restarts the current cycle at now plus the offset; a negative offset counts as progress
    /// already made. Does nothing when not producing.
    /// </summary>
    public void ResetProductionStartTime(double startTimeOffset)
    {
        if(IsProducing())
        {
            _productionStartingTime = TimerService.instance.now.AddSeconds(startTimeOffset);
            TimerService.instance.AmendTrigger(_timerCompletion, _productionStartingTime, _productionStartingTime.AddSeconds(businessData.GetTimerDuration(level, timerReductionMultiplier)), () => HandleProductionComplete(), hasAutoCollect, true);
        }
    }

    /// <summary>
    /// Pays bonus cycles with the ad-bonus modifier switched on and the other cycles with it off,
    /// adding both to cashWhileAway. It then restores the modifier to the state it had on entry.
    /// For 3 bonus and 7 plain cycles it makes two grants, 3 and 7 times the respective payouts.
    /// </summary>
    public void AwardIdleCash(double elapsedDuration, int bonusCycles, int noBonusCycles)
    {
        bool bonusWasActive = DataManager.instance.adBonusData.GetBonusModifier().isActive;
        
        if (bonusCycles > 0)
        {
            DataManager.instance.adBonusData.GetBonusModifier().Activate(); // set for ad bonus
            var bonusPayout = GetCurrentPayout() * bonusCycles;
            BaseGameController.instance.user.userData.AddCurrency(UserData.Currency.Cash, bonusPayout, true, "Return To Game", "With Ad Bonus");
            BaseGameController.instance.user.userData.cashWhileAway += bonusPayout;
            DataManager.instance.adBonusData.GetBonusModifier().Deactivate();
        }

        if (noBonusCycles > 0)
        {
            DataManager.instance.adBonusData.GetBonusModifier().Deactivate(); // unset for ad bonus
            var payout = GetCurrentPayout() * noBonusCycles;
            BaseGameController.instance.user.userData.cashWhileAway += payout;
            BaseGameController.instance.user.userData.AddCurrency(UserData.Currency.Cash, payout, true, "Return To Game", "Without Ad Bonus");
        }

        // Just to get back to how it was before farming
        if (bonusWasActive)
        {
            DataManager.instance.adBonusData.GetBonusModifier().Activate(); // set for ad bonus
        }
    }

    /// <summary>
    /// Auto-collect awards the cycles missed up to now plus the elapsed time, then shifts the start
    /// back by the remainder. With 125s elapsed and a 60s cycle, the start moves 5s earlier. The
    /// decimal modulus keeps the remainder exact.
    /// </summary>
    public void SimulateTime(int elapsedDuration)
    {
        if(purchased)
        {
            var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);

            if (hasAutoCollect)
            {
                int bonusCycles;
                int noBonusCycles;
                GetMissedCyclesInfos(TimerService.instance.now.AddSeconds(elapsedDuration), out bonusCycles, out noBonusCycles);
                AwardIdleCash(elapsedDuration, bonusCycles, noBonusCycles);
                _productionStartingTime = _productionStartingTime.AddSeconds(-(double)((decimal)elapsedDuration % (decimal)timerDuration));
            }
            else if(IsProducing())
            {
                // A running manual cycle just moves back by the full elapsed time, so it can
                // complete.
                _productionStartingTime = _productionStartingTime.AddSeconds(-elapsedDuration);
            }

            // The trigger is amended even when neither branch changed the start time.
            var completionTime = _productionStartingTime.AddSeconds(timerDuration);
            TimerService.instance.AmendTrigger(_timerCompletion, _productionStartingTime, completionTime, () => HandleProductionComplete(), hasAutoCollect, true);
        }
    }

    /// <summary>
    /// Auto-collect rebuilds the start from the trigger's scheduled time minus its initial
    /// duration; manual businesses clear it and wait for collection.
    /// </summary>
    public void HandleProductionComplete()
    {
        if(hasAutoCollect)
        {
            _productionStartingTime = _timerCompletion.scheduledTime - _timerCompletion.initialTimerDuration;
        }
        else
        {
            _productionStartingTime = DateTime.MinValue;
        }

        _isCashWaiting = !hasAutoCollect;
        
        if (onProductionCompleted != null)
        {
            onProductionCompleted.Invoke(this);
        }

        if (hasAutoCollect)
        {
            var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
            // Fast cycles pass false so cash is not added per cycle; it is batched instead.
            bool addCash = timerDuration > MIN_COLLECTION_TIME;
            CollectProduction(addCash);
        }
    }

    /// <summary>
    /// Clears the waiting flag and counts the collection even when no cash is added.
    /// </summary>
    public void CollectProduction(bool addCash)
    {
        _isCashWaiting = false;
        numberOfCollect++;
        var payout = GetCurrentPayout();
        var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
        // Cash is added when requested and the business is either manual or has cycles longer than
        // MIN_COLLECTION_TIME.
        if (addCash && (timerDuration > MIN_COLLECTION_TIME || !hasAutoCollect))
        {
            BaseGameController.instance.user.userData.AddCurrency(UserData.Currency.Cash, payout, false);
        }

        if (UserData.current.bossState.isBossActive &&
            this == UserData.current.bossState.bossSpawningBusiness)
        {
            // Adds the cash the boss reduction held back from the spawning business: a payout of
            // 80 with a factor of 0.8 blocks 100 - 80 = 20.
            UserData.current.bossState.cashBlocked +=
                (payout /
                 DataManager.instance.bossConfigurationData.businessPayoutReduction.transformationEquation
                     .Evaluate()) - payout;
        }

        // The first fast collection starts the batching trigger, so the branch below can
        // accumulate.
        if (_onCollectedTrigger == null && timerDuration <= MIN_COLLECTION_TIME)
        {
            RegisterCollectionTrigger();
        }

        // Slow or manual cycles notify at once; fast auto-collected payouts are saved for
        // OnCollectionTriggerComplete.
        if ((!hasAutoCollect || timerDuration > MIN_COLLECTION_TIME) && onCollected != null)
        {
            onCollected.Invoke(this);
        }
        else if (hasAutoCollect && _onCollectedTrigger != null)
        {
            _cachedOnCollectedAmount += payout;
        }
    }

    public TimeSpan RemainingTimeBeforeCompletion()
    {
        // Zero when no timer exists.
        return _timerCompletion != null ? _timerCompletion.remainingTime : TimeSpan.Zero;
    }

    public float ProductionCompletionPercent()
    {
        return _timerCompletion != null ? _timerCompletion.progressionPercent : 0;
    }

    public double GetCurrentPayout()
    {
        return businessData.GetPayout(level, _payoutMultiplier);
    }

    /// <summary>
    /// Zero without auto-collect: manual businesses earn nothing passively. A payout of 50 every
    /// 10s gives 5 per second.
    /// </summary>
    public double GetCurrentCashPerSecond()
    {
        if (hasAutoCollect)
        {
            var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
            return GetCurrentPayout() / timerDuration;
        }
        return 0;
    }

    /// <summary>
    /// Same rate as GetCurrentCashPerSecond but ignores whether auto-collect is owned.
    /// </summary>
    public double GetPotentialCashPerSecond()
    {
        var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
        return GetCurrentPayout() / timerDuration;
    }

    public double GetLevelUpgradeCost(int level, int offset)
    {
        // Applies the inherited discountMultiplier to the upgrade cost.
        return _businessDataBaseCache.GetUpgradeCost(level, offset, discountMultiplier);
    }

    /// <summary>
    /// Needs enough cash by both balance checks. The level is raised before breakpoints are
    /// recomputed. A running cycle keeps its start: if it started 4s ago and its length drops from
    /// 10s to 8s, it now completes 4s from now.
    /// </summary>
    public void AddCustomers(int quantity, double cost)
    {
        var currentCurrency =
            UserData.current.GetCurrencyQuantityWithOffset(UserData.Currency.Cash);
        if (cost <= BaseGameController.instance.user.userData.cash && cost <= currentCurrency)
        {
            BaseGameController.instance.user.userData.RemoveCurrency(UserData.Currency.Cash, cost, true, "Add Customers", _businessDataBaseCache.name, itemCountPerPurchase: quantity);
            level += quantity;

            UserData.current.easyGoalState.customersPurchased += quantity;
            UserData.current.mediumGoalState.customersPurchased += quantity;
            UserData.current.hardGoalState.customersPurchased += quantity;

            UpdateBreakpoints();

            if (onCustomersAdded != null)
            {
                onCustomersAdded.Invoke(this);
            }

            if (IsProducing())
            {
                var timerDuration = businessData.GetTimerDuration(level, timerReductionMultiplier);
                // Exact double comparison; the trigger is only amended when the cycle length
                // actually changed.
                if(_timerCompletion.initialTimerDuration.TotalSeconds != timerDuration)
                {
                    var completionTime = _productionStartingTime.AddSeconds(timerDuration);
                    TimerService.instance.AmendTrigger(_timerCompletion, _productionStartingTime, completionTime, _timerCompletion.callback, _timerCompletion.isRepetitive, true);
                }
            }
        }
    }

    /// <summary>
    /// Undoes unlocked breakpoints and removes the batching trigger, but leaves the production
    /// timer and its start time alone.
    /// </summary>
    public override void ResetUserData()
    {
        base.ResetUserData();
        foreach(var breakpoint in unlockedBreakpoints)
        {
            RemoveUnlockedBreakpoint(breakpoint);
        }
        if(_onCollectedTrigger != null)
        {
            TimerService.instance.DeleteEventRequest(_onCollectedTrigger);
            _onCollectedTrigger = null;
        }
        _breakpointModifier = 1;
        UpdateUpgradeMultipliers();
    }

    /// <summary>
    /// Fully rewinds the business. isBuilt is cleared before the final StartProduction, which
    /// therefore returns at once; production resumes only after the next Build.
    /// </summary>
    public override void ResetOnAscension()
    {
        base.ResetOnAscension();
        foreach(var breakpoint in unlockedBreakpoints)
        {
            RemoveUnlockedBreakpoint(breakpoint);
        }
        ClearListProperty("pendingBreakpointCrateLevels");
        if(IsProducing())
        {
            // The trigger is cancelled only while producing but cleared in every case, so a stale
            // timer is never reused.
            TimerService.instance.CancelTrigger(ref _timerCompletion);
        }

        _timerCompletion = null;
        _productionStartingTime = DateTime.MinValue;
        _isCashWaiting = false;
        numberOfCollect = 0;
        isBuilt = false;
        hasAutoCollect = false;
        _breakpointModifier = 1;
        UpdateBreakpoints();
        StartProduction();
    }

    /// <summary>
    /// Schedules one non-repeating trigger MIN_COLLECTION_TIME seconds ahead, or pushes the
    /// existing one forward to that same window.
    /// </summary>
    public void RegisterCollectionTrigger()
    {
        var currentTime = TimerService.instance.now;
        if (_onCollectedTrigger == null)
        {
            _onCollectedTrigger = TimerService.instance.CreateTrigger(currentTime, currentTime.AddSeconds(MIN_COLLECTION_TIME), OnCollectionTriggerComplete, false);
            _onCollectedTrigger.id = "ON COLLECTED " + GetDisplayName();
        }
        else
        {
            TimerService.instance.AmendTrigger(_onCollectedTrigger, currentTime, currentTime.AddSeconds(MIN_COLLECTION_TIME), OnCollectionTriggerComplete, false, true);
        }

    }

    /// <summary>
    /// Pays and resets the batched amount, then rearms itself while auto-collect is owned, so
    /// batches keep being paid every half second.
    /// </summary>
    private void OnCollectionTriggerComplete()
    {
        BaseGameController.instance.user.userData.AddCurrency(UserData.Currency.Cash, _cachedOnCollectedAmount, false);
        _cachedOnCollectedAmount = 0;
        if (hasAutoCollect)
        {
            RegisterCollectionTrigger();
        }
        if(onCollected != null)
        {
            onCollected.Invoke(this);
        }
    }

    /// <summary>
    /// On resume with auto-collect and an overdue timer, the missed cycles are paid and the timer
    /// is replaced. The new timer lines up with the old cycle grid: a 10s cycle that is 23s overdue
    /// has 3s of excess, so the next completion comes in 7s and starts 3s ago.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus == false && hasAutoCollect)
        {
            var now = TimerService.instance.now;
            if(now > _timerCompletion.scheduledTime)
            {
                
                var timeElapsed = now - _timerCompletion.scheduledTime;
                int bonusCycles;
                int noBonusCycles;
                GetMissedCyclesInfos(now, out bonusCycles, out noBonusCycles);
                
                AwardIdleCash(timeElapsed.TotalSeconds, bonusCycles, noBonusCycles);
                
                var ticksPerIteration = _timerCompletion.initialTimerDuration.Ticks;
                var excessTicks = timeElapsed.Ticks % ticksPerIteration;
                var newScheduledTime = now.AddTicks(ticksPerIteration - excessTicks);
                var newStartTime = newScheduledTime - _timerCompletion.initialTimerDuration;

                TimerService.instance.CancelTrigger(ref _timerCompletion);
                _timerCompletion = TimerService.instance.CreateTrigger(newStartTime, newScheduledTime, () => HandleProductionComplete(), true);
                _timerCompletion.id = "PRODUCT COMPLETE:" + GetDisplayName();
            }
        }
    }
}
