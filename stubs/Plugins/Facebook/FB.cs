// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialisation and app-event logging, printed instead of sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private static bool _isInitialized;

        public static bool IsInitialized { get { return _isInitialized; } }

        /// <summary>When true, logged app events may not be used for ad targeting.</summary>
        public static bool LimitAppEventUsage { get; set; }

        public static void Init(Action onInitComplete)
        {
            _isInitialized = true;
            Debug.Log("[FB] Initialized");
            onInitComplete?.Invoke();
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            if (!_isInitialized)
            {
                Debug.LogWarning("[FB] LogPurchase called before FB.Init: the purchase event is not logged");
                return;
            }

            string details = parameters == null ? string.Empty : string.Join(", ", parameters.Select(pair => pair.Key + "=" + pair.Value));
            Debug.LogFormat("[FB] Purchase logged: {0} {1} ({2}){3}", logPurchase.ToString(CultureInfo.InvariantCulture), currency, details,
                LimitAppEventUsage ? " [limited app event usage]" : string.Empty);
        }
    }
}
