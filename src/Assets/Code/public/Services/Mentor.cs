using System.Collections.Generic;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// The entry point of Mentor analytics. The game sets it up once with its <see cref="MentorConfig"/> and the
    /// user whose stats go with every event, adds the loggers that carry events away (<see cref="MentorLogger"/>
    /// posts them to the Mentor service; the simulator keeps them), and then sends events from anywhere.
    /// </summary>
    public class Mentor
    {
        private static Mentor _instance;

        private readonly List<Logger> _loggers = new List<Logger>();
        private readonly List<MentorEvent> _pendingEvents = new List<MentorEvent>();

        private Mentor()
        {
            config = new MentorConfig();
        }

        public static Mentor Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Mentor();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The settings given to <see cref="Setup"/> (an empty configuration before it).
        /// </summary>
        public MentorConfig config { get; private set; }

        /// <summary>
        /// The user whose stats are added to every event.
        /// </summary>
        public IMentorUserData user { get; private set; }

        /// <summary>
        /// True once <see cref="Setup"/> has given Mentor its settings and user.
        /// </summary>
        public bool isSessionStarted { get; private set; }

        /// <summary>
        /// Sets Mentor up with the given settings and user. Call it before adding loggers: they read the settings
        /// when they are created.
        /// </summary>
        public void Setup(MentorConfig config, IMentorUserData user)
        {
            this.config = config ?? new MentorConfig();
            this.user = user;
            isSessionStarted = true;
        }

        /// <summary>
        /// Adds a logger of the given type (once per type). Events sent before the first logger was added are
        /// handed to it as a batch.
        /// </summary>
        public void AddLogger<T>() where T : Logger, new()
        {
            for (int i = 0; i < _loggers.Count; ++i)
            {
                if (_loggers[i] is T)
                {
                    return;
                }
            }

            T logger = new T();
            _loggers.Add(logger);

            if (_pendingEvents.Count > 0)
            {
                List<MentorEvent> pending = new List<MentorEvent>(_pendingEvents);
                _pendingEvents.Clear();
                logger.LogBatchEvents(pending);
            }
        }

        /// <summary>
        /// Hands the event to every logger. Without a logger yet, the event waits for the first one (the oldest
        /// events are dropped past <see cref="MentorConfig.maxSavedCachedEvents"/>).
        /// </summary>
        public void SendEvent(MentorEvent mentorEvent)
        {
            if (mentorEvent == null)
            {
                return;
            }

            if (_loggers.Count == 0)
            {
                _pendingEvents.Add(mentorEvent);
                if (_pendingEvents.Count > config.maxSavedCachedEvents)
                {
                    _pendingEvents.RemoveRange(0, _pendingEvents.Count - config.maxSavedCachedEvents);
                }
                return;
            }

            for (int i = 0; i < _loggers.Count; ++i)
            {
                _loggers[i].LogEvent(mentorEvent);
            }
        }
    }
}
