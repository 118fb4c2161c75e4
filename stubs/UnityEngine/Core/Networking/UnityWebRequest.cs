// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking): real HTTP through HttpClient, to this machine or mapped hosts only.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private byte[] _body;
        private string _contentType;
        private volatile bool _isDone;
        private volatile string _error;
        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request._body = formData.data;
            request._contentType = "application/x-www-form-urlencoded";
            return request;
        }

        public string url { get; set; }

        public string method { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public long responseCode { get; private set; }

        public bool isDone
        {
            get { return _isDone; }
        }

        // True when the request failed: no connection, aborted, or an HTTP error status (the error then starts with its code).
        public bool isError
        {
            get { return _error != null; }
        }

        public string error
        {
            get { return _error; }
        }

        // Starts the request; the answer arrives on another thread, and the operation completes on the frame loop's thread.
        public UnityWebRequestAsyncOperation Send()
        {
            if (_operation != null)
            {
                return _operation;
            }
            _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            UnityWebRequestAsyncOperation operation = _operation;
            HttpTransport.Send(method, url, _body, _contentType, null, _cancel.Token).ContinueWith(task =>
            {
                HttpTransport.Result result = task.IsFaulted ? new HttpTransport.Result { error = task.Exception.GetBaseException().Message } : task.Result;
                if (_isDone)
                {
                    return;
                }
                responseCode = result.responseCode;
                if (downloadHandler != null)
                {
                    downloadHandler._data = result.data;
                }
                _error = result.error;
                _isDone = true;
                EngineLoop.QueueOnMainThread(operation.Complete);
            });
            return operation;
        }

        public void Abort()
        {
            if (_isDone)
            {
                return;
            }
            _cancel.Cancel();
            _error = "Request aborted";
            _isDone = true;
            if (_operation != null)
            {
                EngineLoop.QueueOnMainThread(_operation.Complete);
            }
        }

        // Unity aborts a request that is disposed of before its answer.
        public void Dispose()
        {
            Abort();
        }
    }
}
