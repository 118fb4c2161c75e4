using System.Collections;
using System.Collections.Generic;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// An analytics event. Subclasses add their own fields in <see cref="AddEventData"/>; currency moves go to
    /// the <see cref="_currencyIn"/> and <see cref="_currencyOut"/> lists.
    /// </summary>
    public class MentorEvent
    {
        private readonly string _eventName;

        /// <summary>
        /// The currency that came in with the event, one table per amount.
        /// </summary>
        protected List<Hashtable> _currencyIn = new List<Hashtable>();

        /// <summary>
        /// The currency that went out with the event, one table per amount.
        /// </summary>
        protected List<Hashtable> _currencyOut = new List<Hashtable>();

        public MentorEvent(string eventName)
        {
            _eventName = eventName ?? string.Empty;
        }

        public string eventName { get { return _eventName; } }

        /// <summary>
        /// Writes the event's fields into <paramref name="data"/>: its name under "event", and the currency
        /// lists under "currencyIn"/"currencyOut" when there are any.
        /// </summary>
        public virtual void AddEventData(Hashtable data)
        {
            data["event"] = _eventName;

            if (_currencyIn.Count > 0)
            {
                data["currencyIn"] = new List<Hashtable>(_currencyIn);
            }

            if (_currencyOut.Count > 0)
            {
                data["currencyOut"] = new List<Hashtable>(_currencyOut);
            }
        }

        /// <summary>
        /// The event as a table, with the stats of Mentor's user under "user".
        /// </summary>
        public Hashtable GetEventData()
        {
            Hashtable data = new Hashtable();
            AddEventData(data);

            IMentorUserData user = Mentor.Instance.user;
            if (user != null)
            {
                data["user"] = user.GetUserStats();
            }

            return data;
        }

        /// <summary>
        /// The value as a string of at most <paramref name="maxLength"/> characters (empty for null).
        /// </summary>
        protected string FormatString(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }
    }
}
