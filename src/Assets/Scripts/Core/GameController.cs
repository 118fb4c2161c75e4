using System;
using System.Collections;
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.Services.Backend;
using SoltaVex.Services.Localization;
using SoltaVex.Services.Mentor;
using UnityEngine;

/// <summary>
/// The controller of the real game: loads the user, the data and the services, then brings up the screens,
/// plays the intro on the first start and saves when the application is paused or quit.
/// </summary>
public class GameController : BaseGameController
{
    #region Fields
    private IntroSequence _introSequence;
    private bool _introSequenceActive;
    #endregion

    #region Properties
    public bool introSequenceActive { get { return _introSequenceActive; } }
    #endregion

    #region Unity Messages
    /// <summary>
    /// Sets up the store services and starts waiting for the data. The game stays uninitialized
    /// until WaitForData finishes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // base.Awake settles which controller is the instance. A duplicate stops here and sets up
        // nothing else.
        if (instance != this) { return; }

        // Both the backend and local services are added before Start loads the store with
        // StoreServiceType.Both.
        GenericStore.instance.AddStoreService(new BackendServiceCallStoreWrapper());
        GenericStore.instance.AddStoreService(new LocalStoreService(null));

        // This polls until DataManager is initialized. The data load it waits on is started from
        // OnGenericStoreLoaded.
        StartCoroutine(WaitForData());

        // This stays false until WaitForData sets it, so pausing or quitting before then saves
        // nothing.
        isInitialized = false;
    }

    private IEnumerator Start()
    {
        // The store loads from the backend only when connected: the first connection check comes before the load.
        bool connectionChecked = false;
        // The lambda is kept in a variable so that this same delegate can be unsubscribed after
        // the first status update.
        ConnectionTester.ConnectionStatusUpdate onConnectionChecked = (connected) => { connectionChecked = true; };
        ConnectionTester.OnConnectionStatusUpdate += onConnectionChecked;
        ConnectionTester.StartConnectionPolling();
        while (!connectionChecked)
        {
            yield return null;
        }
        ConnectionTester.OnConnectionStatusUpdate -= onConnectionChecked;

        GenericStore.instance.Initialize(null);
        GenericStore.instance.LoadAsync(OnGenericStoreLoaded, StoreServiceType.Both);
    }

    private void OnApplicationPause(bool paused)
    {
        // Listeners hear the pause even before initialization; only the save waits for it.
        InvokeOnApplicationPause(paused);

        if (!isInitialized) { return; }

        // Only going into pause saves; resuming does nothing here.
        if (paused)
        {
            user.SaveDataLocalSync();
        }
    }

    private void OnApplicationQuit()
    {
        InvokeOnApplicationQuit();

        if (!isInitialized) { return; }

        user.SaveDataLocalSync();
        user.Deactivate();
    }
    #endregion

    #region Start-up
    private void OnGenericStoreLoaded(GSError error)
    {
        // If no data was loaded, there is no user and the data load is never started, so start-up
        // goes no further.
        if (GenericStore.instance.data == null)
        {
            SoltaVex.Services.Debugging.Debug.LogError("GameController: the user's data could not be loaded");
            return;
        }

        // A new User is created when the store holds no "user" entry.
        user = GenericStore.instance.Get<User>(() => { return new User(); }, "user");
        user.SetUid(user.playerId);

        Mentor.Instance.Setup(buildSettings.GetConfig(), user);
        Mentor.Instance.AddLogger<MentorLogger>();

        StartCoroutine(Singleton<DataManager>.instance.LoadDataAndServicesAsync());
    }

    private IEnumerator WaitForData()
    {
        while (!Singleton<DataManager>.instance.isInitialized)
        {
            yield return null;
        }
        // One frame with the data ready before the screens are set up and hidden: what waits on the data in the screens goes on.
        yield return null;

        LocalizationManager.Init(Singleton<DataManager>.instance.localizationMetaData);
        LocalizationManager.Instance.SetLibrary(Singleton<DataManager>.instance.localizationLibrary);

        // A save with no boss event scheduled (a first start) queues one before the map screen resumes the saved one.
        if (UserData.current.bossState.bossSpawnTime == DateTime.MinValue)
        {
            BossEventService.instance.QueueForBossEvent(false);
        }

        // The screen buttons take their state once the game is initialized, before the HUD subscribes them to the badges.
        isInitialized = true;
        yield return new WaitForEndOfFrame();

        ScreenManager.instance.Initialize();
        HudManager.instance.Initialize();
        NotificationManager.instance.Initialize();
        BadgeNotificationService.instance.Setup();
        ScreenManager.instance.PreloadBusinessPrefabs();

        // This is subscribed just before the event fires, and the handler removes itself, so the
        // bootstrap runs once.
        onInitialized += OnGameBootstrap;

        InvokeOnInitialized();
    }

    private void OnGameBootstrap()
    {
        onInitialized -= OnGameBootstrap;

        SeasonService.instance.UpdateSeason();
        // The season update clears the automated businesses the map screen read from the save: read them again.
        CoryManager.Instance.Initialize();
        // isFirstStart is still true here. StartGame clears it only after the intro and tutorial
        // checks have read it.
        if (UserData.current.isFirstStart)
        {
            UserData.current.UpdateStartingCashOnSeasonChanged();
        }

        GoalService.instance.UpdateGoals(false);

        // A save with no trade scheduled queues one; a scheduled one the map screen resumed.
        if (UserData.current.tradeState.tradeSpawnTime == DateTime.MinValue)
        {
            TradeService.instance.QueueForTrade(false);
        }

        // The scene's intro plays on the first start; a scene without one starts the game at once.
        _introSequence = FindObjectOfType<IntroSequence>();

        // On a first start in a scene with no intro, the game starts at once.
        if (UserData.current.isFirstStart && _introSequence != null)
        {
            StartCoroutine(PlayIntroSequence());
        }
        else
        {
            StartGame();
        }
    }

    private IEnumerator PlayIntroSequence()
    {
        _introSequenceActive = true;

        _introSequence.BeginSequence();

        while (!_introSequence.isFinished)
        {
            yield return null;
        }

        _introSequence.gameObject.SetActive(false);
        _introSequenceActive = false;

        StartGame();
    }

    private void StartGame()
    {
        ScreenID firstScreen = UserData.current.lastScreenID;
        // A saved last screen of None or Title opens the map instead.
        if (firstScreen == ScreenID.None || firstScreen == ScreenID.Title)
        {
            firstScreen = ScreenID.Map;
        }

        ScreenManager.instance.ShowScreen(firstScreen);

        // MinValue means the store was never saved, so a first start shows no welcome back.
        if (GenericStore.instance.LastSavedTime != DateTime.MinValue)
        {
            // The away time is now minus the last save: a save at 10:00 seen at 10:45 gives 45
            // minutes.
            ScreenManager.instance.CheckWelcomeBack(TimerService.instance.now - GenericStore.instance.LastSavedTime);
        }

        // The first season's intro plot point is the tutorial of a first start (later seasons play theirs after the new season dialog).
        SeasonData seasonData = SeasonService.instance.currentSeasonData;
        if (UserData.current.isFirstStart && seasonData != null && seasonData.introPlotPointSequenceData != null)
        {
            SequenceService.instance.QueueSequence(delegate(Action onSequenceEnd)
            {
                PlotPointDialog.ShowOverlaySequence(seasonData.introPlotPointSequenceData, null, delegate()
                {
                    // The intro data is unloaded only after the sequence has played. onSequenceEnd
                    // is then called to let the queue go on.
                    seasonData.UnloadIntroSequence();
                    onSequenceEnd();
                });
            });
        }

        // This is cleared last because the intro, the season cash update and the tutorial above
        // all read it.
        UserData.current.isFirstStart = false;
    }
    #endregion
}
