using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// Conversions between DateTime and Unix time stamps (UTC, from 1 January 1970).
	/// </summary>
	public static class TimeUtils
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Milliseconds since the Unix epoch, now.
		/// </summary>
		public static long GetUnixTimeStampInMilliseconds()
		{
			return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
		}

		/// <summary>
		/// The UTC time of a Unix time stamp in seconds.
		/// </summary>
		public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
		{
			return UnixEpoch.AddSeconds(unixTimeStamp);
		}
	}
}
