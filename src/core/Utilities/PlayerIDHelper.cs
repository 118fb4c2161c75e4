using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using SoltaVex.Services.Debugging;

public static class PlayerIDHelper
{
    private static string _playerIDCache;

    // Returns a player ID built from the hashed Android ID; the result is cached after the first call.
    public static string GetPlayerID()
    {
        if (_playerIDCache == null)
        {
            string playerID = string.Empty;

            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass classPlayerID = new AndroidJavaClass("com.SoltaVex.PlayerIDPlugin.PlayerID"))
                using (AndroidJavaClass classUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject activity = classUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    playerID = classPlayerID.CallStatic<string>("AndroidID", activity);
                }
            }

            using (MD5 md5Hash = MD5.Create())
            {
                playerID = GetMd5Hash(md5Hash, playerID);
            }

            _playerIDCache = playerID;
        }

        return _playerIDCache;
    }

    private static string GetMd5Hash(MD5 md5Hash, string input)
    {
        input += "SALT_PLACEHOLDER";

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        return sBuilder.ToString();
    }
}
