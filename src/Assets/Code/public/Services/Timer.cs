/*
 * Tracks progress toward a scheduled time for a caller that supplies the current time. The
 * constructor and ModifyRequest both reset every field through SetInternalData, and Update
 * recomputes the remaining time and progress from the time it is given. The callback and repeat
 * flag are only stored and exposed: nothing here invokes the callback or reschedules.
 */
using System;
using System.Threading;
using SoltaVex.Services.Debugging;

namespace SoltaVex.Services.Time
{
    public class Timer
    {
        private bool _eventReady;
            
        private DateTime _scheduledTime;
        private TimeSpan _initialTimeToEvent;
        private TimeSpan _remainingTime;
        private float _progressionPercent;

        private Action _callback;
        private bool _isRepetitive;

        public bool eventReady { get { return _eventReady; } }

        public DateTime scheduledTime { get { return _scheduledTime; } }
        public TimeSpan initialTimerDuration { get { return _initialTimeToEvent; } }
        public TimeSpan remainingTime { get { return _remainingTime; } }
        public float progressionPercent { get { return _progressionPercent; } }
        public Action callback { get { return _callback; } }
        public bool isRepetitive { get { return _isRepetitive; } }

        public Timer(DateTime initialTime, DateTime scheduledTime, Action callback, bool repetitive)
        {
            SetInternalData(initialTime, scheduledTime, callback, repetitive);
        }

        public void ModifyRequest(DateTime initialTime, DateTime scheduledTime, Action callback, bool repetitive)
        {
            SetInternalData(initialTime, scheduledTime, callback, repetitive);
        }

        public void SetRepetitiveness(bool repetitive)
        {
            _isRepetitive = repetitive;
        }

        private void SetInternalData(DateTime initialTime, DateTime scheduledTime, Action cb, bool repetitive)
        {
            _eventReady = false;
            _scheduledTime = scheduledTime;
            // The full duration is fixed here as scheduled minus initial time, and Update measures
            // progress against it.
            _initialTimeToEvent = _scheduledTime - initialTime;
            _remainingTime = _initialTimeToEvent;
            _progressionPercent = 0;
            _callback = cb;
            _isRepetitive = repetitive;
        }

        public void Update(DateTime now)
        {
            _remainingTime = _scheduledTime - now;

            // At or past the scheduled time the timer reports ready, with zero remaining and full
            // progress.
            if (_remainingTime.TotalSeconds <= 0)
            {
                _eventReady = true;
                _remainingTime = TimeSpan.Zero;
                _progressionPercent = 1f;
            }
            else
            {
                _eventReady = false;
                // InverseLerp maps the remaining time onto 0..1, from the full duration down to
                // zero. With a 10 s duration and 4 s left it gives (4-10)/(0-10) = 0.6, and a
                // remaining time above the duration clamps to 0.
                _progressionPercent = UnityEngine.Mathf.InverseLerp((float)_initialTimeToEvent.TotalSeconds, 0, (float)_remainingTime.TotalSeconds);
            }
        }

    }
}
