/*
 * Schedules callbacks against a clock that either follows the device time or, in simulated mode,
 * jumps straight to each next due time. Requests are kept in a sorted dictionary keyed by due
 * time, with one list per time, so requests that share a time share a list. Each Unity Update sets
 * the clock, refreshes every request, then reschedules or removes the ready ones before running
 * their callbacks, and finally raises onTick. In real-time mode a time string from the backend can
 * set an offset that is added to the clock, and pause tracking reports overly long pauses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SoltaVex.ThirdParty.LitJson;

public class TimerService : ServiceBase
{
    public enum TimerServiceMode
    {
        RealTime = 0,
        SimulatedTime = 1
    }

    /// <summary>
    /// Mode is checked here, once, so the server-time handler is only registered if the service is
    /// in RealTime mode when it wakes; switching mode later does not add or remove it.
    /// </summary>
    private void Awake()
    {
        _serverOffset = System.TimeSpan.Zero;

        if (mode == TimerServiceMode.RealTime)
        {
            BackendServiceCallManager.instance.AddAuxiliaryDataHandler(AUX_TIME_KEY, HandleTimeFromServer);
        }
    }

    //-------------------------------------------------------------------------------
    public class TimerEventRequest
    {
        public bool eventReady { get { return _eventReady; } }
        public DateTime scheduledTime { get { return _scheduledTime; } }
        public TimeSpan initialTimerDuration { get { return _initialTimeToEvent; } }
        public TimeSpan remainingTime { get { return _remainingTime; } }
        public float progressionPercent { get { return _progressionPercent; } }
        public Action callback { get { return _callback; } }
        public bool isRepetitive { get { return _isRepetitive; } }
        public string id;

        private bool _eventReady;
        private DateTime _scheduledTime;
        private TimeSpan _initialTimeToEvent;
        private TimeSpan _remainingTime;
        private float _progressionPercent;
        private Action _callback;
        private bool _isRepetitive;


        public TimerEventRequest(DateTime initialTime, DateTime scheduledTime, Action cb, bool repetitive)
        {
            SetInternalData(initialTime, scheduledTime, cb, repetitive);
        }

        public void ModifyRequest(DateTime initialTime, DateTime scheduledTime, Action cb, bool repetitive)
        {
            SetInternalData(initialTime, scheduledTime, cb, repetitive);
        }

        public void SetRepetitiveness( bool repetitive)
        {
            _isRepetitive = repetitive;
        }

        private void SetInternalData(DateTime initialTime, DateTime scheduledTime, Action cb, bool repetitive)
        {
            _eventReady = false;
            _scheduledTime = scheduledTime;
            // The span from start to due time is kept as the period; repetitive requests are moved
            // forward by this amount each time they fire.
            _initialTimeToEvent = _scheduledTime - initialTime;
            _remainingTime = _initialTimeToEvent;
            _progressionPercent = 0.0f;
            _callback = cb;
            _isRepetitive = repetitive;
        }

        public void Update(DateTime nowTime)
        {
            // The state is recomputed from the given time on every call, so a request can go from
            // ready back to not ready if an earlier time is passed in.
            _remainingTime = _scheduledTime - nowTime;

            if (_remainingTime.TotalSeconds <= 0)
            {
                _eventReady = true;
                _remainingTime = System.TimeSpan.Zero;
                _progressionPercent = 1.0f;
            }
            else
            {
                _eventReady = false;
                // InverseLerp from the full span to zero gives the fraction elapsed, clamped to
                // 0..1: with a 60 s span and 15 s remaining, (15 - 60) / (0 - 60) = 0.75.
                _progressionPercent = Mathf.InverseLerp((float)_initialTimeToEvent.TotalSeconds, 0.0f, (float)_remainingTime.TotalSeconds);
            }
        }
    }

    //-------------------------------------------------------------------------------

    private const string AUX_TIME_KEY = "serverTime";

    private static TimerService _instance;
    public static TimerService instance
    {
        get
        {
            if (_instance == null)
            {
                // The lookup happens only while the cached reference is null, so later calls reuse
                // the found object.
                _instance = FindObjectOfType<TimerService>();
            }

            return _instance;
        }
    }

    public DateTime now
    {
        // The server offset is applied on read, so _now always holds the unadjusted clock value
        // and every assignment to now stores raw time.
        get { return _now + _serverOffset; }
        private set { _now = value; }
    }

    public DateTime simulationStartingTime
    {
        get
        {
            if (mode == TimerServiceMode.SimulatedTime)
            {
                return _simulationStartingTime;
            }

            // In RealTime mode this returns MinValue, so simulationTime then measures from
            // DateTime.MinValue rather than from Initialize.
            return DateTime.MinValue;
        }
    }

    public TimeSpan simulationTime
    {
        get { return instance.now - instance.simulationStartingTime;  }
    }

    public bool isSimulationRunning { get { return _isSimulationRunning; } }

    bool _sentSystemTimeEvent;
    private Action _sendSystemTimeAction;
    public TimerServiceMode mode;

    private TimeSpan _serverOffset;
    private DateTime _now;
    private DateTime _simulationStartingTime;
    private bool _isSimulationRunning;

    SortedDictionary<DateTime, List<TimerEventRequest>> _registeredEvents =
        new SortedDictionary<DateTime, List<TimerEventRequest>>();

    //-------------------------------------------------------------------------------
    public override void Initialize()
    {
        // The clock, the simulation start and the event table are reset together, so Initialize
        // clears every trigger created before it.
        now = DateTime.Now;
        _simulationStartingTime = now;
        _registeredEvents.Clear();

        BaseGameController.instance.onApplicationPause += OnPause;

    }

    public void StartSimulation()
    {
        if (mode == TimerServiceMode.SimulatedTime)
        {
            _isSimulationRunning = true;
        }
    }

    public void StopSimulation()
    {
        if (mode == TimerServiceMode.SimulatedTime)
        {
            _isSimulationRunning = false;
        }
    }

    public TimerEventRequest CreateTrigger(DateTime startingTime, DateTime finishingTime, Action callback, bool repetitive)
    {
        TimerEventRequest eventRequest = new TimerEventRequest(startingTime, finishingTime, callback, repetitive);

        InsertEventRequest(eventRequest);

        return eventRequest;
    }

    public void AmendTrigger(TimerEventRequest trigger, 
        DateTime startingTime, DateTime finishingTime, Action callback, bool repetitive, bool proceedIfMissing = true)
    {
        if (trigger == null)
        {
            return;
        }

        // The old entry must be removed before ModifyRequest changes scheduledTime, because
        // deletion looks the request up under its current due time.
        if (DeleteEventRequest(trigger))
        {
            trigger.ModifyRequest(startingTime, finishingTime, callback, repetitive);
            InsertEventRequest(trigger);
        }
        else
        {
            // With proceedIfMissing false, a request that is not registered stays unregistered;
            // the repeat path uses this so a trigger cancelled earlier in the same batch is not
            // revived.
            if (proceedIfMissing)
            {
                trigger.ModifyRequest(startingTime, finishingTime, callback, repetitive);
                InsertEventRequest(trigger);
            }
        }

    }

    private void InsertEventRequest(TimerEventRequest eventRequest)
    {
        List<TimerEventRequest> listByDate;

        if (_registeredEvents.TryGetValue(eventRequest.scheduledTime, out listByDate))
        {
            listByDate.Add(eventRequest);
        }
        else
        {
            listByDate = new List<TimerEventRequest>();
            listByDate.Add(eventRequest);
            _registeredEvents.Add(eventRequest.scheduledTime, listByDate);
        }
    }

    public event Action onTick;

    public bool DeleteEventRequest(TimerEventRequest eventRequest)
    {
        bool foundAndDeleted = false;

        List<TimerEventRequest> listByDate;

        if (_registeredEvents.TryGetValue(eventRequest.scheduledTime, out listByDate))
        {
            foundAndDeleted = listByDate.Remove(eventRequest);
            // remove node if event list is empty
            if (listByDate.Count == 0)
            {
                // Dropping empty lists keeps every key in the dictionary tied to at least one
                // request, which the simulated loop relies on when it jumps to the first key.
                _registeredEvents.Remove(eventRequest.scheduledTime);
            }
        }

        return foundAndDeleted;
    }

    public void CancelTrigger(ref TimerEventRequest trigger)
    {
        if (trigger == null)
        {
            return;
        }
        
        // The result is ignored, so cancelling a request that is not registered does nothing.
        DeleteEventRequest(trigger);
    }

    public IEnumerable<TimerEventRequest> GetAllTimerEventRequests()
    {
        List<TimerEventRequest> allRequests = new List<TimerEventRequest>();

        foreach (KeyValuePair<DateTime, List<TimerEventRequest>> entry in _registeredEvents)
        {
            allRequests.AddRange(entry.Value);
        }

        return allRequests;
    }

    public void DumpPendingEvents()
    {

        string accumulatedMessage = "TimerService: updated list ";

        foreach (KeyValuePair<DateTime, List<TimerEventRequest>> entry in _registeredEvents)
        {
            accumulatedMessage += " [@" + entry.Key.ToString() + "->" + entry.Value.Count + "]";
        }

        SoltaVex.Services.Debugging.Debug.Log(accumulatedMessage);
    }

    public bool ExtendedPauseDuration()
    {
        if (_lostFocusTime != DateTime.MinValue && DataManager.instance != null && DataManager.instance.isInitialized)
        {
            // Compares against the local clock, not now, so the server offset plays no part;
            // maxGamePauseTime is read as seconds.
            return DateTime.Now > _lostFocusTime.AddSeconds(DataManager.instance.coreConfigurationData.maxGamePauseTime);
        }

        return false;
    }

    public void ForceUpdateNow()
    {
        now = DateTime.Now;
    }

    private void ProcessPendingRequests()
    {
        if (_registeredEvents.Count == 0)
        {
            return;
        }

        // Ready requests are gathered first because rescheduling or deleting them changes
        // _registeredEvents, which cannot be modified while the foreach is walking it.
        List<TimerEventRequest> timerRequestsToDelete = new List<TimerEventRequest>();

        foreach (KeyValuePair<DateTime, List<TimerEventRequest>> entry in _registeredEvents)
        {
            foreach (TimerEventRequest evRequest in entry.Value)
            {
                evRequest.Update(now);

                if (evRequest.eventReady)
                {
                    timerRequestsToDelete.Add(evRequest);
                }
            }
        }

        foreach (TimerEventRequest triggerToDelete in timerRequestsToDelete)
        {
            if (triggerToDelete.isRepetitive)
            {
                // The next due time is counted from the previous due time, not from now: a 10 s
                // trigger due at 12:00:00 and processed at 12:00:25 is moved to 12:00:10, so it is
                // already late and fires again on a later pass.
                AmendTrigger(triggerToDelete, triggerToDelete.scheduledTime, triggerToDelete.scheduledTime + triggerToDelete.initialTimerDuration, 
                    triggerToDelete.callback, true, false);
            }
            else
            {
                DeleteEventRequest(triggerToDelete);
            }

            // Callbacks run only after all rescheduling and removal is done, so a callback can
            // safely cancel or amend its own trigger or create new ones.
            if (triggerToDelete.callback != null)
            {
                triggerToDelete.callback();
            }
        }

    }

    private DateTime GetNextScheduledEventDateTime()
    {
        SortedDictionary<DateTime, List<TimerEventRequest>>.Enumerator iter 
            = _registeredEvents.GetEnumerator();
        iter.MoveNext();

        // On a sorted dictionary the first entry holds the earliest due time.
        return iter.Current.Key;
    }

    private void Update()
    {

        if (mode == TimerServiceMode.SimulatedTime)
        {
            if (_isSimulationRunning)
            {
                int iterationLimit = 0;

                // Each pass moves the clock to the earliest due time, so at least that time's
                // requests fire. A repetitive trigger keeps the table non-empty, so the cap of 50
                // passes per frame bounds the loop.
                while (_registeredEvents.Count > 0 && iterationLimit < 50)
                {
                    now = GetNextScheduledEventDateTime();

                    ProcessPendingRequests();

                    ++iterationLimit;
                }
            }
        }
        else
        {
            now = DateTime.Now;

            if (_registeredEvents.Count > 0)
            {
                // Outside simulated mode, triggers fire on the first frame whose clock is at or
                // after their due time, so their timing depends on the frame rate.
                ProcessPendingRequests();
            }
        }

        if (onTick != null)
        {
            onTick();
        }
    }

    private void HandleTimeFromServer(JsonData data)
    {
        if ((data == null) || (mode == TimerServiceMode.SimulatedTime))
        {
            return;
        }

        DateTime dateTimeFromSrv;


        // The offset is only set when the string matches the exact day-first format and the device
        // UTC clock is more than 30 seconds ahead of the server value; otherwise the previous
        // offset is kept.
        if (data.IsString && DateTime.TryParseExact(data.GetString(), "dd/MM/yyyy HH:mm:ss",
            System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTimeFromSrv) &&
            System.DateTime.UtcNow > dateTimeFromSrv.AddSeconds(30))
        {
            // The result is negative, and it pulls now back toward the server time plus 30
            // seconds: a device 90 s ahead of the server gets an offset of -60 s.
            _serverOffset = dateTimeFromSrv.AddSeconds(30) - System.DateTime.UtcNow;

            if (SoltaVex.Services.Mentor.Mentor.Instance.isSessionStarted)
            {
                SendSystemTimeMentorEvent(false);
            }
            else
            {
                // The lambda is kept in a field so SendSystemTimeMentorEvent can unsubscribe the
                // same delegate once the controller finishes initializing.
                _sendSystemTimeAction = () => { SendSystemTimeMentorEvent(true); };
                BaseGameController.instance.onInitialized += _sendSystemTimeAction;
            }
        }
    }

    void SendSystemTimeMentorEvent(bool removeListener)
    {
        // The flag limits the event to a single send per service instance, however many server
        // times arrive.
        if (!_sentSystemTimeEvent)
        {
            _sentSystemTimeEvent = true;

            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(new ELRIRAActionEvent("System Time Changed", "TimerService.HandleTimeFromServer"));
        }

        if (removeListener)
        {
            BaseGameController.instance.onInitialized -= _sendSystemTimeAction;

            _sendSystemTimeAction = null;
        }
    }

    protected override void OnDestroy()
    {
        if (BaseGameController.instance != null)
        {
            BaseGameController.instance.onApplicationPause -= OnPause;
        }
    }

    DateTime _lostFocusTime = DateTime.MinValue;

    void OnPause(bool paused)
    {
        if (mode == TimerServiceMode.SimulatedTime)
        {
            return;
        }

        if (paused)
        {
            // Only the real-time path records this, so ExtendedPauseDuration always returns false
            // in simulated mode.
            _lostFocusTime = DateTime.Now;
        }
        else
        {
            _lostFocusTime = DateTime.MinValue;
        }
    }
}
