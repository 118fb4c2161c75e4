/*
 * Holds the Mentor settings as private fields that Unity serializes, so they can be set in the
 * editor, with public properties that read and write the same fields at runtime. A new instance
 * keeps the initializer defaults below; Mentor starts from such an instance before Setup, and
 * falls back to one when Setup is given null.
 */
using System;
using System.IO;
using UnityEngine;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// The settings of Mentor analytics, given to <see cref="Mentor.Setup"/> (the game's build settings hold one
    /// for the game and one for the simulator).
    /// </summary>
    [Serializable]
    public class MentorConfig
    {
        /// <summary>
        /// The file name used under Application.persistentDataPath when no cache path is set.
        /// </summary>
        private const string DEFAULT_CACHED_EVENTS_FILE_NAME = "mentorCachedEvents.dat";

        [SerializeField] private string _appId = string.Empty;
        [SerializeField] private string _appSecret = string.Empty;
        [SerializeField] private string _clientVersion = string.Empty;
        [SerializeField] private string _platform = string.Empty;
        [SerializeField] private bool _isDevGame;

        [Tooltip("Where unsent events are kept until they are sent, across restarts; empty for a file in the persistent data path")]
        [SerializeField] private string _cachedEventsFilePath = string.Empty;
        /// <summary>
        /// Mentor.SendEvent keeps at most this many events while no logger exists, dropping the
        /// oldest. With 1000, the 1001st event pushes out the first; with 0, none are kept.
        /// </summary>
        [SerializeField] private int _maxSavedCachedEvents = 1000;

        [Tooltip("Seconds before an unanswered request is given up")]
        [SerializeField] private float _requestTimeOut = 30f;
        [Tooltip("After failed sends the wait doubles, up to 5 s * 2^maxRetryTimeExponent")]
        [SerializeField] private int _maxRetryTimeExponent = 6;

        /// <summary>
        /// Gates Logger.LogInternal; while it is false, those messages are not written.
        /// </summary>
        [SerializeField] private bool _showInternalLogs;
        [SerializeField] private bool _showEventResponse;

        /// <summary>
        /// The application's id at the Mentor service.
        /// </summary>
        public string appId { get { return _appId; } set { _appId = value; } }

        /// <summary>
        /// The key that events and requests are signed with (see <see cref="HMACAuthenticator"/>).
        /// </summary>
        public string appSecret { get { return _appSecret; } set { _appSecret = value; } }

        public string clientVersion { get { return _clientVersion; } set { _clientVersion = value; } }

        public string platform { get { return _platform; } set { _platform = value; } }

        /// <summary>
        /// Development builds send to the staging service.
        /// </summary>
        public bool isDevGame { get { return _isDevGame; } set { _isDevGame = value; } }

        public string cachedEventsFilePath
        {
            get
            {
                // Null or empty counts as unset, so the default path is built again from the
                // persistent data path on every read and is never stored.
                return string.IsNullOrEmpty(_cachedEventsFilePath)
                    ? Path.Combine(Application.persistentDataPath, DEFAULT_CACHED_EVENTS_FILE_NAME)
                    : _cachedEventsFilePath;
            }
            // Stores the raw value; setting it to empty again brings back the default path on the
            // next read.
            set { _cachedEventsFilePath = value; }
        }

        public int maxSavedCachedEvents { get { return _maxSavedCachedEvents; } set { _maxSavedCachedEvents = value; } }

        public float requestTimeOut { get { return _requestTimeOut; } set { _requestTimeOut = value; } }

        public int maxRetryTimeExponent { get { return _maxRetryTimeExponent; } set { _maxRetryTimeExponent = value; } }

        public bool showInternalLogs { get { return _showInternalLogs; } set { _showInternalLogs = value; } }

        public bool showEventResponse { get { return _showEventResponse; } set { _showEventResponse = value; } }
    }
}
