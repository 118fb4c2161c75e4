using SoltaVex;
using SoltaVex.GenericStore;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Goal progress counters for the current season goal. Each property reads and writes a named key
/// with a default of zero, false or None.
/// </summary>
public class GoalState : GSObject
{
    public GoalState()
	{
	}

	public CratesOpened cratesOpened
    {
        get { return GetProperty(() => new CratesOpened(), "cratesOpened"); }
        set { SetProperty(value, "cratesOpened"); }
    }

    public double cashCollected
    {
		get { return GetProperty<double>(0, "cashCollected"); }
		set { SetProperty<double>(value, "cashCollected"); }
    }

    public double liquorCollected
    {
		get { return GetProperty<double>(0, "liquorCollected"); }
		set { SetProperty<double>(value, "liquorCollected"); }
    }

	public double liquorSpent
	{
		get { return GetProperty<double>(0, "liquorSpent"); }
		set { SetProperty<double>(value, "liquorSpent"); }
	}

	public double hashCoinsSpent
    {
		get { return GetProperty<double>(0, "hashCoinsSpent"); }
		set { SetProperty<double>(value, "hashCoinsSpent"); }
    }

    public double cardsCollected
    {
		get { return GetProperty<double>(0d, "cardsCollected"); }
		set { SetProperty<double>(value, "cardsCollected"); }
    }

    public int tradesCompleted
    {
        get { return (int)GetProperty<int>(0, "tradesCompleted"); }
        set { SetProperty(value, "tradesCompleted"); }
    }

	public int characterUpgradesCompleted
	{
        get { return (int)GetProperty<int>(0, "characterUpgradesCompleted"); }
		set { SetProperty(value, "characterUpgradesCompleted"); }
    }

    public int businessUpgradesCompleted
    {
        get { return (int)GetProperty<int>(0, "businessUpgradesCompleted"); }
        set { SetProperty(value, "businessUpgradesCompleted"); }
    }

    public int customersPurchased
    {
        get { return (int)GetProperty<int>(0, "customersPurchased"); }
        set { SetProperty(value, "customersPurchased"); }
    }

    public GoalType currentGoalType
    {
        // The goal type is stored as its enum name, so renaming a GoalType member makes Enum.Parse
        // throw for saved data holding the old name.
        get { return (GoalType)Enum.Parse(typeof(GoalType), GetProperty<string>(GoalType.None.ToString(), "currentGoalType")); }
        set { SetProperty(value.ToString(), "currentGoalType"); }
    }

    public int currentGoalIndex
    {
        get { return GetProperty<int>(0, "currentGoalIndex"); }
        set { SetProperty(value, "currentGoalIndex"); }
    }

    public double currentDynamicCashCollectRequired
    {
		get { return GetProperty<double>(0, "currentDynamicCashCollectRequired"); }
		set { SetProperty<double>(value, "currentDynamicCashCollectRequired"); }
    }

    public IEnumerable<int> completedGoalIndexes
    {
        get { return GetEnumerableForListProperty<int>("completedGoalIndexes"); }
    }

	/// <summary>
	/// Only CompleteViaCredit sets this to true, and only ResetGoalProgress clears it.
	/// </summary>
	public bool completedViaCredit
	{
		get { return GetProperty<bool>(false, "completedViaCredit"); }
		private set { SetProperty<bool>(value, "completedViaCredit"); }
	}

	/// <summary>
	/// Counts list entries, so an index added twice by CompleteGoalIndex counts twice.
	/// </summary>
	public int numGoalsComplete
    {
        get { return completedGoalIndexes.Count(); }
    }

	/// <summary>
	/// Clears the completed goal list as well. ResetGoalProgress alone keeps it.
	/// </summary>
	public void Reset()
    {
        ClearListProperty("completedGoalIndexes");
        ResetGoalProgress();
    }

    public void ResetGoalProgress()
    {
		completedViaCredit = false;

		currentGoalType = GoalType.None;
        currentGoalIndex = 0;

        cratesOpened.Reset();
        cashCollected = 0;
        liquorCollected = 0;
        liquorSpent = 0;
        hashCoinsSpent = 0;
        cardsCollected = 0;
        businessUpgradesCompleted = 0;
        characterUpgradesCompleted = 0;
        currentDynamicCashCollectRequired = 0;
        tradesCompleted = 0;
        customersPurchased = 0;
    }

    public bool IsGoalIndexComplete(int index)
    {
        return completedGoalIndexes.Contains(index);
    }

    /// <summary>
    /// This method does no duplicate check, so callers should test IsGoalIndexComplete first.
    /// </summary>
    public void CompleteGoalIndex(int index)
    {
        AddItemToListProperty(index, "completedGoalIndexes");
    }

    /// <summary>
    /// Returns null for GoalType.None, or when the stored index is past the end of the current
    /// season's list for that type.
    /// </summary>
    public GoalTargetData GetTrackedGoal()
    {
        switch(currentGoalType)
        {
            case GoalType.Easy:
                if (SeasonService.instance.currentSeasonData.easyGoals.Count > currentGoalIndex)
                    return SeasonService.instance.currentSeasonData.easyGoals[currentGoalIndex];
                break;
            case GoalType.Medium:
                if (SeasonService.instance.currentSeasonData.mediumGoals.Count > currentGoalIndex)
                    return SeasonService.instance.currentSeasonData.mediumGoals[currentGoalIndex];
                break;
            case GoalType.Hard:
                if (SeasonService.instance.currentSeasonData.hardGoals.Count > currentGoalIndex)
                    return SeasonService.instance.currentSeasonData.hardGoals[currentGoalIndex];
                break;
        }
        return null;
    }

    /// <summary>
    /// Easy goals are checked first, then medium, then hard. If the goal is in none of them, the
    /// type and index stay as they were, but the dynamic cash target below is still recomputed.
    /// </summary>
    public void SetCurrentGoal(GoalTargetData goalTargetData)
    {
        if (SeasonService.instance.currentSeasonData.easyGoals.Contains(goalTargetData))
        {
            currentGoalType = GoalType.Easy;
            currentGoalIndex = SeasonService.instance.currentSeasonData.easyGoals.IndexOf(goalTargetData);
        }
        else if(SeasonService.instance.currentSeasonData.mediumGoals.Contains(goalTargetData))
        {
            currentGoalType = GoalType.Medium;
            currentGoalIndex = SeasonService.instance.currentSeasonData.mediumGoals.IndexOf(goalTargetData);
        }
        else if(SeasonService.instance.currentSeasonData.hardGoals.Contains(goalTargetData))
        {
            currentGoalType = GoalType.Hard;
            currentGoalIndex = SeasonService.instance.currentSeasonData.hardGoals.IndexOf(goalTargetData);
        }

        if (goalTargetData != null && goalTargetData.dynamicCashCollectRequired != null)
        {
            currentDynamicCashCollectRequired = goalTargetData.dynamicCashCollectRequired.Evaluate(null);
			
			// If the value is 0, we want to set the current cash per second * remaining seconds in season.
			if(currentDynamicCashCollectRequired == 0d) {
				// An evaluated value of 0 means fall back to the user's average potential cash per
				// second scaled by the configured coefficient. For example, 50 per second with a
				// coefficient of 3600 gives 180000.
				currentDynamicCashCollectRequired = UserData.current.AveragePotentialCashPerSecond() * Singleton<DataManager>.instance.coreConfigurationData.dynamicCashCoefficient;
			}
        }
    }

    /// <summary>
    /// TimeSpan.MaxValue means no estimate: there is no tracked goal, or it has no positive cash
    /// target.
    /// </summary>
    public TimeSpan GetTimeUntilGoalIsComplete()
    {
        GoalTargetData goalTarget = GetTrackedGoal();

        if (goalTarget != null)
        {
            double adjustedTargetCash = 0;

            // Calculate adjustedTargetCash as the target cash value required to complete the goal.
            if(goalTarget.cashCollectRequired > 0)
            {
                adjustedTargetCash = goalTarget.cashCollectRequired;
			}
			else if(goalTarget.dynamicCashCollectRequired != null)
			{
				adjustedTargetCash = currentDynamicCashCollectRequired;
			}

			if (adjustedTargetCash > 0)
            {
                // Adjust the adjustedTargetCash to account for amount already earned
                double remainingCashToEarn = adjustedTargetCash - cashCollected;

                // Create some convenience variables for the objects needed to calculate the time remaning for a cash goal
                AdBonusData adBonusData = Singleton<DataManager>.instance.adBonusData;

                // If there is an ad bonus active at the moment, calculate time with the ad bonus.
                if (adBonusData.IsBonusActive())
                    return CalculateGoalTimeWithBonus(adBonusData, remainingCashToEarn);
                else
                {
                    // if no ad bonus is active, no calculation is needed
                    double completeGoalSeconds = CalculateSecondsToCompleteGoal(remainingCashToEarn);
                    return TimeSpanFromSeconds(completeGoalSeconds);
                }
            }
        }
        // Also reached for goals with no cash target.
        return TimeSpan.MaxValue;
    }

	public void CompleteViaCredit()
	{
		completedViaCredit = true;
	}

	private double CalculateCashOverTime(TimeSpan timeSpan)
    {
		double cashPerSecond = CalculateCurrentCashPerSecond();
        return CalculateCashOverTime(timeSpan, cashPerSecond);
    }

    private double CalculateCashOverTime(TimeSpan timeSpan, double cashPerSecond)
    {
        return timeSpan.TotalSeconds * cashPerSecond;
    }

    private double CalculateSecondsToCompleteGoal(double targetCash)
    {
        double cashPerSecond = CalculateCurrentCashPerSecond();
        return CalculateSecondsToCompleteGoal(targetCash, cashPerSecond);
    }

    /// <summary>
    /// A rate of zero or less gives double.MaxValue, which TimeSpanFromSeconds turns into
    /// TimeSpan.MaxValue. For example, 1000 cash at 50 per second takes 20 seconds.
    /// </summary>
    private double CalculateSecondsToCompleteGoal(double targetCash, double cashPerSecond)
    {
        return cashPerSecond > 0 ? targetCash / cashPerSecond : double.MaxValue;
    }

    private double CalculateCurrentCashPerSecond()
    {
        return CalculateCurrentCashPerSecond(1);
    }

    /// <summary>
    /// Only businesses with auto collect add to the rate. Each business rate is scaled by the
    /// multiplier, so 10 and 30 per second with a multiplier of 0.5 give 20.
    /// </summary>
    private double CalculateCurrentCashPerSecond(double multiplier)
    {
        double cashPerSecond = 0;
        // Calculate the total cash per second of all configured businesses
        foreach (ActiveBusinessData activeBusinessData in SeasonService.instance.currentSeasonData.activeBusinesses)
        {
			Business business = UserData.current.GetBusinessFromBusinessData(activeBusinessData.businessData);
			if (business.hasAutoCollect)
			{
				cashPerSecond += business.GetCurrentCashPerSecond() * multiplier;
			}
        }
        return cashPerSecond;
    }

    /// <summary>
    /// The cash for the bonus window is computed at the base rate. For example, with a base rate of
    /// 10 per second, 60 seconds of bonus left, a target of 1000 and a coefficient of 2: 600 is
    /// earned in the window, the remaining 400 at 5 per second takes 80 seconds, and the window
    /// itself takes 60 seconds, giving 140 seconds.
    /// </summary>
    private TimeSpan CalculateGoalTimeWithBonus(AdBonusData adBonusData, double targetCash)
    {
        TimeSpan remainingTime = adBonusData.GetRemainingTime();
        double baseRateCashPerSecond = CalculateCurrentCashPerSecond();

        // See how much cash will be collected in the time remaning of the bonus
        double cashEarnedInRemainingBonusTime = CalculateCashOverTime(remainingTime, baseRateCashPerSecond);

        // If the target cash will be earned before the ad bonus ends
        if (cashEarnedInRemainingBonusTime > targetCash)
        {
            // Calcuate the remaining time with base rate
            double remainingSeconds = CalculateSecondsToCompleteGoal(targetCash, baseRateCashPerSecond);

            // Return that this will be complete within the remaining time of the bonus
            return TimeSpanFromSeconds(remainingSeconds);
        }

        // If the ad bonus will end before target cash is earned...
        double bonusCoefficient = adBonusData.GetBaseBonusValue();

        // 1) Adjust the target cash to account for the bonus cash that will be earned during the bonus
        double bonusAdjustedTargetCash = targetCash - cashEarnedInRemainingBonusTime;

        // 2) Find out the seconds it would take to earn the adjusted target cash at an artificially reduced rate.
        double bonusSeconds = CalculateSecondsToCompleteGoal(bonusAdjustedTargetCash, CalculateCurrentCashPerSecond(1/bonusCoefficient));

        // 3) Find out the seconds it would take to earn the cash earned during the bonus at the normal rate.
        double normalSeconds = CalculateSecondsToCompleteGoal(cashEarnedInRemainingBonusTime, baseRateCashPerSecond);

        // Finally, add these two time frames together to predict the time to complete the goal with the remaining time from the bonus.
        return TimeSpanFromSeconds(bonusSeconds + normalSeconds);
    }

    /// <summary>
    /// TimeSpan.FromSeconds throws for values beyond TimeSpan's range, such as double.MaxValue, and
    /// for NaN. Those cases map to TimeSpan.MaxValue.
    /// </summary>
    private TimeSpan TimeSpanFromSeconds(double seconds)
    {
        try
        {
            return TimeSpan.FromSeconds(seconds);
        }
        catch(Exception)
        {
            return TimeSpan.MaxValue;
        }
    }
}
