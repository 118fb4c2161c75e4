// Stand-in for Unity's Caching (UnityEngine): which bundle downloads (by URL and version) are already cached.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Caching
    {
        private static readonly HashSet<string> _cached = new HashSet<string>();

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            lock (_cached)
            {
                return _cached.Contains(Key(url, hash));
            }
        }

        internal static void MarkCached(string url, Hash128 hash)
        {
            lock (_cached)
            {
                _cached.Add(Key(url, hash));
            }
        }

        private static string Key(string url, Hash128 hash)
        {
            return url + "#" + hash;
        }
    }
}
