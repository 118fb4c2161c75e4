// Stand-in for the player's network access (UnityEngine.Networking): a host the game names can be pointed at a loopback address;
// other hosts off this machine are not reached.
using System;
using System.Collections.Generic;
using System.Net;

namespace UnityEngine.Networking
{
    public static class NetworkHostMap
    {
        private static readonly Dictionary<string, string> _map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static bool _loaded;

        // Sends requests for host (a name, or name:port) to target ("127.0.0.1:port"). UNITY_HOST_MAP="host=127.0.0.1:port,..." does the same.
        public static void Map(string host, string target)
        {
            lock (_map)
            {
                LoadSetting();
                _map[host] = target;
            }
        }

        public static void Clear()
        {
            lock (_map)
            {
                _map.Clear();
                _loaded = true;
            }
        }

        // The address a request really goes to; null when it would leave this machine.
        internal static Uri Resolve(Uri uri)
        {
            string target;
            lock (_map)
            {
                LoadSetting();
                if (!_map.TryGetValue(uri.Host + ":" + uri.Port, out target))
                {
                    _map.TryGetValue(uri.Host, out target);
                }
            }
            if (target != null)
            {
                UriBuilder builder = new UriBuilder(uri);
                Uri mapped = new Uri(uri.Scheme + "://" + target);
                builder.Host = mapped.Host;
                builder.Port = mapped.IsDefaultPort && target.IndexOf(':') < 0 ? uri.Port : mapped.Port;
                if (IsLoopback(mapped.Host))
                {
                    // Here a mapped loopback target is always reached over plain http, and an
                    // https default port of 443 becomes 80, whereas Unity keeps the https scheme
                    // of the URL.
                    builder.Scheme = "http";
                    if (uri.Scheme == "https" && builder.Port == 443)
                    {
                        builder.Port = 80;
                    }
                }
                return builder.Uri;
            }
            return IsLoopback(uri.Host) ? uri : null;
        }

        private static bool IsLoopback(string host)
        {
            IPAddress address;
            return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || (IPAddress.TryParse(host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address));
        }

        private static void LoadSetting()
        {
            if (_loaded)
            {
                return;
            }
            _loaded = true;
            string setting = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            if (string.IsNullOrEmpty(setting))
            {
                return;
            }
            foreach (string pair in setting.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                {
                    _map[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1).Trim();
                }
            }
        }
    }
}
