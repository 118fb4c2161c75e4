using UnityEngine;
using System.Security.Cryptography;
using System.Text;

namespace SoltaVex.Core
{
	public static class PlayerID
	{
		private static string _playerIDCache;

		public static string GetPlayerID()
		{
			if (_playerIDCache == null)
			{
				string playerID = string.Empty;

				if (Application.platform == RuntimePlatform.Android)
				{
					using (AndroidJavaClass androidIDPlugin = new AndroidJavaClass("com.SoltaVex.PlayerIDPlugin.PlayerID"))
					using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					using (AndroidJavaObject androidActivity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
						playerID = androidIDPlugin.CallStatic<string>("AndroidID", androidActivity);
				}

				using (var md5Hash = MD5.Create())
					playerID = GetMd5Hash(md5Hash, playerID);

				_playerIDCache = playerID;
			}

			return _playerIDCache;
		}

		private static string GetMd5Hash(MD5 md5Hash, string input)
		{
			input += "<PLAYER_ID_SALT>";

			byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

			// Create a new Stringbuilder to collect the bytes
			// and create a string.
			var sb = new StringBuilder();

			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string.
			for (int i = 0; i < data.Length; i++)
			{
				sb.Append(data[i].ToString("x2"));
			}

			// Return the hexadecimal string.
			return sb.ToString();
		}
	}
}
