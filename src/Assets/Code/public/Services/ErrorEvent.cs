/*
 * Builds the "error" analytics event from a stack trace and five text fields, cutting each to a
 * fixed length when it is constructed and writing them into the event table when the event's data
 * is gathered.
 */
using System.Collections;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// An error of the game reported to Mentor: where it happened, its type and reason, and its source.
    /// </summary>
    public class ErrorEvent : MentorEvent
    {
        /// <summary>
        /// The longest stack trace kept: FormatString keeps the first 1024 characters, so a
        /// 1500-character trace is sent as its first 1024.
        /// </summary>
        private const int STACK_TRACE_SIZE = 1024;
        /// <summary>
        /// The cap for every other text field; a null or empty value becomes an empty string.
        /// </summary>
        private const int FIELD_SIZE = 256;

        private string _stackTrace;
        private string _errorType;
        private string _reason;
        private string _details;
        private string _source;
        private string _subsource;

        /// <summary>
        /// Shorthand that leaves details, source and subsource empty.
        /// </summary>
        public ErrorEvent(string stackTrace, string errorType, string reason)
            : this(stackTrace, errorType, reason, string.Empty, string.Empty, string.Empty)
        {
        }

        public ErrorEvent(string stackTrace, string errorType, string reason, string details, string source, string subsource)
            : base("error")
        {
            _stackTrace = FormatString(stackTrace, STACK_TRACE_SIZE);
            _errorType = FormatString(errorType, FIELD_SIZE);
            _reason = FormatString(reason, FIELD_SIZE);
            _details = FormatString(details, FIELD_SIZE);
            _source = FormatString(source, FIELD_SIZE);
            _subsource = FormatString(subsource, FIELD_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            // The base writes "event" and any currency lists first, so the keys below go into the
            // same table.
            base.AddEventData(data);

            data["stackTrace"] = _stackTrace;
            data["type"] = _errorType;
            data["reason"] = _reason;
            data["details"] = _details;
            data["source"] = _source;
            data["subsource"] = _subsource;
        }
    }
}
