// Stand-in for Unity's WWW (UnityEngine): reads a local file or bundle folder (a path or file:// URL) or fetches over HTTP.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _isDone;
        private string _error;
        private byte[] _bytes = new byte[0];
        private string _localPath;
        private AssetBundle _assetBundle;
        private Hash128? _cacheHash;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, null)
        {
        }

        private WWW(string url, byte[] postData, Hash128? cacheHash)
        {
            this.url = url;
            _cacheHash = cacheHash;
            string path = LocalPath(url);
            if (path != null)
            {
                // A local read finishes inside the constructor, so isDone is already true when it
                // returns; Unity's WWW reports completion on a later frame instead.
                ReadLocal(path);
                return;
            }
            HttpTransport.Send(postData == null ? "GET" : "POST", url, postData, null, null, _cancel.Token).ContinueWith(task =>
            {
                HttpTransport.Result result = task.IsFaulted ? new HttpTransport.Result { error = task.Exception.GetBaseException().Message } : task.Result;
                _bytes = result.data ?? new byte[0];
                _error = result.error;
                if (_error == null && _cacheHash.HasValue)
                {
                    Caching.MarkCached(url, _cacheHash.Value);
                }
                // The continuation sets this as soon as the request ends, on whatever thread runs
                // it, rather than at a frame boundary as in Unity.
                _isDone = true;
            });
        }

        // Like new WWW(url); a download that succeeds is remembered as cached for that version.
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, null, hash);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _isDone; }
        }

        public override bool keepWaiting
        {
            get { return !_isDone; }
        }

        public string error
        {
            get { return _isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return _isDone ? _bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        // The bundle at the local path (a folder or a file), or the bundle in the downloaded bytes.
        public AssetBundle assetBundle
        {
            get
            {
                if (_assetBundle == null && _isDone && _error == null)
                {
                    _assetBundle = _localPath != null ? AssetBundle.LoadFromFile(_localPath) : AssetBundle.LoadFromMemory(_bytes);
                }
                return _assetBundle;
            }
        }

        // Escapes as Unity does: spaces as '+', other reserved characters as %xx in lower case.
        public static string EscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            return Regex.Replace(WebUtility.UrlEncode(s), "%[0-9A-F]{2}", m => m.Value.ToLowerInvariant());
        }

        public void Dispose()
        {
            if (!_isDone)
            {
                _cancel.Cancel();
            }
        }

        private void ReadLocal(string path)
        {
            _localPath = path;
            if (Directory.Exists(path))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(path);
                _assetBundle = bundle;
                _bytes = bundle == null ? new byte[0] : bundle._store.Pack();
            }
            else if (File.Exists(path))
            {
                _bytes = File.ReadAllBytes(path);
            }
            else
            {
                _error = "Couldn't open file " + path;
            }
            if (_error == null && _cacheHash.HasValue)
            {
                Caching.MarkCached(url, _cacheHash.Value);
            }
            _isDone = true;
        }

        // A file:// URL or a plain path names a local file; anything with another scheme goes over the network.
        private static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(url).LocalPath;
            }
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                return null;
            }
            return url;
        }
    }
}
