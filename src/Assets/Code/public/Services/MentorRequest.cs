/*
 * Sends one event payload as a signed form POST from a coroutine and reports the result through a
 * callback. Send flattens the stored Hashtable with FormatData, signs the flattened copy with the
 * configured app secret, posts each entry as a form field, then polls each frame until the request
 * finishes, errors or passes the configured timeout. Set onResponseCallback before starting Send.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;

using SoltaVex.Core;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.Services;
using SoltaVex.Services.Debugging;

using Debug = SoltaVex.Services.Debugging.Debug;

namespace SoltaVex.Services.Mentor
{
    public class MentorRequest
    {
        private string _url;
        private Hashtable _eventData;

        public MentorRequest(string url, Hashtable eventData)
        {
            _url = url;
            _eventData = eventData;
            // Starts true so an unsent request reads as not in progress; Send sets it false on
            // entry and back to true on both exit paths.
            isDone = true;
        }

        /// <summary>
        /// Callback on the response of the web request.
        /// </summary>
        /// <remarks>
        /// The response is called regardless of if the web request errors out.
        /// </remarks>
        public Action<string, WebRequestStatus, Hashtable, string> onResponseCallback
        {
            // The getter is private, so outside code can assign the callback but only this class
            // can invoke it.
            private get;
            set;
        }

        public bool isDone
        {
            get;
            private set;
        }

        /// <summary>
        /// Sends the <see cref="MentorRequest"/>.
        /// </summary>
        public IEnumerator Send()
        {
            isDone = false;
            Hashtable formattedData = FormatData(_eventData.Keys);
            // SignData hashes the table it is given and then writes the result into it under
            // "signature", so the signature is posted as one more form field.
            SoltaVex.Services.Mentor.HMACAuthenticator.SignData(formattedData, Mentor.Instance.config.appSecret);
            WWWForm form = new WWWForm();
            foreach (string key in formattedData.Keys)
            {
                form.AddField(key, formattedData[key].ToString());
            }

            UnityWebRequest webRequest = UnityWebRequest.Post(_url, form);
            // The deadline is fixed in UTC before sending and is checked only once per frame
            // inside the loop.
            DateTime timeOut = System.DateTime.UtcNow.AddSeconds(Mentor.Instance.config.requestTimeOut);
            webRequest.Send();

            while(!webRequest.isError && !webRequest.isDone)
            {
                //send timeout
                if (System.DateTime.UtcNow > timeOut)
                {
                    webRequest.Abort();
                    //Log Send Failure
                    TimeOutLog();
                    if(onResponseCallback != null)
                    {
                        // A timeout reports an empty body, WebRequestStatus.Unsent and the
                        // original, unformatted event data instead of a server reply.
                        onResponseCallback(string.Empty, WebRequestStatus.Unsent, _eventData, "Request Timed Out");
                    }
                    isDone = true;
                    yield break;
                }
                yield return null;
            }
            //Log Send (Success/Error)
            ResponseLogs(webRequest);
            if(onResponseCallback != null)
            {
                onResponseCallback(webRequest.downloadHandler.text, webRequest.GetResponseCategory(), _eventData, webRequest.error);
            }
            isDone = true;
        }

        /// <summary>
        /// Builds a new table of string values: a List&lt;Hashtable&gt; or a Hashtable becomes its
        /// JSON text, a bool becomes "1" or "0", and anything else uses ToString, so {"paid": true,
        /// "level": 3} gives {"paid": "1", "level": "3"}.
        /// </summary>
        private Hashtable FormatData(ICollection keys)
        {
            Hashtable formattedData = new Hashtable();
            foreach (string key in _eventData.Keys)
            {
                //Only one level of recursion for lists or hashtables.
                //Each Generic List<Hashtable> should be converted to like:
                //"dataList":"[{\"first\":\"itFirst\",\"second\":\"itSecond\"},{\"first\":\"itFirst2\",\"second\":\"itSecond2\"}]"
                if(_eventData[key] is System.Collections.Generic.List<Hashtable>)
                {
                    System.Collections.Generic.List<Hashtable> hashtableList = _eventData[key] as System.Collections.Generic.List<Hashtable>;
                    Hashtable[] collection = new Hashtable[hashtableList.Count];
                    for(int i = 0; i < hashtableList.Count; i++)
                    {
                        collection[i] = hashtableList[i];
                    }

                    formattedData[key] = JsonMapper.ToJson(collection);
                }
                else if(_eventData[key] is Hashtable)
                {
                    formattedData[key] = JsonMapper.ToJson(_eventData[key]);
                }
                else if(_eventData[key] is bool)
                {
                    formattedData[key] = ((bool)_eventData[key] ? "1" : "0");
                }
                else
                {
                    formattedData[key] = _eventData[key].ToString();
                }
            }

            // An incoming signature is dropped so the new one is computed over the event data
            // alone; otherwise the old value would be part of the hashed query string.
            if(formattedData.ContainsKey("signature"))
            {
                formattedData.Remove("signature");
            }
                        
            return formattedData; 
        }

        private void TimeOutLog()
        {
            if(Mentor.Instance.config.showEventResponse)
            {
                Debug.LogWarning("[MentorRequest] response error: Request Timed Out");
            }
        }

        /// <summary>
        /// Logs only when showEventResponse is on; a body that fails to parse as JSON is caught and
        /// logged, so it does not stop Send.
        /// </summary>
        private void ResponseLogs(UnityWebRequest response)
        {
            if(Mentor.Instance.config.showEventResponse)
            {
                if(!string.IsNullOrEmpty(response.error))
                {
                    Debug.LogWarning("[MentorRequest] response error: " + response.error);
                }
                else
                {
                    try
                    {
                        Hashtable jsonResponse = JsonMapper.ToObject<Hashtable>(response.downloadHandler.text);
                        // A missing "event" key reads as null from the Hashtable, so payloads
                        // without it are logged as BatchEvent.
                        string eventValue = _eventData["event"] != null ? _eventData["event"].ToString() : "BatchEvent";
                        Debug.Log("Event: " + eventValue + ", auth: " + jsonResponse["authentication"] + ", success: " + jsonResponse["success"]);
                    }
                    catch (Exception ex)
                    {
                        Debug.Log("Exception caught while parsing Mentor response: " + ex.Message);
                    }
                }
            }
        }
    }
}
