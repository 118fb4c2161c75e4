using System.Collections.Generic;
using SoltaVex.Services.Mentor;

namespace SoltaVex.Simulator
{
    /// <summary>
    /// The Mentor logger of the simulator: a simulated game sends nothing to the Mentor service, so its events are
    /// only logged.
    /// </summary>
    public class SimulatorMentorLogger : Logger
    {
        public override void LogEvent(MentorEvent mentorEvent)
        {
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
