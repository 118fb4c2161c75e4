/*
 * Boots a headless simulation by fixing the random seed, loading the user from the generic store,
 * and then loading data and services. Once the data manager reports it is initialized, the
 * controller sets up localization and runs the simulator's first setup. Awake registers the store
 * services and starts a coroutine that polls for data. Start begins the store load, whose callback
 * fetches the user and starts the data load the coroutine is waiting on. ResetGame repeats most
 * bootstrap steps for a new run without reloading data.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SoltaVex;
using SoltaVex.Services.Backend;
using SoltaVex.Services.Debugging;
using SoltaVex.Services.Input;
using SoltaVex.Services.Localization;
using SoltaVex.Services.Mentor;
using SoltaVex.Singletons;

using SoltaVex.GenericStore;

using UnityEngine;

namespace SoltaVex.Simulator
{
    public class HeadlessGameController : BaseGameController
    {
        /// <summary>
        /// A negative value makes Awake derive a seed from the clock; zero or more is used as
        /// given, so a run can be repeated with the same seed.
        /// </summary>
        [SerializeField]
        private int _randomSeed;

        public override void ResetGame()
        {
            // Timers are reinitialized first because QueueForTrade schedules the next trade from
            // TimerService's current time.
            TimerService.instance.Initialize();

            // The season must be current before trades are queued, since QueueForTrade reads the
            // current season's trade list and spawn interval.
            SeasonService.instance.UpdateSeason();
            UserData.current.UpdateStartingCashOnSeasonChanged();

            // All three goal tiers restart from zero progress, including the tradesCompleted
            // counters that CompleteTrade increments.
            UserData.current.easyGoalState.ResetGoalProgress();
            UserData.current.mediumGoalState.ResetGoalProgress();
            UserData.current.hardGoalState.ResetGoalProgress();
            GoalService.instance.UpdateGoals(false);

            TradeService.instance.QueueForTrade(false);
            BossEventService.instance.QueueForBossEvent(false);

            Simulator.instance.Initialize();

            UserData.current.isFirstStart = false;
        }

        #region Unity Messages
        protected override void Awake()
        {
            if (_randomSeed < 0)
            {
                // Ticks is never negative, so the remainder lies between 0 and int.MaxValue - 1
                // and the seed is no longer negative.
                _randomSeed = (int)(DateTime.Now.Ticks % int.MaxValue);
            }

            UnityEngine.Debug.Log("Simulation has random seed " + _randomSeed);

            if (UnityEngine.Random.seed != _randomSeed)
            {
                UnityEngine.Random.seed = _randomSeed;
            }

            base.Awake();

            // Only the instance the base class kept goes on to register store services and start
            // loading; a duplicate stops here.
            if (instance != this) { return; }

            SoltaVex.GenericStore.GenericStore.instance.AddStoreService(new BackendServiceCallStoreWrapper());
            SoltaVex.GenericStore.GenericStore.instance.AddStoreService(new SoltaVex.GenericStore.LocalStoreService(null));

            // Polls until DataManager finishes the load that OnUserLoaded starts, so bootstrap
            // waits on the whole store, user and data chain.
            StartCoroutine(WaitForData());

            isInitialized = false;
        }

        private void Start()
        {
            // Awake has already registered both store services, so Initialize and LoadAsync see
            // them.
            SoltaVex.GenericStore.GenericStore.instance.Initialize(null);
            SoltaVex.GenericStore.GenericStore.instance.LoadAsync(OnGenericStoreLoaded, StoreServiceType.Both);
        }

        private void OnGenericStoreLoaded(GSError error)
        {
            // With no store data the user is never set and the chain stops here, leaving
            // WaitForData polling.
            if (SoltaVex.GenericStore.GenericStore.instance.data != null)
            {
                user = SoltaVex.GenericStore.GenericStore.instance.Get<User>(() => { return new User(); }, "user");
                OnUserLoaded();
            }
        }

        private void OnUserLoaded()
        {
            SoltaVex.Services.Mentor.Mentor.Instance.Setup(buildSettings.GetSimulatorConfig(), new MinimalMentorUser());
            SoltaVex.Services.Mentor.Mentor.Instance.AddLogger<SimulatorMentorLogger>();

            StartCoroutine(Singleton<DataManager>.instance.LoadDataAndServicesAsync());
        }

        private IEnumerator WaitForData()
        {
            while (!Singleton<DataManager>.instance.isInitialized)
            {
                yield return null;
            }

            LocalizationManager.Init(Singleton<DataManager>.instance.localizationMetaData);
            LocalizationManager.Instance.SetLibrary(Singleton<DataManager>.instance.localizationLibrary);

            // This is set before InvokeOnInitialized so that handlers, including OnGameBootstrap,
            // see the controller as initialized.
            isInitialized = true;

            onInitialized += OnGameBootstrap;

            InvokeOnInitialized();

            UnityEngine.Debug.Log("START GAME " + Time.realtimeSinceStartup);
        }

        /// <summary>
        /// First-run setup in the same order as ResetGame, but without resetting timers or goal
        /// progress; it also advances the multi-buy service and writes the report header after the
        /// simulator is initialized.
        /// </summary>
        private void OnGameBootstrap()
        {
            MultiBuyService.instance.Next();

            SeasonService.instance.UpdateSeason();
            UserData.current.UpdateStartingCashOnSeasonChanged();

            GoalService.instance.UpdateGoals(false);

            TradeService.instance.QueueForTrade(false);
            BossEventService.instance.QueueForBossEvent(false);

            Simulator.instance.Initialize();

            UserData.current.isFirstStart = false;

            ReportBuilder.instance.InitializeDataHeader();
        }

        void OnApplicationPause(bool paused)
        {
            InvokeOnApplicationPause(paused);

            if (!isInitialized) { return; }
        }

        void OnApplicationQuit()
        {
            InvokeOnApplicationQuit();

            // isInitialized only becomes true after OnGenericStoreLoaded has assigned user, so
            // this guard keeps Deactivate from running before then.
            if (!isInitialized) { return; }

            user.Deactivate();
        }
        #endregion
    }
}
