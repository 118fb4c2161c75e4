// Stand-in for Unity's AssetBundle (UnityEngine): a folder (or packed JSON file) of JSON assets, loaded by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private static readonly List<AssetBundle> _loaded = new List<AssetBundle>();

        internal AssetStore _store;

        internal AssetBundle()
        {
        }

        private static AssetBundle Register(AssetStore store, string bundleName)
        {
            if (store == null)
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle._store = store;
            bundle.name = bundleName;
            // A second load of the same folder or file is registered as another bundle, unlike
            // Unity, which logs an error and returns null while a bundle with the same files is
            // still loaded.
            lock (_loaded)
            {
                _loaded.Add(bundle);
            }
            return bundle;
        }

        #region Loading bundles

        // A folder of JSON assets, or one JSON file (a packed bundle or a single asset).
        public static AssetBundle LoadFromFile(string path)
        {
            string bundleName = Path.GetFileName(path.TrimEnd('/', '\\'));
            if (Directory.Exists(path))
            {
                return Register(AssetStore.FromDirectories(bundleName, new[] { path }), bundleName);
            }
            // A path that does not exist is retried with ".json" appended; Unity opens only the
            // exact path given.
            string file = File.Exists(path) ? path : (File.Exists(path + ".json") ? path + ".json" : null);
            if (file == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Register(AssetStore.FromFile(Path.GetFileNameWithoutExtension(bundleName), file), Path.GetFileNameWithoutExtension(bundleName));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request._assetBundle = LoadFromFile(path);
            // The request is already complete when it is returned, with no frame passing, unlike
            // Unity, which loads the bundle in the background.
            request.Complete();
            return request;
        }

        // The bytes of a packed bundle (UTF-8 JSON), as WWW.bytes gives them.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            JToken json;
            try
            {
                json = JToken.Parse(Encoding.UTF8.GetString(binary));
            }
            catch (JsonException e)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory': " + e.Message);
                return null;
            }
            JObject packed = json as JObject;
            string bundleName = packed != null && packed["bundle"] != null ? (string)packed["bundle"] : "Memory";
            return Register(AssetStore.FromJson(bundleName, json, bundleName), bundleName);
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request._assetBundle = LoadFromMemory(binary);
            request.Complete();
            return request;
        }

        internal static Object LoadFromLoadedBundles(string assetName, Type type, AssetStore except)
        {
            AssetBundle[] bundles;
            lock (_loaded)
            {
                bundles = _loaded.ToArray();
            }
            foreach (AssetBundle bundle in bundles)
            {
                if (bundle._store != except)
                {
                    Object found = bundle._store.Load(assetName, type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            AssetBundle[] bundles;
            lock (_loaded)
            {
                bundles = _loaded.ToArray();
            }
            foreach (AssetBundle bundle in bundles)
            {
                bundle.Unload(unloadAllObjects);
            }
        }

        #endregion

        #region Loading assets

        public bool Contains(string name)
        {
            return _store.Find(name).Count > 0;
        }

        // Like Unity, the asset paths in lower case.
        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach (AssetStore.Entry entry in _store.entries)
            {
                names.Add(entry.path.ToLowerInvariant());
            }
            return names.ToArray();
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            if (_store == null)
            {
                Debug.LogError("This AssetBundle has been unloaded.");
                return null;
            }
            return _store.Load(name, type);
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            Object asset = LoadAsset(name, type);
            request._allAssets = asset == null ? new Object[0] : new[] { asset };
            request.Complete();
            return request;
        }

        // Every asset the bundle can build (each asset file names its class with "$type", or is a prefab).
        public Object[] LoadAllAssets()
        {
            return _store == null ? new Object[0] : _store.LoadAll(typeof(Object)).ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request._allAssets = LoadAllAssets();
            request.Complete();
            return request;
        }

        // Forgets the bundle; with true also destroys what was loaded from it.
        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (_loaded)
            {
                _loaded.Remove(this);
            }
            if (_store != null && unloadAllLoadedObjects)
            {
                _store.Unload(true);
            }
            // Only the store is dropped: the bundle object itself is not destroyed and still
            // compares non-null, unlike Unity, where an unloaded bundle is destroyed. Later
            // LoadAsset calls here log an error and give null.
            _store = null;
        }

        #endregion
    }
}
