// Stand-in for Unity's PlayerPrefs (UnityEngine): key/value settings kept in PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        /// <summary>
        /// Every read and write takes this lock, so the prefs work from any thread here, whereas
        /// Unity's PlayerPrefs calls throw a UnityException when made off the main thread.
        /// </summary>
        private static readonly object _lock = new object();
        private static Dictionary<string, JToken> _values;

        private static Dictionary<string, JToken> values
        {
            get
            {
                if (_values == null)
                {
                    _values = Read();
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (_lock)
            {
                JToken value;
                return values.TryGetValue(key, out value) && value.Type == JTokenType.Integer ? value.Value<int>() : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (_lock)
            {
                values[key] = new JValue(value);
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (_lock)
            {
                JToken value;
                return values.TryGetValue(key, out value) && value.Type == JTokenType.String ? value.Value<string>() : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (_lock)
            {
                values[key] = new JValue(value ?? string.Empty);
            }
        }

        // Writes every key to the file.
        public static void Save()
        {
            lock (_lock)
            {
                if (_values == null)
                {
                    return;
                }
                JObject json = new JObject();
                foreach (KeyValuePair<string, JToken> pair in _values)
                {
                    json[pair.Key] = pair.Value;
                }
                string path = FilePath();
                File.WriteAllText(path + ".tmp", json.ToString(Formatting.Indented));
                File.Move(path + ".tmp", path, true);
            }
        }

        // Forgets what is in memory; the next read comes from the file (a new boot, or other paths).
        internal static void Reload()
        {
            lock (_lock)
            {
                _values = null;
            }
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, FileName);
        }

        private static Dictionary<string, JToken> Read()
        {
            Dictionary<string, JToken> result = new Dictionary<string, JToken>();
            string path = FilePath();
            if (!File.Exists(path))
            {
                return result;
            }
            try
            {
                foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(path)))
                {
                    result[pair.Key] = pair.Value;
                }
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs: " + path + " could not be read (" + e.Message + "); starting empty");
            }
            return result;
        }
    }
}
