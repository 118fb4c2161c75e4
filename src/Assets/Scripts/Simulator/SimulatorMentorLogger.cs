using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Mentor;

namespace SoltaVex.Simulator
{
    /// <summary>
    /// The Mentor logger of the simulator: a simulated game sends nothing to the Mentor service, so the events are
    /// kept here, in the form <see cref="MentorLogger"/> would send them, for the run to look at.
    /// </summary>
    public class SimulatorMentorLogger : Logger
    {
        private readonly List<Hashtable> _events = new List<Hashtable>();

        /// <summary>
        /// The events logged so far, oldest first.
        /// </summary>
        public IList<Hashtable> events { get { return _events.AsReadOnly(); } }

        public override void LogEvent(MentorEvent mentorEvent)
        {
            Hashtable eventData = mentorEvent.GetEventData();
            BeforeSendEventData(eventData);
            _events.Add(eventData);

            LogInternal("Simulated event: " + mentorEvent.eventName);
        }

        public override void LogBatchEvents(List<MentorEvent> mentorEvents)
        {
            for (int i = 0; i < mentorEvents.Count; ++i)
            {
                LogEvent(mentorEvents[i]);
            }
        }
    }
}
