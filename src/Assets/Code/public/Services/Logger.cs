using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;

using Debug = SoltaVex.Services.Debugging.Debug;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Carries the events that <see cref="Mentor.SendEvent"/> hands it somewhere: <see cref="MentorLogger"/> posts
    /// them to the Mentor service.
    /// </summary>
    public abstract class Logger
    {
        /// <summary>
        /// While set, the logger keeps its events and sends none.
        /// </summary>
        public bool deferSendingEvents { get; set; }

        /// <summary>
        /// Takes one event.
        /// </summary>
        public abstract void LogEvent(MentorEvent mentorEvent);

        /// <summary>
        /// Takes several events at once.
        /// </summary>
        public abstract void LogBatchEvents(List<MentorEvent> mentorEvents);

        /// <summary>
        /// Stamps an event's data with the time it is sent at ("sentTimestamp", Unix seconds; the event keeps the
        /// "timestamp" it was made at). A signature made before (an earlier send that failed) no longer matches
        /// the data, so it is removed and the event is signed again.
        /// </summary>
        protected void BeforeSendEventData(Hashtable eventData)
        {
            eventData["sentTimestamp"] = (TimeUtils.GetUnixTimeStampInMilliseconds() / 1000).ToString();
            eventData.Remove("signature");
        }

        /// <summary>
        /// Logs a message of the logger's own workings when the configuration asks for it.
        /// </summary>
        protected void LogInternal(string message)
        {
            if (Mentor.Instance.config.showInternalLogs)
            {
                Debug.Log("[MentorInternal] " + message);
            }
        }
    }
}
