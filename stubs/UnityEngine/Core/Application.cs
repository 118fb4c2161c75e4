// Stand-in for Unity's Application (UnityEngine): data paths (from settings, with defaults inside the checkout), platform (Android with the device setting UNITY_ANDROID_ID), log event, quit.
using System;
using System.IO;

namespace UnityEngine
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        private static string _dataPath;
        private static string _streamingAssetsPath;
        private static string _persistentDataPath;

        public static event LogCallback logMessageReceived;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        // An Android device when the device setting UNITY_ANDROID_ID gives it an Android ID.
        public static RuntimePlatform platform
        {
            get { return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_ANDROID_ID")) ? RuntimePlatform.LinuxPlayer : RuntimePlatform.Android; }
        }

        /// <summary>
        /// UNITY_APP_VERSION, else "1.0.0"; Unity gives the version set in the player settings.
        /// </summary>
        public static string version
        {
            get { return Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0"; }
        }

        // UNITY_DATA_PATH, else <checkout>/src/Assets.
        public static string dataPath
        {
            get { return _dataPath ?? (_dataPath = FromSetting("UNITY_DATA_PATH", () => Path.Combine(CheckoutRoot(), "src", "Assets"))); }
        }

        // UNITY_STREAMING_ASSETS_PATH, else <dataPath>/StreamingAssets.
        public static string streamingAssetsPath
        {
            get { return _streamingAssetsPath ?? (_streamingAssetsPath = FromSetting("UNITY_STREAMING_ASSETS_PATH", () => Path.Combine(dataPath, "StreamingAssets"))); }
        }

        // UNITY_PERSISTENT_DATA_PATH, else <checkout>/.player/persistent; made when first asked for.
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = FromSetting("UNITY_PERSISTENT_DATA_PATH", () => Path.Combine(CheckoutRoot(), ".player", "persistent"));
                }
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
        }

        // Points the paths elsewhere (tests use a temporary folder); null goes back to the setting or default.
        public static void SetPaths(string dataPath, string streamingAssetsPath, string persistentDataPath)
        {
            _dataPath = dataPath;
            _streamingAssetsPath = streamingAssetsPath;
            _persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// Only writes the address to standard output; Unity opens it in the system's default
        /// browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[OpenURL] " + url);
        }

        // Asks the host to stop: the frame loop sends OnApplicationQuit at the end of the frame and the host reads EngineLoop.quitRequested.
        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        private static string FromSetting(string variable, Func<string> fallback)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return Path.GetFullPath(string.IsNullOrEmpty(value) ? fallback() : value);
        }

        // The folder holding Game.slnx, above the running program; the working folder when there is none.
        private static string CheckoutRoot()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Game.slnx")))
                {
                    return dir.FullName;
                }
            }
            return Directory.GetCurrentDirectory();
        }
    }
}
