// Stand-in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins): the game-services player; no game service is reachable here, so sign-in fails, unless the device setting UNITY_GAME_SERVICES_ID names the account signed in on this device (then sign-in succeeds with that id).
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class LocalUser
    {
        private bool _isAuthenticated;
        private string _identifier = string.Empty;

        public bool IsAuthenticated { get { return _isAuthenticated; } }

        /// <summary>The player's id on the game service; empty until signed in.</summary>
        public string Identifier { get { return _identifier; } }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            string account = Environment.GetEnvironmentVariable("UNITY_GAME_SERVICES_ID");
            if (!string.IsNullOrEmpty(account))
            {
                _isAuthenticated = true;
                _identifier = account;
                onCompletion?.Invoke(true, string.Empty);
                return;
            }

            const string error = "Game services are not available on this device";
            Debug.Log("[GameServices] Sign-in failed: " + error);
            onCompletion?.Invoke(_isAuthenticated, error);
        }
    }
}
