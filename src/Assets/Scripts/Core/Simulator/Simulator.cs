/*
 * Drives headless simulated play. Initialize subscribes once to the input action manager's events,
 * starts a report, restarts the action manager, and creates two timer triggers: one ends the run
 * after maxRunDays and one starts idling after sessionMinutes. Each "actions available" event
 * performs the offered actions only while a run is active and not idle. HandleIdleStart and
 * HandleIdleEnd alternate idle periods with play sessions, and the end of each idle period catches
 * up on goal, character, card, hashcoin and liquor actions. EndRun, reached from CompletedGame or
 * the time-up trigger, cancels both triggers and stops simulated time, then either publishes the
 * report and resets the game for another run a frame later, or quits after the last run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Simulator
{
    /// <summary>
    /// Plays the game headless in simulated time, as a player would: it takes the input actions that the
    /// <see cref="InputActionsManager"/> offers and performs them, goes idle between play sessions, and ends each run
    /// when the game is completed or the run's time is up. Every run is written by the <see cref="ReportBuilder"/>;
    /// after the last run the application quits.
    /// </summary>
    public class Simulator : MonoBehaviour
    {
        /// <summary>
        /// Inspector values for run length, session and idle timing, and run count. minBossReward
        /// and maxBossReward are not read in this class.
        /// </summary>
        [Serializable]
        public class SimulatorSettings
        {
            [Tooltip("Seconds between two looks at what cash can buy")]
            [SerializeField] private float _cashBuyWaitSeconds = 30f;

            [Tooltip("Lowest finale reward bar reached at the end of a season (1 = first bar)")]
            [SerializeField] private int _minBossReward = 1;

            [Tooltip("Highest finale reward bar reached at the end of a season")]
            [SerializeField] private int _maxBossReward = 1;

            [SerializeField] private int _numberOfRuns = 1;

            [Tooltip("Simulated days after which a run ends")]
            [SerializeField] private float _maxRunDays = 30f;

            [Tooltip("Simulated minutes of play between two idle periods")]
            [SerializeField] private float _sessionMinutes = 20f;

            [Tooltip("Simulated minutes of each idle period; 0 never goes idle")]
            [SerializeField] private float _idleMinutes = 120f;

            public float cashBuyWaitSeconds { get { return _cashBuyWaitSeconds; } }
            public int minBossReward { get { return _minBossReward; } }
            public int maxBossReward { get { return _maxBossReward; } }
            public int numberOfRuns { get { return _numberOfRuns; } }
            public float maxRunDays { get { return _maxRunDays; } }
            public float sessionMinutes { get { return _sessionMinutes; } }
            public float idleMinutes { get { return _idleMinutes; } }
        }

        #region Fields
        /// <summary>
        /// Set by Awake or found lazily by instance, and cleared by OnDestroy so a destroyed
        /// simulator is not handed out.
        /// </summary>
        private static Simulator _instance;

        [SerializeField] private SimulatorSettings _settings = new SimulatorSettings();

        /// <summary>
        /// True from Initialize until EndRun. Each trigger handler checks it, so a trigger that
        /// fires after the run has ended does nothing.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Stops later runs' Initialize calls from subscribing the handlers again, which would
        /// perform each offered action once per extra subscription.
        /// </summary>
        private bool _isListening;
        /// <summary>
        /// Compared with numberOfRuns after it is incremented. With 3 runs, the third EndRun raises
        /// it to 3, which is not below 3, so the application quits.
        /// </summary>
        private int _runsCompleted;

        private bool _isIdle;
        private DateTime _idleEndTime;

        /// <summary>
        /// Holds the one pending idle-start or idle-end trigger, or null when none is pending.
        /// </summary>
        private TimerService.TimerEventRequest _idleTrigger;
        private TimerService.TimerEventRequest _runEndTrigger;
        #endregion

        #region Properties
        public static Simulator instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<Simulator>();
                }

                return _instance;
            }
        }

        public SimulatorSettings settings { get { return _settings; } }

        /// <summary>
        /// Whether the simulated player is away from the game.
        /// </summary>
        public bool isIdle { get { return _isIdle; } }

        /// <summary>
        /// When the current idle period ends.
        /// </summary>
        public DateTime idleEndTime { get { return _idleEndTime; } }
        #endregion

        #region Unity Messages
        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                // Removes only this extra component, not its game object.
                Destroy(this);
                return;
            }

            _instance = this;
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
        #endregion

        #region Runs
        /// <summary>
        /// Starts a run from the game's current state.
        /// </summary>
        public void Initialize()
        {
            InputActionsManager actions = Singleton<InputActionsManager>.instance;

            // Subscribed on the first run only; later runs reuse these handlers.
            if (!_isListening)
            {
                actions.onCashActionsAvailable += HandleCashActionsAvailable;
                actions.onCardActionsAvailable += HandleCardActionsAvailable;
                actions.onHashcoinActionsAvailable += HandleHashcoinActionsAvailable;
                actions.onLiquorActionsAvailable += HandleLiquorActionsAvailable;
                actions.onCharacterReqActionsAvailable += HandleCharacterReqActionsAvailable;
                actions.onClaimGoalActionAvailable += HandleClaimGoalActionAvailable;
                actions.onFreeTrunkActionAvailable += HandleFreeTrunkActionAvailable;
                actions.onVideoAdAvailable += HandleVideoAdAvailable;
                _isListening = true;
            }

            ReportBuilder.instance.Initialize();

            _isIdle = false;
            // Set to now so the value is not left over from an earlier run.
            _idleEndTime = TimerService.instance.now;
            _isRunning = true;

            // Stops an active action manager first, so every run starts the manager fresh.
            if (actions.IsActive())
            {
                actions.Stop();
            }
            actions.Start();

            // The run's deadline in simulated time. With maxRunDays 30, HandleRunTimeUp fires 30
            // simulated days after now.
            _runEndTrigger = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddDays(_settings.maxRunDays), HandleRunTimeUp, false);
            _runEndTrigger.id = "SIMULATION RUN END";

            ScheduleIdleStart();

            // Simulated time starts only after both triggers exist.
            TimerService.instance.StartSimulation();
        }

        /// <summary>
        /// Ends the current run: the game has been played to its end.
        /// </summary>
        public void CompletedGame()
        {
            EndRun();
        }

        private void HandleRunTimeUp()
        {
            if (!_isRunning) { return; }

            ReportBuilder.instance.AddEntry("RUN ENDED after " + _settings.maxRunDays + " days");
            EndRun();
        }

        private void EndRun()
        {
            // Makes EndRun act once, even if CompletedGame and the time-up trigger both arrive.
            if (!_isRunning) { return; }

            _isRunning = false;
            _isIdle = false;
            _runsCompleted++;

            // Cancelled so that no idle or end trigger fires between runs.
            CancelTrigger(ref _idleTrigger);
            CancelTrigger(ref _runEndTrigger);

            TimerService.instance.StopSimulation();

            // With numberOfRuns 2, the first EndRun gives 1 < 2, so the report is published and
            // another run starts. The second gives 2 and quits.
            if (_runsCompleted < _settings.numberOfRuns)
            {
                ReportBuilder.instance.PublishFile();
                StartCoroutine(StartNextRun());
            }
            else
            {
                // The report builder publishes the last run and the summary when the application quits.
                Debug.Log("Simulation complete after " + _runsCompleted + " run(s)");
                Application.Quit();
            }
        }

        private IEnumerator StartNextRun()
        {
            // Leave the timer callback that ended the run before the game is reset.
            yield return null;

            Singleton<InputActionsManager>.instance.Stop();
            UserData.current.ResetToDefaultValues();

            // Resets the services and starts the next run (Initialize).
            BaseGameController.instance.ResetGame();
        }

        /// <summary>
        /// Nulls the caller's field, so a later cancel or check sees that no trigger is pending.
        /// Calling it on null does nothing.
        /// </summary>
        private void CancelTrigger(ref TimerService.TimerEventRequest trigger)
        {
            if (trigger != null)
            {
                TimerService.instance.DeleteEventRequest(trigger);
                trigger = null;
            }
        }
        #endregion

        #region Idle
        private void ScheduleIdleStart()
        {
            CancelTrigger(ref _idleTrigger);

            // With idleMinutes 0 or less, no idle trigger is created and the whole run is one
            // session.
            if (_settings.idleMinutes <= 0f)
            {
                return;
            }

            // Idling begins sessionMinutes after now, for example 20 simulated minutes.
            _idleTrigger = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddMinutes(_settings.sessionMinutes), HandleIdleStart, false);
            _idleTrigger.id = "SIMULATION IDLE START";
        }

        private void HandleIdleStart()
        {
            // Cleared first because this trigger has already fired, so CancelTrigger never deletes
            // a spent request.
            _idleTrigger = null;

            if (!_isRunning) { return; }

            _isIdle = true;
            // For example, idleMinutes 120 at 10:00 simulated time ends idling at 12:00.
            _idleEndTime = TimerService.instance.now.AddMinutes(_settings.idleMinutes);

            _idleTrigger = TimerService.instance.CreateTrigger(TimerService.instance.now, _idleEndTime, HandleIdleEnd, false);
            _idleTrigger.id = "SIMULATION IDLE END";
        }

        private void HandleIdleEnd()
        {
            _idleTrigger = null;

            if (!_isRunning) { return; }

            // Cleared before the catch-up, because CanAct refuses every action while idle.
            _isIdle = false;

            // Catch up on what became possible while away.
            InputActionsManager actions = Singleton<InputActionsManager>.instance;
            // Claims the goal first. Cash, free trunk and video ad actions are not caught up here
            // and wait for their own events.
            PerformSingle(actions.claimGoalAction);
            PerformActions(actions.availableCharacterReqActions);
            PerformActions(actions.availableCardActions);
            PerformActions(actions.availableHashcoinsActions);
            PerformActions(actions.availableLiquorActions);

            // Starts the next session, which ends in idling again sessionMinutes later.
            ScheduleIdleStart();
        }
        #endregion

        #region Input Actions
        private void HandleCashActionsAvailable()
        {
            PerformActions(Singleton<InputActionsManager>.instance.availableCashActions);
        }

        private void HandleCardActionsAvailable()
        {
            PerformActions(Singleton<InputActionsManager>.instance.availableCardActions);
        }

        private void HandleHashcoinActionsAvailable()
        {
            PerformActions(Singleton<InputActionsManager>.instance.availableHashcoinsActions);
        }

        private void HandleLiquorActionsAvailable()
        {
            PerformActions(Singleton<InputActionsManager>.instance.availableLiquorActions);
        }

        private void HandleCharacterReqActionsAvailable()
        {
            PerformActions(Singleton<InputActionsManager>.instance.availableCharacterReqActions);
        }

        private void HandleClaimGoalActionAvailable()
        {
            PerformSingle(Singleton<InputActionsManager>.instance.claimGoalAction);
        }

        private void HandleFreeTrunkActionAvailable()
        {
            PerformSingle(Singleton<InputActionsManager>.instance.freeTrunkAction);
        }

        private void HandleVideoAdAvailable()
        {
            PerformSingle(Singleton<InputActionsManager>.instance.videoAdAction);
        }

        /// <summary>
        /// Performs the offered actions that are still possible, cheapest first.
        /// </summary>
        private void PerformActions(List<BaseInputAction> offered)
        {
            if (!CanAct() || offered == null || offered.Count == 0)
            {
                return;
            }

            // Performing changes the currencies, which rebuilds the offered lists: work on a copy.
            List<BaseInputAction> actions = new List<BaseInputAction>(offered);
            // Sorted by the plain sum of the four costs, whatever their currencies. For example,
            // an action costing 5 hash plus 2 liquor (7) runs before one costing 100 cash.
            // List.Sort gives equal costs no guaranteed order.
            actions.Sort((a, b) => GetCost(a).CompareTo(GetCost(b)));

            foreach (BaseInputAction action in actions)
            {
                // Checked again before each action, so the loop stops as soon as the run ends or
                // goes idle.
                if (!CanAct())
                {
                    return;
                }

                PerformSingle(action);
            }
        }

        private void PerformSingle(BaseInputAction action)
        {
            if (!CanAct() || action == null)
            {
                return;
            }

            // Refreshed first, because earlier purchases may have made a copied action impossible.
            action.Refresh();

            if (action.available)
            {
                action.Perform();
            }
        }

        private bool CanAct()
        {
            return _isRunning && !_isIdle;
        }

        private static double GetCost(BaseInputAction action)
        {
            // Adds the cash, hash, liquor and card costs together as one number for ordering only.
            return action.costCash + action.costHash + action.costLiquor + action.costCards;
        }
        #endregion
    }
}
