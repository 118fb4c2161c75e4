using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.IO;
using System.Threading;

using SoltaVex.Core;
using SoltaVex.Services;
using SoltaVex.Services.Debugging;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.ThirdParty.LitJson;

using Debug = SoltaVex.Services.Debugging.Debug;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// An implementation of <see cref="Logger"/> that
    /// sends events to the Mentor service.
    /// </summary>
    public class MentorLogger : Logger
    {
        /// <summary>
        /// The events endpoint is chosen once in the constructor, from config.isDevGame.
        /// </summary>
        private const string MENTOR_DEV_URL = "https://mentor-stage.example/api/events/";
        private const string MENTOR_PROD_URL = "https://mentor.example/api/events/";
        public const float MIN_SEND_CACHED_WAIT_TIME = 1f;

        /// <summary>
        /// These statics are handed between the main thread and thread-pool workers. Only the
        /// thread that set _saveLocked may touch them until it is cleared.
        /// </summary>
        private static List<Hashtable> _eventsCurrentlySaving = new List<Hashtable>();
        private static List<Hashtable> _newlyLoadedEvents = new List<Hashtable>();
        private static bool _saveLocked = false;

        private int _retryExponent;
        private bool _pendingSave;
        /// <summary>
        /// Never null, so the send loop and the status loop can read isDone before the first batch
        /// is sent.
        /// </summary>
        private MentorRequest _cachedEventsRequest = new MentorRequest("INVALID", null);
        private List<Hashtable> _cachedEvents = new List<Hashtable>();
        private List<Hashtable> _pendingEvents = new List<Hashtable>();
        private string _mentorUrl;

        /// <summary>
        /// Binds serialized types to the executing assembly so that cached data
        /// saved by a different build can still be loaded. Only the types that
        /// make up cached events are accepted.
        ///
        /// For more information: http://answers.unity3d.com/questions/448928/binaryformatter-and-deserialization-compatability.html
        /// </summary>
        public sealed class VersionDeserializationBinder : SerializationBinder 
        {
            public override Type BindToType( string assemblyName, string typeName )
            {
                // Empty names return null, which leaves binding to the formatter's default.
                if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) ) 
                {
                    Type typeToDeserialize = null;
                    string savedAssemblyName = assemblyName;

                    // The running assembly is tried first, so types saved by a different build
                    // still resolve. The saved assembly name is the fallback.
                    assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                    typeToDeserialize = Type.GetType( String.Format( "{0}, {1}", typeName, assemblyName ) );

                    if ( typeToDeserialize == null )
                    {
                        typeToDeserialize = Type.GetType( String.Format( "{0}, {1}", typeName, savedAssemblyName ) );
                    }

                    // A type that does not resolve, or is outside the allowed set, throws.
                    // LoadProcess catches this and the load yields no events.
                    if ( typeToDeserialize == null || !IsCachedEventType( typeToDeserialize ) )
                    {
                        throw new SerializationException( "Unexpected type in cached events: " + typeName );
                    }

                    return typeToDeserialize;
                }

                return null;
             }

            private static bool IsCachedEventType( Type type )
            {
                // Arrays are judged by their element type.
                if ( type.IsArray ) return IsCachedEventType( type.GetElementType() );
                if ( type.IsGenericType )
                {
                    // List<T> is the only generic type accepted, and only when T is itself
                    // accepted. Other generics such as Dictionary are rejected.
                    if ( type.GetGenericTypeDefinition() != typeof( List<> ) ) return false;
                    return IsCachedEventType( type.GetGenericArguments()[0] );
                }
                return type.IsPrimitive || type.IsEnum || type == typeof( object ) || type == typeof( string )
                    || type == typeof( decimal ) || type == typeof( DateTime ) || type == typeof( TimeSpan )
                    || type == typeof( Hashtable ) || type == typeof( ArrayList )
                    || type.Assembly == System.Reflection.Assembly.GetExecutingAssembly();
            }
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <see cref="MentorLogger"/>
        public MentorLogger()
        {
            //Check to make sure all required parameters are set
            if(Mentor.Instance.config.appId == string.Empty)
            {
                Debug.Log("Please set your application ID before sending events. See Mentor.Instance.Setup()");
            }
            else if(Mentor.Instance.config.appSecret == string.Empty)
            {
                Debug.Log("Please set your application secret before sending events. See Mentor.Instance.Setup()");
            }
            else if(Mentor.Instance.config.clientVersion == string.Empty)
            {
                Debug.Log("Please set a client version before sending events. See Mentor.Instance.Setup()");
            }
            else if(Mentor.Instance.config.platform == string.Empty)
            {
                Debug.Log("Please set a platform before sending events. See Mentor.Instance.Setup()");
            }
            else
            {
                // _saveLocked must be set before the load is queued. Otherwise CheckSaveStatus
                // could start a save that truncates the file before it is read, or merge a
                // half-loaded list.
                _mentorUrl = Mentor.Instance.config.isDevGame ? MENTOR_DEV_URL : MENTOR_PROD_URL;
                _saveLocked = true;
                LogInternal("Loading cached events from " + Mentor.Instance.config.cachedEventsFilePath);
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadProcess));
                new Task(SendCachedEventsLoop());
                new Task(EndOfFrameLoop());

                SoltaVex.Core.ConnectionTester.StartConnectionPolling();
            }
        }

        /// <summary>
        /// Marks the cached events to be saved to the disk.
        /// </summary>
        private void SaveCachedEventsToDisk()
        {
            // This only sets a flag. CheckSaveStatus does the write at the end of the frame, so
            // many CacheEvent calls in one frame cost a single save.
            _pendingSave = true;
        }

        /// <summary>
        /// Is called on a separate thread. Used to load the cached events from
        /// the client's disk.
        /// </summary>
        /// <param name="loadState">Represents extra information you want to pass to your 
        /// thread pool.</param>
        private static void LoadProcess(object loadState)
        {
            string path = Mentor.Instance.config.cachedEventsFilePath;
            if(File.Exists(path) == true)
            {
                Stream stream = null;
                try
                {
                    stream = File.Open(path, FileMode.Open);
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    bFormatter.Binder = new MentorLogger.VersionDeserializationBinder();
                    // This replaces the shared list. The main thread merges it once _saveLocked is
                    // cleared.
                    _newlyLoadedEvents = (List<Hashtable>) bFormatter.Deserialize(stream);
                }
                catch(Exception e)
                {
                    Debug.Log("Unable to load cached events: " + e.Message);
                }
                finally
                {
                    if(stream != null) stream.Close();
                }
            }
            // The lock is cleared even when the file is missing or the load failed. If it were
            // not, no save would ever run.
            _saveLocked = false;
        }

        /// <summary>
        /// Is called on a separate thread. Used save the cached events to
        /// the client's disk.
        /// </summary>
        /// <param name="saveInfo">Represents extra information you want to pass to your 
        /// thread pool.</param>
        private static void SaveProcess(object saveInfo)
        {
            Stream stream = null;
            try
            {
                // FileMode.Create truncates, so the file holds exactly the snapshot taken when the
                // save was queued.
                stream = File.Open(Mentor.Instance.config.cachedEventsFilePath, FileMode.Create);
                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new MentorLogger.VersionDeserializationBinder();
                bFormatter.Serialize(stream, _eventsCurrentlySaving);
            }
            catch(Exception e)
            {
                Debug.Log("Unable to save cached events: " + e.Message);
            }
            finally
            {
                try
                {
                    if(stream != null) stream.Close();
                }
                catch(Exception e)
                {
                    Debug.Log("Unable to close cached events file: " + e.Message);
                }
            }
            _eventsCurrentlySaving.Clear();
            // Unlocking comes last, so the main thread never reads the list while it is being
            // serialized.
            _saveLocked = false;
        }

        /// <summary>
        /// A loop that runs at the end of each frame. This is used to make sure threaded operations
        /// apply to the logger after they are done processing. For example, cached Mentor events
        /// loaded on a worker thread need to be added to the list of <see cref="_cachedEvents"/>.
        /// </summary>
        private IEnumerator EndOfFrameLoop()
        {
            while(true)
            {
                yield return new WaitForEndOfFrame();
                CheckSaveStatus();
            }
        }

        /// <summary>
        /// Checks if new events were loaded or saved from the cache and updates the
        /// logger accordingly.
        /// </summary>
        private void CheckSaveStatus()
        {
            // All three steps run only while no worker owns the static lists.
            if(_saveLocked == false)
            {
                if(_eventsCurrentlySaving.Count > 0)
                {
                    //Save is already completed from the threaded process, so we remove from the list.
                    LogInternal("Successfully saved. Events on disc: " + JsonMapper.ToJson(_eventsCurrentlySaving));
                    _eventsCurrentlySaving.Clear();
                }
                if(_newlyLoadedEvents.Count > 0)
                {
                    LogInternal("Events loaded from disc: " + JsonMapper.ToJson(_newlyLoadedEvents));
                    // Loaded events go to the front, ahead of events logged since startup, so
                    // older events are sent first.
                    _cachedEvents.InsertRange(0, _newlyLoadedEvents);
                    _newlyLoadedEvents.Clear();
                }
                if(_pendingSave == true)
                {
                    //Creating a new list as current saving list of events to preserve the thread callback.
                    _pendingSave = false;
                    // Locking before queuing stops the next frame from queuing a second save on
                    // top of this one.
                    _saveLocked = true;
                    // The worker serializes this copy, so _cachedEvents can keep changing on the
                    // main thread meanwhile.
                    _eventsCurrentlySaving.AddRange(_cachedEvents);
                    ThreadPool.QueueUserWorkItem(new WaitCallback(SaveProcess));
                    LogInternal("Saving cached events to disc at " + Mentor.Instance.config.cachedEventsFilePath);
                }
            }
        }

        /// <summary>
        /// The callback for the result of the UnityWebRequest.
        /// </summary>
        /// <param name="response">The reponse of the web request as a string.</param>
        /// <param name="responseStatus">Whether or not the web request had a system error.
        /// This will return relevant response codes (5xx, 4xx), as well as a status of Success.</param>
        /// <param name="data">The event data that was attempted to be logged.</param>
        /// <param name="error">A string containing any errors on the web request.</param>
        private void OnRequestResponse(string response, WebRequestStatus responseStatus, Hashtable data, string error)
        {
            string dataString = JsonMapper.ToJson(data);
            // When the server reports an auth or success failure, the batch is dropped rather than
            // requeued, and the backoff resets.
            if(AuthOrSuccessFailed(response))
            {
                _retryExponent = 0;
                LogInternal("Auth/Success failed on data: " + dataString);
                //no events to remove since we cleared them before the request
            }
            else
            {
                if(string.IsNullOrEmpty(error) && responseStatus == WebRequestStatus.Success)
                {
                    LogInternal("Received Mentor Response without Http/system error. Response: " + response);
                    _retryExponent = 0;
                }
                else
                {
                    // Each failure raises the exponent by one, capped at maxRetryTimeExponent.
                    // After three failures, for example, RetryTime waits 5 * 2^3 = 40 s.
                    _retryExponent = Mathf.Min(++_retryExponent, Mentor.Instance.config.maxRetryTimeExponent);
                    //Put the events back into cachedEvents to retry later
                    _cachedEvents.InsertRange(0, _pendingEvents);
                }

                if(error == null) error = "N/A";
                
                LogInternal("Received Mentor Response Code " 
                            + responseStatus 
                            + " with " + Environment.NewLine 
                            + "error: " + error
                            + Environment.NewLine
                            + "text: " + response
                            + Environment.NewLine
                            + "data: " + dataString);
            }

            // The pending batch is cleared on every path; it has been either requeued or dropped.
            _pendingEvents.Clear();
        }

        /// <summary>
        /// checks if auth or success failed on the response.
        /// </summary>
        private bool AuthOrSuccessFailed(string response)
        {
            if(!string.IsNullOrEmpty(response))
            {
                Hashtable responseData = null;
                try
                {
                    responseData = JsonMapper.ToObject<Hashtable>(response);
                }
                catch(Exception)
                {
                    // A body that is not JSON is not counted as an auth failure, so the error and
                    // status decide instead.
                    return false;
                }
                // This is a failure only when both keys are present and at least one of them is
                // false.
                if(responseData != null && responseData.ContainsKey("authentication") && responseData.ContainsKey("success"))
                {
                    if(!bool.Parse(responseData["authentication"].ToString())
                        || !bool.Parse(responseData["success"].ToString()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <inheritdoc />
        public override void LogEvent(MentorEvent mentorEvent)
        {
            // Convert <see cref="MentorEvent"/> to Hashtable, then add
            // the result to the event buffer (starts sending if 
            // sufficient events have been buffered).
            CacheEvent(GetEventData(mentorEvent));
        }

        /// <inheritdoc />
        public override void LogBatchEvents(List<MentorEvent> mentorEvents)
        {
            // Convert <see cref="MentorEvent"/>s to Hashtables, then add
            // the results to the event buffer (starts sending if 
            // sufficient events have been buffered).
            for(int i=0; i < mentorEvents.Count; ++i)
            {
                CacheEvent(GetEventData(mentorEvents[i]));
            }
        }

        /// <summary>
        /// Adds an event to the cache list on the logger.
        /// </summary>
        /// <param name="eventData">The event as a <see cref="Hashtable"/>.</param>
        private void CacheEvent(Hashtable eventData)
        {
            _cachedEvents.Add(eventData);
            SaveCachedEventsToDisk();
        }

        /// <summary>
        /// Creates a batch request data <see cref="Hashtable"/> from given events.
        /// </summary>
        /// <param name="mentorEventDatas">The events to be sent in the batch.</param>
        /// <returns>The 'batchdata' <see cref="Hashtable"/> created to be sent to Mentor.</returns>
        private Hashtable CreateBatchDataFromEvents(List<Hashtable> mentorEventDatas)
        {
            List<Hashtable> stringEvents = new List<Hashtable>();

            for(int i = 0; i < mentorEventDatas.Count; ++i)
            {
                Hashtable converting = mentorEventDatas[i];
                Hashtable stringEvent = new Hashtable();

                // Events that already have a signature, such as ones requeued after a failed send,
                // are not signed again.
                if(converting["signature"] == null)
                {
                    HMACAuthenticator.SignData(converting, Mentor.Instance.config.appSecret);
                }
                
                //This will always be three levels deep. It is the event's hashtable broken down.
                //Ex: Game Event
                //    eventType: Game,
                //    eventName: Score,
                //    params: { System.Collections.Generic.List, Also convert these to Hashtable 
                //              {
                //                key: playerLevel,
                //                value: 10,                         
                //              },  
                foreach(string key in converting.Keys)
                {
                    // Every value sent is a string. Nested collections become JSON, bools become
                    // "1"/"0", and everything else uses ToString.
                    if(converting[key] is System.Collections.IDictionary ||
                        converting[key] is System.Collections.IList)
                    {
                        stringEvent[key] = JsonMapper.ToJson(converting[key]);
                    }
                    else if(converting[key] is bool)
                    {
                        stringEvent[key] = ((bool)converting[key] ? "1" : "0");
                    }
                    else
                    {
                        stringEvent[key] = converting[key].ToString();
                    }
                }

                stringEvents.Add(stringEvent);
            }

            //The hashtable for the outer request.
            Hashtable eventData = new Hashtable();
            eventData["events"] = stringEvents;
            eventData["appId"] = Mentor.Instance.config.appId;
            eventData["platform"] = Mentor.Instance.config.platform;
            eventData["appVersion"] = Mentor.Instance.config.clientVersion;

            string timestamp = TimeUtils.GetUnixTimeStampInMilliseconds().ToString();
            // The millisecond timestamp is split into seconds and a three-digit remainder. For
            // example, "1700000000123" gives timestamp "1700000000" and milliseconds "123".
            string milliseconds = timestamp.Substring(timestamp.Length - 3, 3);
            timestamp = timestamp.Substring(0, timestamp.Length - 3);
            eventData["timestamp"] = timestamp;
            eventData["milliseconds"] = milliseconds;
            return eventData;
        }

        /// <summary>
        /// A check loop that kicks off a send of the cached events if there
        /// are events cached.
        /// </summary>
        private IEnumerator SendCachedEventsLoop()
        {
            if(Mentor.Instance.config.showInternalLogs)
            {
                new Task(StatusCheckLoop());
            }

            while(true)
            {
                // Requiring isDone keeps only one batch in flight at a time.
                if(ConnectionTester.isConnected && deferSendingEvents == false
                   && _cachedEvents != null && _cachedEvents.Count > 0 && _cachedEventsRequest.isDone)
                {
                    float time = RetryTime();
                    LogInternal("Sending Loop - Events found, waiting " + time + " seconds before sending request");
                    // The wait comes before the batch is taken, so events logged during the wait
                    // can join it, up to the cap.
                    yield return new WaitForSeconds(time);

                    //<= for batching events
                    int numEvents = Mathf.Min(_cachedEvents.Count, 100);

                    List<Hashtable> eventsToSend = _cachedEvents.GetRange(0, numEvents);

                    LogInternal("Sending Loop - Event group created: " + JsonMapper.ToJson(eventsToSend));

                    for(int i = 0; i < numEvents; ++i)
                    {
                        //Update timestamp before sending.
                        BeforeSendEventData(eventsToSend[i]);
                    }

                    //We need to keep this in case of failure to retry after a delay
                    _pendingEvents.AddRange(eventsToSend);

                    _cachedEvents.RemoveRange(0, numEvents);
                    //ensure we don't have more than maxSavedCachedEvents events stored. Remove the extras
                    int maxEvents = Mentor.Instance.config.maxSavedCachedEvents;
                    // The trim drops the oldest events, from the front. With maxSavedCachedEvents
                    // 500 and 620 left, the first 120 are removed. The batch just taken is not
                    // counted.
                    if(_cachedEvents.Count > maxEvents)
                    {
                        _cachedEvents.RemoveRange(0, _cachedEvents.Count - maxEvents);
                    }

                    //We pause the sending of events until the current send is complete
                    //which will kick off again as long as there are events to send
                    yield return new Task(SendCachedEventsLoop(eventsToSend));
                    // This persists the cache after the batch was removed and any trimming was
                    // done.
                    SaveCachedEventsToDisk();
                }
                yield return null;
            }
        }

        private float RetryTime()
        {
            // The base wait is 5 s, and each exponent step doubles it: 1 gives 10 s, 2 gives 20 s.
            if(_retryExponent > 0) return Mathf.Pow(2, (float)_retryExponent) * 5f;
            else return 5f;
        }

        /// <summary>
        /// Periodically logs the connection state, whether events are cached and
        /// whether the request is available.
        /// </summary>
        private IEnumerator StatusCheckLoop()
        {
            WaitForSeconds wait = new WaitForSeconds(2);
            while(true)
            {
                LogInternal("Connected: " + ConnectionTester.isConnected
                            + "\nHas cached events: " + (_cachedEvents != null && _cachedEvents.Count > 0)
                            + "\nRequest Available: " + _cachedEventsRequest.isDone);
                yield return wait;
            }
        }

        /// <summary>
        /// Cached event send loop that makes a request to send cached events.
        /// </summary>
        private IEnumerator SendCachedEventsLoop(List<Hashtable> mentorEventDatas)
        {
            Hashtable batchData = CreateBatchDataFromEvents(mentorEventDatas);
            //create a request instance
            _cachedEventsRequest = new MentorRequest(_mentorUrl + "logBatchEvent/", batchData);
            _cachedEventsRequest.onResponseCallback = OnRequestResponse;

            LogInternal("Sending Loop - Sending to endpoint: " + _mentorUrl + "logBatchEvent/");
            //the request's Send method has a return type of IEnumerator
            yield return new Task(_cachedEventsRequest.Send());
        }

        /// <summary>
        /// Converts the <see cref="MentorEvent"/> to an event
        /// <see cref="Hashtable"/>, adding data that is common to all events using the 
        /// provided <see cref="MentorConfig"/> and current 
        /// <see cref="TimeUtils.GetUnixTimeStamp"/>.
        /// </summary>
        /// <param name="mentorEvent">The event to convert.</param>
        /// <returns>The Hashtable version of the Mentor Event</returns>
        private Hashtable GetEventData(MentorEvent mentorEvent)
        {
            // The config values and the timestamp overwrite any same-named keys that the event
            // itself supplied.
            Hashtable eventData = mentorEvent.GetEventData();
            eventData["appId"] = Mentor.Instance.config.appId;
            eventData["platform"] = Mentor.Instance.config.platform;
            eventData["appVersion"] = Mentor.Instance.config.clientVersion;

            //0:00 am UTC 1 Jan 1970 (Unix time) in milliseconds added to current time.
            string timestamp = TimeUtils.GetUnixTimeStampInMilliseconds().ToString();
            string milliseconds = timestamp.Substring(timestamp.Length - 3, 3);
            timestamp = timestamp.Substring(0, timestamp.Length - 3);
            eventData["timestamp"] = timestamp;
            eventData["milliseconds"] = milliseconds;
            return eventData;

        }
    }
}
