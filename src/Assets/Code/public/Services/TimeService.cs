using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Debugging;
using SoltaVex.ThirdParty.TaskManager;

namespace SoltaVex.Services.Time
{
    /// <summary>
    /// Provides services to filter and provide non-deterministic time.
    /// </summary>
    public class TimeService
    {
        public enum TimeMode { RealTime = 0, SimulatedTime = 1 }

        private static TimeService _instance = null;
        private DateTime _simulationStartingTime;

        private TimeMode _mode;
        private bool _isSimulationRunning = false;

        /// <summary>
        /// Timers are keyed by scheduledTime at the moment they are inserted. Timers with the same
        /// time share one list.
        /// </summary>
        private SortedDictionary<DateTime, List<Timer>> _registeredEvents = new SortedDictionary<DateTime, List<Timer>>();

        /// <summary>
        /// Main service interface. Lazy initialization upon first request (assumes main-thread).
        /// </summary>
        public static TimeService instance
        {
            get
            {
                // The lazy creation has no locking, so the first access must come from the main
                // thread.
                if (_instance == null)
                {
                    _instance = new TimeService();
                }
                return _instance;
            }
        }

        public DateTime now { get; private set; }
        /// <summary>
        /// In real-time mode this is DateTime.MinValue, so simulationTime then measures from year
        /// 1.
        /// </summary>
        public DateTime simulationStartingTime { get { if(_mode == TimeMode.SimulatedTime) return _simulationStartingTime; return DateTime.MinValue; } }
        public TimeSpan simulationTime { get { return instance.now - instance.simulationStartingTime; } }
 
        /// <summary>
        /// Default constructor (private).
        /// </summary>
        private TimeService()
        {
            // Creating the instance starts the Update loop. Until Initialize runs, _mode is its
            // default, RealTime.
            new Task(Update());
        }
 
        /// <summary>
        /// Intializes the Time Service. This method needs to be invoked before relying on the <see cref="instance"/>.
        /// </summary>
        /// <param name="mode">By default, <see cref="TimeMode.RealTime"/>.</param>
        public void Initialize(TimeMode mode = TimeMode.RealTime)
        {
            now = DateTime.Now;
            _simulationStartingTime = now;

            _mode = mode;
        }

        /// <summary>
        /// If <see cref="TimeMode.SimulatedTime"/> is set, initiates time ticking.
        /// </summary>
        public void StartSimulation()
        {
            if(_mode == TimeMode.SimulatedTime)
            {
                _isSimulationRunning = true;
            }
            
        }

        /// <summary>
        /// If <see cref="TimeMode.SimulatedTime"/> is set, halts time ticking.
        /// </summary>
        public void StopSimulation()
        {
            if(_mode == TimeMode.SimulatedTime)
            {
                _isSimulationRunning = false;
            }
        }

        /// <summary>
        /// Registers an event request
        /// </summary>
        /// <param name="startingTime">The starting (future) time of this event. Should be useful for progress measure.</param>
        /// <param name="finishingTime">The finishing (future) scheduled time for this event.</param>
        /// <param name="callback">Method that will be invoked upon triggering of this event. It needs to have a void signature (no parameters).</param>
        public Timer CreateTrigger(DateTime startingTime, DateTime finishingTime, Action callback = null, bool repetitive = false)
        {
            Timer newEvent = new Timer(startingTime, finishingTime, callback, repetitive);
            InsertEventRequest(newEvent);
            return newEvent;
        }

        /// <summary>
        /// Modifies the scheduled time of the registered trigger. If the trigger is not registered
        /// it is modified and registered only when <paramref name="proceedIfMissing"/> is set.
        /// </summary>
        /// <param name="trigger">The trigger to modify.</param>
        /// <param name="startingTime">The new starting time.</param>
        /// <param name="finishingTime">The new finishing time.</param>
        /// <param name="callback">The new callback.</param>
        /// <param name="repetitive">Whether the trigger repeats.</param>
        /// <param name="proceedIfMissing">Whether to register the trigger if it was not found.</param>
        public void AmendTrigger(Timer trigger, DateTime startingTime, DateTime finishingTime, Action callback, bool repetitive, bool proceedIfMissing = true)
        {
            if (trigger == null) return;

            // The old entry must be removed before ModifyRequest changes scheduledTime. The old
            // key is needed to find it.
            if (DeleteEventRequest(trigger))
            {
                trigger.ModifyRequest(startingTime, finishingTime, callback, repetitive);
                InsertEventRequest(trigger);
            }
            else if(proceedIfMissing)
            {
                trigger.ModifyRequest(startingTime, finishingTime, callback, repetitive);
                InsertEventRequest(trigger);
            }
        }

        /// <summary>
        /// Inserts a request, ordered by <see cref="DateTime"/>.
        /// </summary>
        /// <param name="eventRequest"></param>
        private void InsertEventRequest(Timer eventRequest)
        {
            List<Timer> triggers;
            // A timer whose scheduledTime changes without a delete and re-insert can no longer be
            // found or deleted.
            if(_registeredEvents.TryGetValue(eventRequest.scheduledTime, out triggers))
            {
                triggers.Add(eventRequest);
            }
            else
            {
                triggers = new List<Timer>();
                triggers.Add(eventRequest);
                _registeredEvents.Add(eventRequest.scheduledTime, triggers);
            }
        }

        private bool DeleteEventRequest(Timer eventRequest)
        {
            bool foundAndDeleted = false;
            List<Timer> triggers;
            if (_registeredEvents.TryGetValue(eventRequest.scheduledTime, out triggers))
            {
                foundAndDeleted = triggers.Remove(eventRequest);
                // Empty lists are removed, so every key always has at least one timer.
                // GetNextScheduledEventDateTime relies on this.
                if(triggers.Count == 0)
                {
                    _registeredEvents.Remove(eventRequest.scheduledTime);
                }
            }
            return foundAndDeleted;
        }

        public void CancelTrigger(ref Timer trigger)
        {
            if (trigger == null) return;
            // A trigger that is not registered is ignored.
            DeleteEventRequest(trigger);
        }

        public void DumpPendingEvents()
        {
            string dump = "TimerService: updated list ";
            foreach (KeyValuePair<DateTime, List<Timer>> it in _registeredEvents)
            {
                dump += " [@" + it.Key.ToString() + "->" + it.Value.Count + "]";
            }

            Debug.Log(dump);
        }

        private void ProcessPendingRequests()
        {
            if (_registeredEvents.Count == 0) return;

            // We process any pending callbacks to be invoked as a batch, since new callbacks can be registered as the result of invoking others.
            List<Timer> pendingTriggers = new List<Timer>();
            // Changing a SortedDictionary while enumerating it throws. Ready timers are therefore
            // collected first, and the dictionary is changed only afterwards.
            foreach (KeyValuePair<DateTime,List<Timer>> it in _registeredEvents)
            {
                foreach(Timer timer in it.Value)
                {
                    timer.Update(now);
                    if (timer.eventReady)
                    {
                        pendingTriggers.Add(timer);
                    }
                }
            }

            foreach(Timer eventReady in pendingTriggers)
            {
                if(eventReady.isRepetitive)
                {
                    // A repeating timer is rescheduled from scheduledTime to scheduledTime plus
                    // initialTimerDuration; a 30 s duration moves it 30 s on. proceedIfMissing is
                    // false, so a timer cancelled by an earlier callback in this batch stays
                    // cancelled.
                    AmendTrigger(eventReady, eventReady.scheduledTime, eventReady.scheduledTime + eventReady.initialTimerDuration,
                        eventReady.callback, repetitive: true, proceedIfMissing: false);
                }
                else
                {
                    DeleteEventRequest(eventReady);
                }

                // Each callback runs after its timer is rescheduled or removed, so it can cancel
                // or amend that timer itself.
                if(eventReady.callback != null)
                {
                    eventReady.callback();
                }
            }

        }

        /// <summary>
        /// The dictionary must not be empty here, and callers check Count first. On an empty
        /// dictionary this would return DateTime's default.
        /// </summary>
        private DateTime GetNextScheduledEventDateTime()
        {
            SortedDictionary<DateTime, List<Timer>>.Enumerator enumerator = _registeredEvents.GetEnumerator();
            enumerator.MoveNext();
            return enumerator.Current.Key;
        }

        private IEnumerator Update()
        {
            while (true)
            {
                if(_mode == TimeMode.SimulatedTime)
                {
                    if(_isSimulationRunning)
                    {
                        //ensures we don't block the main loop too long
                        for (int nextIteration = 0; _registeredEvents.Count > 0 && nextIteration < 50; ++nextIteration)
                        {
                            // Simulated time jumps straight to the earliest scheduled time instead
                            // of advancing with the clock.
                            now = GetNextScheduledEventDateTime();
                            ProcessPendingRequests();
                        }
                    }
                }
                else
                {
                    // In real time, timers are checked against the wall clock once per frame.
                    now = System.DateTime.Now;
                    if (_registeredEvents.Count > 0)
                    {
                        ProcessPendingRequests();
                    }
                }
               yield return null;
            }
        }
    }
}
