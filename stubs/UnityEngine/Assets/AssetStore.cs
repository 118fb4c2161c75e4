// Stand-in for Unity's asset storage (UnityEngine): the JSON asset files of one bundle or of the Resources folders, and what was loaded from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal sealed class AssetStore
    {
        internal sealed class Entry
        {
            // The path inside the store without ".json", with '/' separators (e.g. "Data/CoreSettings.asset").
            public string path;
            public string file;
            public JToken inline;
            public Object loaded;

            public string fileName
            {
                get
                {
                    int slash = path.LastIndexOf('/');
                    return slash < 0 ? path : path.Substring(slash + 1);
                }
            }

            // The file name without its asset extension: the asset's name.
            public string assetName
            {
                get
                {
                    string n = fileName;
                    int dot = n.LastIndexOf('.');
                    return dot > 0 ? n.Substring(0, dot) : n;
                }
            }

            public string pathWithoutExtension
            {
                get
                {
                    int dot = path.LastIndexOf('.');
                    int slash = path.LastIndexOf('/');
                    return dot > slash + 1 ? path.Substring(0, dot) : path;
                }
            }

            public JToken Read()
            {
                if (inline != null)
                {
                    return inline;
                }
                try
                {
                    return JToken.Parse(File.ReadAllText(file));
                }
                catch (Exception e) when (e is IOException || e is JsonException)
                {
                    Debug.LogError("Asset '" + path + "' could not be read from " + file + ": " + e.Message);
                    return null;
                }
            }
        }

        private readonly List<Entry> _entries = new List<Entry>();

        public readonly string name;

        private AssetStore(string name)
        {
            this.name = name;
        }

        public IList<Entry> entries
        {
            get { return _entries; }
        }

        // Every *.json file under the folders, by its path relative to its folder.
        public static AssetStore FromDirectories(string name, IEnumerable<string> directories)
        {
            AssetStore store = new AssetStore(name);
            foreach (string directory in directories)
            {
                List<string> files = new List<string>(Directory.GetFiles(directory, "*.json", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string relative = Path.GetRelativePath(directory, file).Replace('\\', '/');
                    store._entries.Add(new Entry { path = relative.Substring(0, relative.Length - ".json".Length), file = file });
                }
            }
            return store;
        }

        // One file holding a single asset (or a packed bundle: {"assets": {"<path>": <asset>, ...}}).
        public static AssetStore FromFile(string name, string file)
        {
            JToken json;
            try
            {
                json = JToken.Parse(File.ReadAllText(file));
            }
            catch (JsonException e)
            {
                Debug.LogError("Asset bundle file " + file + " is not JSON: " + e.Message);
                return null;
            }
            return FromJson(name, json, Path.GetFileNameWithoutExtension(file));
        }

        public static AssetStore FromJson(string name, JToken json, string singleAssetName)
        {
            AssetStore store = new AssetStore(name);
            JObject packed = json as JObject;
            if (packed != null && packed["assets"] is JObject assets && packed["$type"] == null)
            {
                foreach (KeyValuePair<string, JToken> pair in assets)
                {
                    store._entries.Add(new Entry { path = pair.Key, inline = pair.Value });
                }
            }
            else
            {
                // A manifest alone in a file is the manifest bundle, whose one asset Unity names "AssetBundleManifest".
                bool manifest = packed != null && (string)packed["$type"] == "AssetBundleManifest";
                store._entries.Add(new Entry { path = manifest ? "AssetBundleManifest" : singleAssetName, inline = json });
            }
            return store;
        }

        // The store as one JSON document (what WWW.bytes gives for a bundle folder).
        public byte[] Pack()
        {
            JObject assets = new JObject();
            foreach (Entry entry in _entries)
            {
                JToken json = entry.Read();
                if (json != null)
                {
                    assets[entry.path] = json;
                }
            }
            JObject packed = new JObject();
            packed["bundle"] = name;
            packed["assets"] = assets;
            return Encoding.UTF8.GetBytes(packed.ToString(Formatting.None));
        }

        // The entries a name can mean, best first: the path, the path without extension, the file name, the asset name,
        // then a path that ends with the name or that the name (a longer project path) ends with. Case does not matter.
        public List<Entry> Find(string assetName)
        {
            List<Entry> exact = new List<Entry>();
            List<Entry> loose = new List<Entry>();
            if (string.IsNullOrEmpty(assetName))
            {
                return exact;
            }
            string key = assetName.Replace('\\', '/').Trim().ToLowerInvariant();
            foreach (Entry entry in _entries)
            {
                string path = entry.path.ToLowerInvariant();
                string bare = entry.pathWithoutExtension.ToLowerInvariant();
                if (key == path || key == bare)
                {
                    exact.Add(entry);
                }
                else if (key == entry.fileName.ToLowerInvariant() || key == entry.assetName.ToLowerInvariant()
                    || path.EndsWith("/" + key) || bare.EndsWith("/" + key) || key.EndsWith("/" + path) || key.EndsWith("/" + bare))
                {
                    loose.Add(entry);
                }
            }
            exact.AddRange(loose);
            return exact;
        }

        // The first asset of that name that is (or carries) an object of the type.
        public Object Load(string assetName, Type type)
        {
            foreach (Entry entry in Find(assetName))
            {
                Object loaded = AssetLoader.Load(this, entry, type);
                if (loaded != null)
                {
                    return loaded;
                }
            }
            return null;
        }

        public List<Object> LoadAll(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (Entry entry in _entries)
            {
                Object loaded = AssetLoader.Load(this, entry, type);
                if (loaded != null)
                {
                    result.Add(loaded);
                }
            }
            return result;
        }

        // Destroys what was loaded; the next load reads the files again.
        public void Unload(bool destroyObjects)
        {
            foreach (Entry entry in _entries)
            {
                if (destroyObjects && entry.loaded != null)
                {
                    Object.DestroyImmediate(entry.loaded);
                }
                entry.loaded = null;
            }
        }
    }
}
