// Stand-in for Unity's Resources (UnityEngine): loads the JSON assets under every folder named "Resources" below Application.dataPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static AssetStore _store;
        private static string _storeRoot;

        private static AssetStore store
        {
            get
            {
                string root = Application.dataPath;
                if (_store == null || _storeRoot != root)
                {
                    _storeRoot = root;
                    _store = AssetStore.FromDirectories("Resources", ResourceFolders(root));
                }
                return _store;
            }
        }

        private static List<string> ResourceFolders(string root)
        {
            List<string> folders = new List<string>();
            if (!Directory.Exists(root))
            {
                return folders;
            }
            foreach (string folder in Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories))
            {
                if (Path.GetFileName(folder) == "Resources")
                {
                    folders.Add(folder);
                }
            }
            folders.Sort(StringComparer.Ordinal);
            return folders;
        }

        // The asset at this path inside a Resources folder ("Data/Settings/LootSettings"; "Name.asset" works too).
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return store.Load(path, systemTypeInstance);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Unity loads in the background, but this stub loads the asset before returning and
            // hands back a request that is already done.
            ResourceRequest request = new ResourceRequest();
            request._asset = Load(path, type);
            request.Complete();
            return request;
        }

        // Every asset of the type in this folder of the Resources folders and below it.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = (path ?? string.Empty).Replace('\\', '/').Trim('/').ToLowerInvariant();
            List<T> result = new List<T>();
            foreach (AssetStore.Entry entry in store.entries)
            {
                string entryPath = entry.path.ToLowerInvariant();
                if (prefix.Length > 0 && !entryPath.StartsWith(prefix + "/"))
                {
                    continue;
                }
                T loaded = AssetLoader.Load(store, entry, typeof(T)) as T;
                if (loaded != null)
                {
                    result.Add(loaded);
                }
            }
            return result.ToArray();
        }

        // Nothing is held that is not used.
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        internal static void ClearCache()
        {
            _store = null;
            _storeRoot = null;
        }
    }
}
