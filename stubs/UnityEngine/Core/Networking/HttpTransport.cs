// Stand-in for the player's HTTP stack (UnityEngine.Networking): sends a request through HttpClient, to loopback or mapped hosts only.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal static class HttpTransport
    {
        internal sealed class Result
        {
            public long responseCode;
            public byte[] data = new byte[0];
            // null on success; "404 Not Found" for an HTTP error; words for a failure to connect.
            public string error;
        }

        /// <summary>
        /// Every request here gives up after 100 seconds and ends with "Request timeout", unlike
        /// Unity's UnityWebRequest, which has no time limit unless its timeout is set.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        public static async Task<Result> Send(string method, string url, byte[] body, string contentType, IDictionary<string, string> headers, CancellationToken cancel)
        {
            Result result = new Result();
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                result.error = "Malformed URL";
                return result;
            }
            if (uri.IsFile)
            {
                return ReadFile(uri.LocalPath, result);
            }
            // A host that is neither mapped nor loopback gets "Cannot resolve destination host"
            // and is never contacted, unlike Unity, which sends the request to any host.
            Uri target = NetworkHostMap.Resolve(uri);
            if (target == null)
            {
                result.error = "Cannot resolve destination host";
                return result;
            }
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), target))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType ?? "application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> header in headers)
                        {
                            if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(header.Key);
                                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = await _client.SendAsync(request, cancel).ConfigureAwait(false))
                    {
                        result.responseCode = (long)response.StatusCode;
                        result.data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (result.responseCode >= 400)
                        {
                            result.error = result.responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested)
            {
                result.error = "Request aborted";
            }
            catch (OperationCanceledException)
            {
                result.error = "Request timeout";
            }
            catch (HttpRequestException e)
            {
                result.error = "Cannot connect to destination host (" + e.Message + ")";
            }
            return result;
        }

        // A file:// URL reads the file (a bundle folder reads as its packed JSON).
        private static Result ReadFile(string path, Result result)
        {
            if (System.IO.Directory.Exists(path))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(path);
                result.data = bundle._store.Pack();
                bundle.Unload(false);
            }
            else if (System.IO.File.Exists(path))
            {
                result.data = System.IO.File.ReadAllBytes(path);
            }
            else
            {
                result.error = "Cannot open file " + path;
            }
            return result;
        }
    }
}
