/*
 * Keeps up to three active goals for the current season in easy, medium and hard slots, fills
 * empty slots from the season's goal lists and saves each choice into the user's matching goal
 * state. Setup subscribes CheckGoalRequirements to user and business change events; the check runs
 * at most once per 0.2 seconds of real time, leaves a pending flag that Update picks up, and
 * raises onGoalReady for each filled, claimable slot. CompleteGoal marks a goal done and, unless
 * the goal was simulated, runs a coroutine that grants and animates the reward, waits for dialogs
 * and a character reveal, then refills the slots and raises onGoalCompleted.
 * ForceCompleteCurrentGoal tops up resources until one goal's requirement is met, and
 * ForceCompleteCurrentSeason pays out every unpaid goal reward plus the final crate before
 * resetting for the next season. A coroutine started by Setup reschedules a local notification
 * every five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex;
using SoltaVex.DataObjects;
using SoltaVex.Features.Crate;
using SoltaVex.Features.Currency;
using SoltaVex.Services.Mentor;
using UnityEngine;
using SoltaVex.RalleTo.Features.Characters;
using SoltaVex.RalleTo.Features.Goals;
using SoltaVex.RalleTo.Features.PlotPoints;

public class GoalService : ServiceBase {
    /// <summary>
    /// Seconds that ScheduleGoalNotification waits between two reschedules of the notification.
    /// </summary>
    private const float NOTIFICATION_INTERVAL = 5f;
    /// <summary>
    /// Minimum real-time gap, in seconds, between two runs of the claimability check. A call that
    /// arrives inside the gap sets _checkRequirementsWhenPossible instead of running.
    /// </summary>
    private float _timeBetweenRequirementsChecks = 0.2f;

    public event Action onShowNewGoal;
    /// <summary>
    /// Raised only by HideGoal in this class, with no arguments.
    /// </summary>
    public event Action onHideGoal;
    /// <summary>
    /// Raised with one goal per claimable slot by CheckGoalRequirements, and with any goal at all
    /// by ShowGoalReady, so a listener can receive the same goal several times.
    /// </summary>
    public event Action<GoalTargetData> onGoalReady;
    /// <summary>
    /// Raised after the slots have been refilled, both on the simulated path of CompleteGoal and at
    /// the end of CompleteGoalSequence.
    /// </summary>
    public event Action<GoalTargetData> onGoalCompleted;

    /// <summary>
    /// Slot values are copied from each goal state's tracked goal by UpdateGoals. Because of the
    /// fallbacks in the GetFirstAvailable methods, a slot can hold a goal from another difficulty
    /// list; for example, the easy slot gets a medium goal once every easy goal is complete.
    /// </summary>
    private GoalTargetData _easyGoalTargetData;
    private GoalTargetData _mediumGoalTargetData;
    private GoalTargetData _hardGoalTargetData;

    public GoalTargetData easyGoalTargetData { get { return _easyGoalTargetData; } }
    public GoalTargetData mediumGoalTargetData { get { return _mediumGoalTargetData; } }
    public GoalTargetData hardGoalTargetData { get { return _hardGoalTargetData; } }

    /// <summary>
    /// Written only through AutomateDisplay; this class stores the value and exposes it but does
    /// not act on it.
    /// </summary>
    private bool _automateDisplay;
    public bool automateDisplay { get { return _automateDisplay; } }

    /// <summary>
    /// False until UpdateGoals has filled at least one slot, and again whenever every slot is
    /// empty.
    /// </summary>
    public bool hasCurrentGoals {
        get {
            return _easyGoalTargetData != null || _mediumGoalTargetData != null || _hardGoalTargetData != null;
        }
    }

    /// <summary>
    /// Same test and order as GetClaimableGoalTargetData, returned as a flag instead of a goal.
    /// </summary>
    public bool hasClaimableGoal {
        get { return (_easyGoalTargetData != null && _easyGoalTargetData.CanClaimGoal()) || (_mediumGoalTargetData != null && _mediumGoalTargetData.CanClaimGoal()) || (_hardGoalTargetData != null && _hardGoalTargetData.CanClaimGoal()); }
    }

    private static GoalService _instance;
    /// <summary>
    /// Lazy lookup: while nothing has been found, each access searches the scene again with
    /// FindObjectOfType; once a component is found it is cached. Returns null if the scene has no
    /// GoalService.
    /// </summary>
    public static GoalService instance {
        get {
            _instance = _instance ?? GameObject.FindObjectOfType<GoalService>();
            return _instance;
        }
    }

    /// <summary>
    /// Character waiting to be revealed after a goal. CompleteGoalSequence polls until this becomes
    /// null, which happens through ClearAddedCharacter or HandleNewSeason.
    /// </summary>
    private CharacterData _newlyAddedCharacter;

    /// <summary>
    /// Real time of the last check that actually ran. It starts at 0, so the first check runs once
    /// 0.2 seconds of real time have passed since startup.
    /// </summary>
    private float _lastCheckRequirementsTime = 0f;
    /// <summary>
    /// Set when a check is throttled; Update clears it and runs the deferred check.
    /// </summary>
    private bool _checkRequirementsWhenPossible = false;

    /// <summary>
    /// Needs UserData.current to exist, and should run once, because each call adds another set of
    /// handlers and starts another notification coroutine.
    /// </summary>
    public void Setup() {
        UserData.current.onAscensionStarted += HandleNewSeason;
        // The lambdas turn the events' argument lists into a call with no arguments. Being
        // anonymous, they cannot be removed later with -=.
        UserData.current.onCashChanged += (user, value) => { CheckGoalRequirements(); };
        UserData.current.onLiquorsChanged += (user, value) => { CheckGoalRequirements(); };
        UserData.current.onGlobalBonusChanged += CheckGoalRequirements;
        UserData.current.onCharacterAdded += (obj) => { CheckGoalRequirements(); };
        UserData.current.cards.onCardsChanged += CheckGoalRequirements;

        // Only businesses already in the list at this moment get handlers; a business added to the
        // list later is not watched.
        foreach (Business business in UserData.current.businesses) {
            business.onAutoCollectPurchased += (obj) => { CheckGoalRequirements(); };
            business.onUpgraded += (obj) => { CheckGoalRequirements(); };
            business.onBusinessBuilt += (obj) => { CheckGoalRequirements(); };
            business.onCustomersAdded += (obj) => { CheckGoalRequirements(); };
        }

        // The coroutine loops forever and lives as long as this component keeps running
        // coroutines.
        StartCoroutine(ScheduleGoalNotification());
    }

    /// <summary>
    /// On ascension, drops the character waiting for a reveal, which also releases a
    /// CompleteGoalSequence that is polling for it, and discards any deferred check.
    /// </summary>
    private void HandleNewSeason() {
        _newlyAddedCharacter = null;
        _checkRequirementsWhenPossible = false;
    }

    public void CheckGoalRequirements() {
        // Throttle example: the last check ran at 10.00 s; a call at 10.15 s sees a gap of 0.15,
        // which is below 0.2, so only the flag is set; Update runs the check on the first frame at
        // 10.20 s or later.
        if (Time.realtimeSinceStartup - _lastCheckRequirementsTime >= _timeBetweenRequirementsChecks) {
            // With no subscribers nothing is raised, but the timestamp below still advances, so a
            // subscriber added right after has to wait for the next window.
            if (_easyGoalTargetData != null && _easyGoalTargetData.CanClaimGoal() && onGoalReady != null) {
                onGoalReady(_easyGoalTargetData);
            }

            if (_mediumGoalTargetData != null && _mediumGoalTargetData.CanClaimGoal() && onGoalReady != null) {
                onGoalReady(_mediumGoalTargetData);
            }

            if (_hardGoalTargetData != null && _hardGoalTargetData.CanClaimGoal() && onGoalReady != null) {
                onGoalReady(_hardGoalTargetData);
            }

            // The timestamp moves only when the check ran, so throttled calls do not push the
            // window further out.
            _lastCheckRequirementsTime = Time.realtimeSinceStartup;
        }
        else {
            // Any number of calls inside one window collapse into a single deferred check.
            _checkRequirementsWhenPossible = true;
        }
    }

    /// <summary>
    /// Unity calls this every frame. The flag is cleared before the call, and the same time
    /// condition guarantees the call runs the check rather than deferring it again.
    /// </summary>
    void Update() {
        if (_checkRequirementsWhenPossible && Time.realtimeSinceStartup - _lastCheckRequirementsTime >= _timeBetweenRequirementsChecks) {
            _checkRequirementsWhenPossible = false;
            CheckGoalRequirements();
        }
    }

    /// <summary>
    /// Searches in fixed priority order (easy, medium, hard) and returns the first filled slot
    /// whose goal can be claimed. Returns null when no slot qualifies.
    /// </summary>
    public GoalTargetData GetClaimableGoalTargetData() {
        if (_easyGoalTargetData != null && _easyGoalTargetData.CanClaimGoal()) {
            return _easyGoalTargetData;
        }

        if (_mediumGoalTargetData != null && _mediumGoalTargetData.CanClaimGoal()) {
            return _mediumGoalTargetData;
        }

        if (_hardGoalTargetData != null && _hardGoalTargetData.CanClaimGoal()) {
            return _hardGoalTargetData;
        }

        return null;
    }

    public void AutomateDisplay(bool automate) {
        _automateDisplay = automate;
    }

    /// <summary>
    /// Bypasses both the throttle and the claimability test; the goal passed in does not have to be
    /// in any slot.
    /// </summary>
    public void ShowGoalReady(GoalTargetData goalTargetData) {
        if (onGoalReady != null) {
            onGoalReady(goalTargetData);
        }
    }

    public void HideGoal() {
        if (onHideGoal != null) {
            onHideGoal();
        }
    }

    /// <summary>
    /// Marks the goal's index complete in the state of the season list that contains it, checking
    /// easy, then medium, then hard lists; only the first list that matches is used. The goal
    /// states and the season lists must share indexing for this to mark the right entry. A goal
    /// found in no list marks nothing.
    /// </summary>
    private void IncrementGoal(GoalTargetData goalTargetData) {
        if (SeasonService.instance.currentSeasonData.easyGoals.Contains(goalTargetData)) {
            UserData.current.easyGoalState.CompleteGoalIndex(SeasonService.instance.currentSeasonData.easyGoals.IndexOf(goalTargetData));
        }
        else if (SeasonService.instance.currentSeasonData.mediumGoals.Contains(goalTargetData)) {
            UserData.current.mediumGoalState.CompleteGoalIndex(SeasonService.instance.currentSeasonData.mediumGoals.IndexOf(goalTargetData));
        }
        else if (SeasonService.instance.currentSeasonData.hardGoals.Contains(goalTargetData)) {
            UserData.current.hardGoalState.CompleteGoalIndex(SeasonService.instance.currentSeasonData.hardGoals.IndexOf(goalTargetData));
        }

        // Progress is reset according to which state tracks the goal, not which list holds it.
        // Example: a medium goal sitting in the easy slot gets its index completed in the medium
        // state, while the easy state's progress is reset.
        if (UserData.current.easyGoalState.GetTrackedGoal() == goalTargetData) {
            UserData.current.easyGoalState.ResetGoalProgress();
        }
        else if (UserData.current.mediumGoalState.GetTrackedGoal() == goalTargetData) {
            UserData.current.mediumGoalState.ResetGoalProgress();
        }
        else if (UserData.current.hardGoalState.GetTrackedGoal() == goalTargetData) {
            UserData.current.hardGoalState.ResetGoalProgress();
        }
    }

    /// <summary>
    /// Loads the saved tracked goal of each slot, then fills empty slots in the order easy, medium,
    /// hard. Because the GetFirstAvailable methods skip any goal already in a slot, filling easy
    /// first changes what the medium and hard slots can receive.
    /// </summary>
    public void UpdateGoals(bool sendMentorEvent) {
        var tempEasy = UserData.current.easyGoalState.GetTrackedGoal();
        var tempMedium = UserData.current.mediumGoalState.GetTrackedGoal();
        var tempHard = UserData.current.hardGoalState.GetTrackedGoal();

        // A begin event goes out only for a saved goal that differs from what this service held
        // before, meaning a goal that is new to this instance.
        if (sendMentorEvent && tempEasy != null && tempEasy != _easyGoalTargetData) {
            SendGoalBeginMentorEvent(tempEasy);
        }
        if (sendMentorEvent && tempMedium != null && tempMedium != _mediumGoalTargetData) {
            SendGoalBeginMentorEvent(tempMedium);
        }
        if (sendMentorEvent && tempHard != null && tempHard != _hardGoalTargetData) {
            SendGoalBeginMentorEvent(tempHard);
        }

        // Slots are overwritten before filling, so the checks of goals in progress inside the
        // GetFirstAvailable methods compare against the current assignments.
        _easyGoalTargetData = tempEasy;
        _mediumGoalTargetData = tempMedium;
        _hardGoalTargetData = tempHard;

        // An empty easy slot may fall back to a medium or hard goal. SetCurrentGoal and the promo
        // check are called even when no goal was found and the value is null.
        if (_easyGoalTargetData == null) {
            _easyGoalTargetData = GetFirstAvailableEasyGoal(false);
            UserData.current.easyGoalState.SetCurrentGoal(_easyGoalTargetData);

            if (sendMentorEvent && _easyGoalTargetData != null) {
                SendGoalBeginMentorEvent(_easyGoalTargetData);
            }

            SeasonService.instance.CheckForPromoAfterGoalActivated(_easyGoalTargetData);
        }

        // maxSimultaneousGoals controls filling: 1 fills easy only, 2 also fills medium, 3 or more
        // fills all three. A saved medium or hard goal is still loaded into its slot above, even
        // when the limit stops refilling that slot.
        if (SeasonService.instance.currentSeasonData.maxSimultaneousGoals > 1 && _mediumGoalTargetData == null) {
            _mediumGoalTargetData = GetFirstAvailableMediumGoal(false);
            UserData.current.mediumGoalState.SetCurrentGoal(_mediumGoalTargetData);

            if (sendMentorEvent && _mediumGoalTargetData != null) {
                SendGoalBeginMentorEvent(_mediumGoalTargetData);
            }

            SeasonService.instance.CheckForPromoAfterGoalActivated(_mediumGoalTargetData);
        }

        if (SeasonService.instance.currentSeasonData.maxSimultaneousGoals > 2 && _hardGoalTargetData == null) {
            _hardGoalTargetData = GetFirstAvailableHardGoal(false);
            UserData.current.hardGoalState.SetCurrentGoal(_hardGoalTargetData);

            if (sendMentorEvent && _hardGoalTargetData != null) {
                SendGoalBeginMentorEvent(_hardGoalTargetData);
            }

            SeasonService.instance.CheckForPromoAfterGoalActivated(_hardGoalTargetData);
        }
    }

    /// <summary>
    /// Maps the goal type to its state and asks whether that index is complete; any other GoalType
    /// value returns false.
    /// </summary>
    public bool IsGoalCompleted(GoalType goalType, int goalIndex) {
        switch (goalType) {
            case GoalType.Easy:
                return UserData.current.easyGoalState.IsGoalIndexComplete(goalIndex);
            case GoalType.Medium:
                return UserData.current.mediumGoalState.IsGoalIndexComplete(goalIndex);
            case GoalType.Hard:
                return UserData.current.hardGoalState.IsGoalIndexComplete(goalIndex);
        }

        return false;
    }

    /// <summary>
    /// Builds an analytics category from the one-based season number and the goal type name. For
    /// example, seasonIndex 0 and GoalType.Easy give "Season 1 - Easy", sent with the goal's
    /// position in its chain and the chain's length.
    /// </summary>
    private void SendGoalBeginMentorEvent(GoalTargetData goal) {
        int season = UserData.current.seasonIndex + 1;
        GoalType type = SeasonService.instance.GetTypeForGoal(goal);
        string category = string.Format("Season {0} - {1}", season, type);
        int indexInChain = SeasonService.instance.GetGoalIndexForChain(goal, type);
        int totalGoalsInChain = SeasonService.instance.GetTotalGoalsForType(type);
        GoalBeginEvent mentorEvent = new GoalBeginEvent(goal, category, indexInChain, totalGoalsInChain);
        Mentor.Instance.SendEvent(mentorEvent);
    }

    /// <summary>
    /// Same category, index and total as the begin event, sent as a completion event.
    /// </summary>
    private void SendGoalCompleteEvent(GoalTargetData goal) {
        int season = UserData.current.seasonIndex + 1;
        GoalType type = SeasonService.instance.GetTypeForGoal(goal);
        string category = string.Format("Season {0} - {1}", season, type);
        int indexInChain = SeasonService.instance.GetGoalIndexForChain(goal, type);
        int totalGoalsInChain = SeasonService.instance.GetTotalGoalsForType(type);
        GoalCompleteEvent mentorEvent = new GoalCompleteEvent(goal, category, indexInChain, totalGoalsInChain);
        Mentor.Instance.SendEvent(mentorEvent);
    }

    /// <summary>
    /// Gets the next available easy goal
    /// </summary>
    /// <param name="skipOthers">Don't fallback on medium/hard if none are available</param>
    private GoalTargetData GetFirstAvailableEasyGoal(bool skipOthers) {
        // Scans the easy list in order for the first goal that is neither complete nor held by any
        // slot. A fallback call passes true, so that call does not fall back again and the mutual
        // calls cannot recurse without end.
        GoalTargetData availableEasyGoal = null;
        for (int i = 0; i < SeasonService.instance.currentSeasonData.easyGoals.Count; i++) {
            bool goalComplete = UserData.current.easyGoalState.IsGoalIndexComplete(i);
            // All three slots are checked because any slot may hold a goal from this list.
            bool goalInProgress = _easyGoalTargetData == SeasonService.instance.currentSeasonData.easyGoals[i] || _mediumGoalTargetData == SeasonService.instance.currentSeasonData.easyGoals[i] || _hardGoalTargetData == SeasonService.instance.currentSeasonData.easyGoals[i];
            bool goalActive = !goalComplete && !goalInProgress;

            if (goalActive) {
                availableEasyGoal = SeasonService.instance.currentSeasonData.easyGoals[i];
                break;
            }
        }

        // Fallback order for easy is medium first, then hard; for example, with every easy goal
        // complete, the first free medium goal is returned.
        if (!skipOthers && availableEasyGoal == null) {
            availableEasyGoal = GetFirstAvailableMediumGoal(true);
        }

        if (!skipOthers && availableEasyGoal == null) {
            availableEasyGoal = GetFirstAvailableHardGoal(true);
        }

        return availableEasyGoal;
    }

    /// <summary>
    /// Gets the next available medium goal
    /// </summary>
    /// <param name="skipOthers">Don't fallback on easy/hard if none are available</param>
    private GoalTargetData GetFirstAvailableMediumGoal(bool skipOthers) {
        // Scans the medium list the same way; its fallback order is easy, then hard.
        GoalTargetData availableMediumGoal = null;
        for (int i = 0; i < SeasonService.instance.currentSeasonData.mediumGoals.Count; i++) {
            bool goalComplete = UserData.current.mediumGoalState.IsGoalIndexComplete(i);
            bool goalInProgress = _easyGoalTargetData == SeasonService.instance.currentSeasonData.mediumGoals[i] || _mediumGoalTargetData == SeasonService.instance.currentSeasonData.mediumGoals[i] || _hardGoalTargetData == SeasonService.instance.currentSeasonData.mediumGoals[i];
            bool goalActive = !goalComplete && !goalInProgress;

            if (goalActive) {
                availableMediumGoal = SeasonService.instance.currentSeasonData.mediumGoals[i];
                break;
            }
        }

        if (!skipOthers && availableMediumGoal == null) {
            availableMediumGoal = GetFirstAvailableEasyGoal(true);
        }

        if (!skipOthers && availableMediumGoal == null) {
            availableMediumGoal = GetFirstAvailableHardGoal(true);
        }

        return availableMediumGoal;
    }

    /// <summary>
    /// Gets the next available hard goal
    /// </summary>
    /// <param name="skipOthers">Don't fallback on easy/medium if none are available</param>
    private GoalTargetData GetFirstAvailableHardGoal(bool skipOthers) {
        // Scans the hard list the same way; its fallback order is medium, then easy.
        GoalTargetData availableHardGoal = null;
        for (int i = 0; i < SeasonService.instance.currentSeasonData.hardGoals.Count; i++) {
            bool goalComplete = UserData.current.hardGoalState.IsGoalIndexComplete(i);
            bool goalInProgress = _easyGoalTargetData == SeasonService.instance.currentSeasonData.hardGoals[i] || _mediumGoalTargetData == SeasonService.instance.currentSeasonData.hardGoals[i] || _hardGoalTargetData == SeasonService.instance.currentSeasonData.hardGoals[i];
            bool goalActive = !goalComplete && !goalInProgress;

            if (goalActive) {
                availableHardGoal = SeasonService.instance.currentSeasonData.hardGoals[i];
                break;
            }
        }

        if (!skipOthers && availableHardGoal == null) {
            availableHardGoal = GetFirstAvailableMediumGoal(true);
        }

        if (!skipOthers && availableHardGoal == null) {
            availableHardGoal = GetFirstAvailableEasyGoal(true);
        }

        return availableHardGoal;
    }

    /// <summary>
    /// Meets only the first requirement that matches in this else-if chain, so the order of the
    /// branches decides which one wins when a goal sets several. It only tops up resources and
    /// upgrades; it does not mark the goal complete or call CompleteGoal.
    /// </summary>
    public void ForceCompleteCurrentGoal(GoalTargetData goalTargetData, string source, string subsource) {
        // Cash currently held must reach the requirement; for example, requiring 1000 while
        // holding 750 adds 250.
        if (goalTargetData.cashRequired > 0) {
            double cash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);
            if (cash < goalTargetData.cashRequired) {
                var shortage = goalTargetData.cashRequired - cash;
                UserData.current.AddCurrency(UserData.Currency.Cash, shortage, true, source, subsource);
            }
        }
        else if (goalTargetData.cashCollectRequired > 0) {
            // Measures against the cash collected for this goal rather than the current balance,
            // and adds the gap as cash.
            var cashCollected = UserData.current.GetGoalCashCollected(goalTargetData);
            if (cashCollected < goalTargetData.cashCollectRequired) {
                var shortage = goalTargetData.cashCollectRequired - cashCollected;
                UserData.current.AddCurrency(UserData.Currency.Cash, shortage, true, source, subsource);
            }
        }
        else if (UserData.current.GetGoalDynamicCashRequired(goalTargetData) > 0) {
            // Same shortfall rule as above, with the required amount computed per user and read
            // again at each use.
            var cashCollected = UserData.current.GetGoalCashCollected(goalTargetData);
            if (cashCollected < UserData.current.GetGoalDynamicCashRequired(goalTargetData)) {
                var shortage = UserData.current.GetGoalDynamicCashRequired(goalTargetData) - cashCollected;
                UserData.current.AddCurrency(UserData.Currency.Cash, shortage, true, source, subsource);
            }
        }
        else if (goalTargetData.liquorCollectRequired > 0) {
            // Adds the gap between the liquor collected for this goal and the required amount as
            // liquor.
            var productionCollected = UserData.current.GetGoalLiquorCollected(goalTargetData);
            if (productionCollected < goalTargetData.liquorCollectRequired) {
                var shortage = goalTargetData.liquorCollectRequired - productionCollected;
                UserData.current.AddCurrency(UserData.Currency.Liquor, shortage, true, source, subsource);
            }
        }
        else if (goalTargetData.spendLiquorRequired > 0) {

        }
        else if (goalTargetData.spendHashCoinsRequired > 0) {

        }
        else if (goalTargetData.cardsCollectRequired > 0) {

        }
        else if (goalTargetData.businessDataForLevelGoal != null) {
            // Buying and upgrading go through the map panel item's buttons, so nothing happens
            // when the business has no panel item.
            var mapPanelItem = ScreenManager.instance.mapScreen.GetMapPanelItem(goalTargetData.businessDataForLevelGoal);
            if (mapPanelItem != null) {
                Business business = UserData.current.GetBusinessFromBusinessData(goalTargetData.businessDataForLevelGoal);

                // Buying comes first; UpgradeBusinessHelper then taps upgrade once for each
                // missing level.
                PurchaseBusinessHelper(business, mapPanelItem, source, subsource);

                UpgradeBusinessHelper(business, mapPanelItem, goalTargetData.businessLevelToReach, source, subsource);
            }
        }
        else if (goalTargetData.numberOfBusinessLevelToReach > 0) {
            // Counts the active businesses already at the target level, then brings businesses
            // below it up to that level in list order until the count is met. Example: 3 needed, 1
            // already there, so the first two businesses below the target are bought and upgraded.
            var activeBusinesses = SeasonService.instance.currentSeasonData.activeBusinesses;

            int num = 0;
            foreach (var item in activeBusinesses) {
                Business bus = UserData.current.GetBusinessFromBusinessData(item.businessData);
                if (bus.level >= goalTargetData.businessLevelToReach) {
                    num++;
                }
            }
            if (num < goalTargetData.numberOfBusinessLevelToReach) {
                foreach (var item in activeBusinesses) {
                    Business bus = UserData.current.GetBusinessFromBusinessData(item.businessData);
                    if (bus.level < goalTargetData.businessLevelToReach) {
                        var mapPanItem = ScreenManager.instance.mapScreen.GetMapPanelItem(item.businessData);
                        PurchaseBusinessHelper(bus, mapPanItem, source, subsource);
                        
                        UpgradeBusinessHelper(bus, mapPanItem, goalTargetData.businessLevelToReach, source, subsource);
                        num++;
                    }
                    if (num >= goalTargetData.numberOfBusinessLevelToReach) {
                        break;
                    }
                }
            }
        }
        else if (goalTargetData.numberOfBusinessUpgradesRequired > 0) {

        }
        else if (goalTargetData.characterToUpgrade != null) {
            // Upgrades a single named character to the card level in the goal.
            Character character = UserData.current.GetCharacterFromCharacterData(goalTargetData.characterToUpgrade);
            UpgradeCharacterHelper(character, goalTargetData.characterCardLevelToReach, source, subsource);
        }
        else if (goalTargetData.numberOFCharactersToUpgrade > 1) {
            // Same counting pattern as the business-level branch, applied to the user's characters
            // in their list order.
            var chars = UserData.current.characters;
            int num = 0;
            foreach (var item in chars) {
                if (item.level >= goalTargetData.characterCardLevelToReach) {
                    num++;
                }
            }
            if (num < goalTargetData.numberOFCharactersToUpgrade) {
                foreach (var item in chars) {
                    if (item.level < goalTargetData.characterCardLevelToReach) {
                        UpgradeCharacterHelper(item, goalTargetData.characterCardLevelToReach, source, subsource);
                        num++;
                    }
                    if (num >= goalTargetData.numberOFCharactersToUpgrade) {
                        break;
                    }
                }
            }
        }
        else if (goalTargetData.businessToUpgrade != null) {
            // Makes sure the business is bought, then raises its card upgrade level to the target.
            Business business = UserData.current.GetBusinessFromBusinessData(goalTargetData.businessToUpgrade);
            var mapPanelItem = ScreenManager.instance.mapScreen.GetMapPanelItem(business.businessData);
            PurchaseBusinessHelper(business, mapPanelItem, source, subsource);
            UpgradeBusinessCardHelper(business, goalTargetData.businessCardLevelToReach, source, subsource);
        }
        else if (goalTargetData.numberOFBusinessesToUpgrade > 0) {
            // Counts active businesses whose card level already meets the target, then upgrades
            // the ones below it in list order until the required number is reached.
            var activeBusinesses = SeasonService.instance.currentSeasonData.activeBusinesses;

            int num = 0;
            foreach (var item in activeBusinesses) {
                Business bus = UserData.current.GetBusinessFromBusinessData(item.businessData);
                if (bus.cardUpgradeLevel >= goalTargetData.businessCardLevelToReach) {
                    num++;
                }
            }
            if (num < goalTargetData.numberOFBusinessesToUpgrade) {
                foreach (var item in activeBusinesses) {
                    Business bus = UserData.current.GetBusinessFromBusinessData(item.businessData);
                    if (bus.cardUpgradeLevel < goalTargetData.businessCardLevelToReach) {
                        var mapPanItem = ScreenManager.instance.mapScreen.GetMapPanelItem(bus.businessData);
                        PurchaseBusinessHelper(bus, mapPanItem, source, subsource);
                        UpgradeBusinessCardHelper(bus, goalTargetData.businessCardLevelToReach, source, subsource);
                        num++;
                    }
                    if (num >= goalTargetData.numberOFBusinessesToUpgrade) {
                        break;
                    }
                }
            }
        }
        else if (goalTargetData.numberOfCharacterUpgradesRequired > 0) {

        }
        else if (goalTargetData.businessToCollect != null) {
            // Buys the business if needed, then collects production once for each missing
            // collection. Example: goal 5, business at 2, so 3 collections; if the business is
            // already at or past the goal, the loop does not run. The counter is then set exactly
            // to the goal's number.
            Business business = UserData.current.GetBusinessFromBusinessData(goalTargetData.businessToCollect);
            var mapPanelItem = ScreenManager.instance.mapScreen.GetMapPanelItem(goalTargetData.businessToCollect);
            PurchaseBusinessHelper(business, mapPanelItem, source, subsource);
            int noCol = goalTargetData.numberOfCollect - business.numberOfCollect;
            for (int i = 0; i < noCol; i++) {
                business.CollectProduction(false);
            }

            business.numberOfCollect = goalTargetData.numberOfCollect;
        }
        else if (goalTargetData.businessToOwn != null) {
            // Owning a business only requires buying and building it.
            var mapPanelItem = ScreenManager.instance.mapScreen.GetMapPanelItem(goalTargetData.businessToOwn);
            Business business = UserData.current.GetBusinessFromBusinessData(goalTargetData.businessToOwn);
            PurchaseBusinessHelper(business, mapPanelItem, source, subsource);
        }
        else if (goalTargetData.businessToPurchaseAutoCollect != null) {
            // Needs the panel item; the business is bought first, then PurchaseAutoCollectHelper
            // buys auto-collect.
            var mapPanelItem = ScreenManager.instance.mapScreen.GetMapPanelItem(goalTargetData.businessToPurchaseAutoCollect);
            if (mapPanelItem != null) {
                Business business = UserData.current.GetBusinessFromBusinessData(goalTargetData.businessToPurchaseAutoCollect);

                PurchaseBusinessHelper(business, mapPanelItem, source, subsource);
                PurchaseAutoCollectHelper(business, source, subsource);
            }
        }
        else if (goalTargetData.customersToPurchase > 0) {

        }
        else if (goalTargetData.totalCustomersRequired > 0) {

        }
        else if (goalTargetData.crateTypeToOpen != CrateType.None && goalTargetData.numberOfCratesToOpen > 0) {
            // Adds the missing crates; for example, 3 needed and 1 held adds 2 crates of the
            // goal's type.
            int have = UserData.current.GetCrateTypeAmount(goalTargetData, goalTargetData.crateTypeToOpen);
            if (have < goalTargetData.numberOfCratesToOpen) {
                int need = goalTargetData.numberOfCratesToOpen - have;
                UserData.current.AddCrate(goalTargetData.crateTypeToOpen, need);
            }
        }
        else if (goalTargetData.numberOfTradesRequired > 0) {

        }
    }

    /// <summary>
    /// Pays out the reward of every goal not yet marked complete in all three lists, without
    /// marking those goals complete, then grants the final reward crate, resets for ascension and
    /// shows the new season dialog.
    /// </summary>
    public void ForceCompleteCurrentSeason(string source, string subsource) {
        //complete
        for (int i = 0; i < SeasonService.instance.currentSeasonData.easyGoals.Count; i++) {
            if (!UserData.current.easyGoalState.IsGoalIndexComplete(i)) {
                GiveAwardsForGoal(SeasonService.instance.currentSeasonData.easyGoals[i], source, subsource);
            }
        }
        for (int i = 0; i < SeasonService.instance.currentSeasonData.mediumGoals.Count; i++) {
            if (!UserData.current.mediumGoalState.IsGoalIndexComplete(i)) {
                GiveAwardsForGoal(SeasonService.instance.currentSeasonData.mediumGoals[i], source, subsource);
            }
        }
        for (int i = 0; i < SeasonService.instance.currentSeasonData.hardGoals.Count; i++) {
            if (!UserData.current.hardGoalState.IsGoalIndexComplete(i)) {
                GiveAwardsForGoal(SeasonService.instance.currentSeasonData.hardGoals[i], source, subsource);
            }
        }
        SeasonData seasonData = SeasonService.instance.currentSeasonData;
        if (seasonData != null) {
            // Count - 1 selects the last reward bar, the one whose crate is granted here.
            var finalRewardTier = seasonData.finaleBossData.rewardBars.Count - 1;
            var crate = seasonData.finaleBossData.rewardBars[finalRewardTier].rewardCrate;
            GiveAwardsForCrate(crate, source, subsource);
            // The dialog callbacks below read SeasonService.instance.currentSeasonData when they
            // run, after this reset, not the seasonData captured above.
            UserData.current.ResetOnAscension();

            ScreenManager.instance.ShowDialogAsync<NewSeasonDialog>("NewSeasonDialog", true, false, delegate (NewSeasonDialog dialog) {
                dialog.Show(SeasonService.instance.currentSeasonData);
                dialog.onClosed += delegate (DialogBase closedDialog) {
                    // The intro sequence is queued only after the dialog closes, and only if the
                    // season defines one. onSequenceEnd is passed through so the queue knows when
                    // the overlay is done.
                    if (SeasonService.instance.currentSeasonData.introPlotPointSequenceData != null) {
                        SequenceService.instance.QueueSequence((onSequenceEnd) => {
                            // (sequenceData, onSequenceStart, onSequenceEnd, showCloudTransition)
                            PlotPointDialog.ShowOverlaySequence(SeasonService.instance.currentSeasonData.introPlotPointSequenceData, null, onSequenceEnd, true);
                        });
                    }
                };
            });
            
        }
    }

    /// <summary>
    /// When alreadySimulated is passed in, no dialogs will be spawned since that is meant to be used during offline earnings simulation
    /// </summary>
    public void CompleteGoal(GoalTargetData goalTargetData, bool alreadySimulated = false, Vector2 lootExplosionPosition = new Vector2()) {
        // if not simulating, show appropriate dialog before incorrementing goal
        if (alreadySimulated) {
            // Simulated path: marks the goal, refills the slots without sending mentor events and
            // notifies listeners. No reward is granted and no dialog or animation is shown here.
            IncrementGoal(goalTargetData);
            UpdateGoals(false);
            if (onGoalCompleted != null) {
                onGoalCompleted(goalTargetData);
            }
        }
        else {
            // determine new character for end of sequence gamescreen broadcast
            if (goalTargetData.rewardCharacter != null) {
                // The character is recorded before the coroutine starts; for a crate reward it is
                // taken from the crate's data and is replaced later by what the crate dialog
                // reports.
                _newlyAddedCharacter = goalTargetData.rewardCharacter;
            }
            else if (goalTargetData.CrateContainsUnlockedCharacter()) {
                _newlyAddedCharacter = goalTargetData.GetUnlockedCharacterDataFromCrate();
            }
            // The sequence runs as a coroutine on this component and spans several frames.
            StartCoroutine(CompleteGoalSequence(goalTargetData, lootExplosionPosition));
        }
    }

    /// <summary>
    /// Passed as the callback to PlayCharacterRevealSequence; clearing the field ends the wait loop
    /// in CompleteGoalSequence.
    /// </summary>
    public void ClearAddedCharacter() {
        _newlyAddedCharacter = null;
    }

    /// <summary>
    /// Runs in this order: mark the goal done, grant and animate the reward, wait for any character
    /// reveal, send the completion event, refill slots, notify listeners, then play the goal's
    /// plot-point overlay. Each wait polls a local flag once per frame.
    /// </summary>
    private IEnumerator CompleteGoalSequence(GoalTargetData goalTargetData, Vector2 lootExplosionPosition) {
        // increment goal
        IncrementGoal(goalTargetData);
            
        // Only the first reward kind that is set is granted: character, then crate, then card,
        // then currency.
        if (goalTargetData.rewardCharacter != null) {
            // add new character and let the gamescreen show explosion when ready
            if (!goalTargetData.characterRewardIsCards) {
                // The character is added directly; when characterRewardIsCards is set, the
                // configured number of its upgrade cards is awarded instead.
                UserData.current.AddCharacter(new Character(goalTargetData.rewardCharacter), true);
            }
            else {
                int cardsAwarded = Singleton<DataManager>.instance.coreConfigurationData.GetCardRewardForUnlockedCharacter(goalTargetData.rewardCharacter);
                string displayName = goalTargetData.rewardCharacter.upgradeCardData.displayName;
                UserData.current.cards.AddCards(goalTargetData.rewardCharacter.upgradeCardData.cardType, cardsAwarded, true, "Goal Reward", displayName, "goal", goalTargetData.name, 0);
            }
        }
        else if (goalTargetData.rewardCrate != null) {
            // show crate explosion
            bool complete = false;
            // The dialog opens asynchronously. The lambdas capture complete, and the loop below
            // yields each frame until the dialog closes.
            ScreenManager.instance.ShowDialogAsync<CrateDialog>("CrateDialog", true, false, delegate (CrateDialog dialog) {
                List<CrateItemDataBase> presentedItems = goalTargetData.rewardCrate.GetCrateContents();
                dialog.Show(presentedItems, goalTargetData.rewardCrate, "Goal", goalTargetData.name);

                // determine new character and set it to be added when explosion is complete
                dialog.onClosed += (DialogBase closedDialog) => {
                    // Overwrites the earlier prediction with the character the dialog actually
                    // added, which may be null.
                    _newlyAddedCharacter = ((CrateDialog)closedDialog).newlyAddedCharacter;
                    complete = true;
                };
            }); 

            while (!complete) {
                yield return null;
            }
        }
        else if (goalTargetData.rewardCard != null && goalTargetData.rewardAmount != null) {
            // show card explosion
            bool complete = false;
            // The card explosion's completion callback sets the flag that releases the wait loop
            // below.
            LootExplosion.ExplodeCards(goalTargetData.rewardCard, goalTargetData.rewardAmount.Evaluate(),
                lootExplosionPosition, true, "Goal Reward", goalTargetData.name, null, () => {
                    complete = true;
                }, false);

            while (!complete) {
                yield return null;
            }
        }
        else if (goalTargetData.rewardCurrency != UserData.Currency.None && goalTargetData.rewardAmount != null) {
            // show currency explosion
            bool complete = false;

            if (goalTargetData.rewardCurrency == UserData.Currency.Cash) {
                // The cash is added at once, and a matching negative offset is held until the
                // explosion finishes, when the offset is cleared. The amount is evaluated
                // separately for each call.
                UserData.current.AddCurrency(UserData.Currency.Cash, goalTargetData.rewardAmount.Evaluate(), false);
                UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -goalTargetData.rewardAmount.Evaluate());
                LootExplosion.ExplodeCash(goalTargetData.rewardAmount.Evaluate(), lootExplosionPosition, true, "Goal Reward", goalTargetData.name, null, () => {
                    complete = true;
                    UserData.current.ClearCurrencyOffset(UserData.Currency.Cash);
                }, true);
            }
            else if (goalTargetData.rewardCurrency == UserData.Currency.HashCoins) {
                // Hash coins follow the same add, offset and clear pattern as cash.
                UserData.current.AddCurrency(UserData.Currency.HashCoins, goalTargetData.rewardAmount.Evaluate(), false);
                UserData.current.AddCurrencyOffset(UserData.Currency.HashCoins, -goalTargetData.rewardAmount.Evaluate());
                LootExplosion.ExplodeHashcoins(goalTargetData.rewardAmount.Evaluate(), lootExplosionPosition, true, "Goal Reward", goalTargetData.name, null, () => {
                    complete = true;
                    UserData.current.ClearCurrencyOffset(UserData.Currency.HashCoins);
                }, true);
            }
            else if (goalTargetData.rewardCurrency == UserData.Currency.Liquor) {
                // Liquor is added with no explosion, so the sequence continues at once.
                UserData.current.AddCurrency(UserData.Currency.Liquor, goalTargetData.rewardAmount.Evaluate(), true, "Goal Reward", goalTargetData.name);
                complete = true;
            }
            else {
                // Any other currency grants nothing here and continues at once.
                complete = true;
            }

            while (!complete) {
                yield return null;
            }
        }

        // wait for other modal/overlay interruptions to complete
        if (null != _newlyAddedCharacter && !goalTargetData.characterRewardIsCards) {
            // The reveal gets ClearAddedCharacter as its callback; the loop waits until the field
            // is null, which that callback or HandleNewSeason sets.
            StartCoroutine(ScreenManager.instance.PlayCharacterRevealSequence(_newlyAddedCharacter, new Action(ClearAddedCharacter)));
            while (null != _newlyAddedCharacter) { // cleared by gamescreen when finished
                yield return null;
            }
        }

        // send mentor goal complete event
        SendGoalCompleteEvent(goalTargetData);

        // update goal, fires off events
        UpdateGoals(true);

        // Raised after UpdateGoals so listeners already see the refilled slots.
        if (onGoalCompleted != null) {
            onGoalCompleted(goalTargetData);
        }

        // The plot point is looked up by UserData.current.goal, and the coroutine waits until its
        // overlay reports that it has ended.
        PlotPointSequenceData plotPointSequence = SeasonService.instance.currentSeasonData.GetGoalPlotPointSequenceData(UserData.current.goal);
        if (plotPointSequence != null) {
            bool complete = false;
            // (sequenceData, onSequenceStart, onSequenceEnd, showCloudTransition)
            PlotPointDialog.ShowOverlaySequence(plotPointSequence, null, () => { 
                complete = true;
            }, true);
            while (!complete) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Schedules the notification.
    /// While there are goals, I need an active notification set with the minimum time to completion.
    /// </summary>
    /// <returns>The notification.</returns>
    private IEnumerator ScheduleGoalNotification() {
        // Each pass cancels the pending notification and schedules a new one, so at most one
        // "CashGoalReady" notification is pending from this loop. Example: easy 120 s, medium 45
        // s, hard TimeSpan.MaxValue gives a notification in 45 s.
        while (true) {
            LocalNotificationService.instance.CancelNotification("CashGoalReady");

            TimeSpan timeToEasyGoalCompletion = UserData.current.easyGoalState.GetTimeUntilGoalIsComplete();
            TimeSpan timeToMediumGoalCompletion = UserData.current.mediumGoalState.GetTimeUntilGoalIsComplete();
            TimeSpan timeToHardGoalCompletion = UserData.current.hardGoalState.GetTimeUntilGoalIsComplete();

            TimeSpan minSpan = GetMinTimeSpan(timeToEasyGoalCompletion, timeToMediumGoalCompletion, timeToHardGoalCompletion);

            // When all three times are TimeSpan.MaxValue, nothing is scheduled after the cancel.
            // The cast truncates, so 45.9 seconds becomes 45.
            if (minSpan != TimeSpan.MaxValue) {
                LocalNotificationService.instance.ScheduleNotification("CashGoalReady", (long)minSpan.TotalSeconds);
            }

            yield return new WaitForSeconds(NOTIFICATION_INTERVAL);
        }
    }

    /// <summary>
    /// Returns TimeSpan.MaxValue for a null or empty array, otherwise the smallest element; on a
    /// tie the earliest element is kept.
    /// </summary>
    private TimeSpan GetMinTimeSpan(params TimeSpan[] elements) {
        if (elements == null || elements.Length == 0) {
            return TimeSpan.MaxValue;
        }

        TimeSpan minSpan = elements[0];

        for (int i = 1; i < elements.Length; i++) {
            if (elements[i] < minSpan) {
                minSpan = elements[i];
            }
        }

        return minSpan;
    }

    /// <summary>
    /// Does nothing if the business, its data or the panel item is missing. If the business is not
    /// purchased or not built, cash is topped up to the buying cost and the buy button is tapped;
    /// for example, cost 500 and cash 320 adds 180.
    /// </summary>
    private void PurchaseBusinessHelper(Business business, MapPanelItem mapItem, string source, string subsource) {
        if (business == null || business.businessData == null || mapItem == null) {
            return;
        }

        if (!business.purchased || !business.isBuilt) {
            var cost = business.businessData.buyingCost;
            var cash = UserData.current.cash;

            if (cost > cash) {
                var shortage = cost - cash;
                UserData.current.AddCurrency(UserData.Currency.Cash, shortage, true, source, subsource);
            }

            mapItem.BuyButtonTapped();
        }
    }

    /// <summary>
    /// Repeats while the level is below the target, reading the costs again each pass because they
    /// depend on the current level. Each pass tops up cards, liquor and cash to that level's costs,
    /// then upgrades once.
    /// </summary>
    private void UpgradeCharacterHelper(Character character, int targetLevel, string source, string subsource) {
        if (character == null) {
            return;
        }

        while (character.level < targetLevel) {
            UpgradeCosts upgradeCosts = character.GetUpgradeCosts();
            CardType cardType = character.GetCardData().cardType;
            int cardsHeld = UserData.current.cards.GetCardAmount(cardType);

            if (cardsHeld < upgradeCosts.cards) {
                var cardShortage = upgradeCosts.cards - cardsHeld;
                UserData.current.cards.AddCards(cardType, cardShortage, true, source, subsource);
            }

            var liquorHeld = UserData.current.GetCurrencyQuantity(UserData.Currency.Liquor);
            if (liquorHeld < upgradeCosts.liquor) {
                var shortage = upgradeCosts.liquor - liquorHeld;
                UserData.current.AddCurrency(UserData.Currency.Liquor, shortage, true, source, subsource);
            }

            double cash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);
            if (cash < upgradeCosts.cash) {
                var shortage = upgradeCosts.cash - cash;
                UserData.current.AddCurrency(UserData.Currency.Cash, shortage, true, source, subsource);
            }

            character.Upgrade();
        }
    }

    /// <summary>
    /// The number of taps is fixed up front as the levels missing; before each tap the cost from
    /// MultiBuyService is read and any cash shortfall is added.
    /// </summary>
    private void UpgradeBusinessHelper(Business business, MapPanelItem mapItem, int targetLevel, string source, string subsource) {
        if (business == null || business.businessData == null || mapItem == null) {
            return;
        }

        if (business.level < targetLevel) {
            int numUpgrades = targetLevel - business.level;

            for (int i = 0; i < numUpgrades; i++) {
                int num = 0;
                var cost = MultiBuyService.instance.GetCost(business, ref num);
                double cash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);

                if (cash < cost) {
                    var shortage = cost - cash;
                    UserData.current.AddCurrency(UserData.Currency.Cash, shortage, true, source, subsource);
                }

                mapItem.UpgradeButtonTapped();
            }
        }
    }

    /// <summary>
    /// Performs one card upgrade per missing level, topping up cards, liquor and cash before each
    /// one. When the business is already at or above the target, the count is zero or negative and
    /// the loop does not run.
    /// </summary>
    private void UpgradeBusinessCardHelper(Business business, int targetLevel, string source, string subsource) {
        if (business == null) {
            return;
        }

        int numUpgrades = targetLevel - business.cardUpgradeLevel;

        for (int i = 0; i < numUpgrades; i++) {
            UpgradeCosts upgradeCosts = business.GetUpgradeCosts();
            CardType cardType = business.businessData.upgradeCardData.cardType;
            int cardsHeld = UserData.current.cards.GetCardAmount(cardType);

            if (cardsHeld < upgradeCosts.cards) {
                var cardShortage = upgradeCosts.cards - cardsHeld;
                UserData.current.cards.AddCards(cardType, cardShortage, true, source, subsource);
            }

            var liquorHeld = UserData.current.GetCurrencyQuantity(UserData.Currency.Liquor);
            if (liquorHeld < upgradeCosts.liquor) {
                var shortage = upgradeCosts.liquor - liquorHeld;
                UserData.current.AddCurrency(UserData.Currency.Liquor, shortage, true, source, subsource);
            }

            double cash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);
            if (cash < upgradeCosts.cash) {
                var shortage = upgradeCosts.cash - cash;
                UserData.current.AddCurrency(UserData.Currency.Cash, shortage, true, source, subsource);
            }

            business.Upgrade();
        }
    }

    /// <summary>
    /// When auto-collect is not yet available, cash is topped up to its evaluated cost and the
    /// required character is upgraded to the required level. PurchaseAutoCollect is then called in
    /// either case.
    /// </summary>
    private void PurchaseAutoCollectHelper(Business business, string source, string subsource) {
        if (business == null || business.businessData == null) {
            return;
        }

        ActiveBusinessData activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(business.businessData);
        if (!activeBusinessData.canAutoCollect) {
            double cash = UserData.current.cash;
            double evaluatedCost = activeBusinessData.autoCollectCost.Evaluate();

            if (cash < evaluatedCost) {
                var shortage = evaluatedCost - cash;
                UserData.current.AddCurrency(UserData.Currency.Cash, shortage, true, source, subsource);
            }

            int levelReq = activeBusinessData.requiredCharacterLevel;
            int searchLevel = activeBusinessData.requiredCharacter.level;

            if (searchLevel < levelReq) {
                Character requiredCharFromData = UserData.current.GetCharacterFromCharacterData(activeBusinessData.requiredCharacter);
                UpgradeCharacterHelper(requiredCharFromData, levelReq, source, subsource);
            }
        }

        business.PurchaseAutoCollect();
    }

    /// <summary>
    /// Rewards player with character, crate, card, or currency for completing goals. Used for earlier goals when forcecompleting and specifically ascending.
    /// It is assumed that prerequisites for collecting the award at the time of goal completion, such as required # of busineses, were satisfied.
    /// No need to check for the unlock requirements here, as that's already done when booting.
    /// </summary>
    /// <param name="goal">Goal.</param>
    private void GiveAwardsForGoal(GoalTargetData goal, string source, string subsource) {
        // A null goal grants nothing.
        if (goal == null) {
            return;
        }

        if (goal.rewardCharacter != null) {
            Character awardedChar = new Character(goal.rewardCharacter);
            // The character is added only if it can be unlocked and is not already unlocked, so
            // paying out twice does not duplicate it.
            if (UserData.current.CanUnlockCharacter(goal.rewardCharacter) && !UserData.current.IsCharacterUnlocked(awardedChar)) {
                UserData.current.AddCharacter(awardedChar, true);
            }
        }
        else if (goal.rewardCrate != null) {
            // does not take into account maxNumberOfDrops for now
            GiveAwardsForCrate(goal.rewardCrate, source, subsource);
        }
        else if (goal.rewardCard != null && goal.rewardAmount != null) {
            // The card amount is truncated to an int, so 12.7 evaluates to 12 cards.
            UserData.current.cards.AddCards(goal.rewardCard.cardType, (int)goal.rewardAmount.Evaluate(), true, source, subsource);
        }
        else if (goal.rewardCurrency != UserData.Currency.None && goal.rewardAmount != null) {
            UserData.current.AddCurrency(goal.rewardCurrency, goal.rewardAmount.Evaluate(), true, source, subsource);
        }
    }

    /// <summary>
    /// Grants a crate's contents directly, with no dialog. Each item generates one reward, which is
    /// granted and then reported in the event.
    /// </summary>
    private void GiveAwardsForCrate(CrateData crate, string source, string subsource) {
        if (crate != null) {
            List<CrateItemDataBase> rewards = new List<CrateItemDataBase>();

            // handle minimum cash guarantee
            double minReward = 0d;
            if (crate.minimumCashReward != null && crate.maximumCashReward != null && crate.maximumCashReward.Evaluate() >= 0) {
                // Picks a uniform amount between the minimum and the maximum; for example, minimum
                // 100, maximum 300 and a random value of 0.25 give 150. When either bound is
                // missing or the maximum is negative, minReward stays 0.
                minReward = (UnityEngine.Random.value * (crate.maximumCashReward.Evaluate() - crate.minimumCashReward.Evaluate())) + crate.minimumCashReward.Evaluate();
                UserData.current.AddCurrency(UserData.Currency.Cash, minReward, true, source, subsource);
            }

            // handle reward(s)
            List<CrateItemDataBase> possibleCrateItems = crate.GetCrateContents();
            foreach (var item in possibleCrateItems) {
                var rewardItem = item.GenerateReward();
                rewards.Add(rewardItem);
                var amount = rewardItem.GetRewardItemQuantity();
                item.RewardPlayer(amount, source, subsource);
            }

            // The event reports minReward, which is 0 when no cash was granted, together with
            // every generated reward item.
            Mentor.Instance.SendEvent(new TrunkOpenedEvent(source, subsource, crate.crateType.ToString(), crate.name, minReward, rewards));
        }
    }
}
