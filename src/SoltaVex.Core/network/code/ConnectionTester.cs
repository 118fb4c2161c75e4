using UnityEngine;
using System.Collections;
using System;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.Services.Debugging;
using Debug = SoltaVex.Services.Debugging.Debug;

namespace SoltaVex.Core
{
    public static class ConnectionTester
    {
        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public static bool isConnected { get; private set; }

        static Task _pollTask;

        public static float pollSeconds = 10f;

        /// <summary>
        /// If true, debug logs will be displayed
        /// </summary>
        public static bool showDebugLogs;

        /// <summary>
        /// Delegate function called when connection status is updated.
        /// </summary>
        /// <param name="isConnected">If set to <c>true</c>, connection is available.</param>
        public delegate void ConnectionStatusUpdate(bool isConnected);


        /// <summary>
        /// Called when the connection status updated.
        /// </summary>
        public static event ConnectionStatusUpdate OnConnectionStatusUpdate;

        /// <summary>
        /// Begin polling the internal connection to the internet
        /// </summary>
        public static void StartConnectionPolling()
        {
            // Prevent overriding the task
            if (_pollTask == null)
            {
                // Start the poll
                _pollTask = new Task(PollConnection(), true);
            }
        }

        /// <summary>
        /// Stops the connection polling.
        /// </summary>
        public static void StopConnectionPolling()
        {
            _pollTask.Stop();
            _pollTask = null;
        }


        static IEnumerator PollConnection()
        {
            while (true)
            {
                var startTime = Time.time;
                LogInternal("Polling Connection...");
                var connectionCheckTask = new Task(RunConnectionCheck(), true);
                while (connectionCheckTask.Running)
                {
                    yield return null;
                }
                LogInternal("isConnected: " + isConnected);
                var secondsToNextPoll = Mathf.Max(0, pollSeconds - (Time.time - startTime));
                if (secondsToNextPoll > 0)
                {
                    yield return new WaitForSeconds(secondsToNextPoll);
                }
            }
        }

        static IEnumerator RunConnectionCheck()
        {
            var html = string.Empty;
            var www = new WWW("https://google.com");
            LogInternal("...Pinging Google");
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                html = www.text;
            }
            else
            {
                LogInternal("Err: " + www.error + "\nText: " + www.text);
            }
            LogInternal(html);
            if (html == string.Empty)
            {
                isConnected = false;
            }
            else if (!html.Contains("schema.org/WebPage"))
            {
                isConnected = false;
            }
            else
            {
                isConnected = true;
            }
            if (OnConnectionStatusUpdate != null)
            {
                OnConnectionStatusUpdate(isConnected);
            }
            yield return null;
        }


        static void LogInternal(string log)
        {
            if (showDebugLogs)
            {
                Debug.Log("[ConnectionTesterInternal] " + log);
            }
        }
    }
}
