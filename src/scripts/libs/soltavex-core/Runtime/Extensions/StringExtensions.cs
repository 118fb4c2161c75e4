/*
 * Limits string length. The Start variants reverse the string, cut it, and reverse it back, so
 * they keep the end of the text. Null and empty input come back unchanged.
 */
using System;

namespace SoltaVex.Core
{
	public static class StringExtensions
	{
		public static string Truncate(this string value, int maxLength, bool trim = true)
		{
			if (string.IsNullOrEmpty(value)) return value;
			return value.Length <= maxLength ? (trim ? value.TrimEnd() : value) : (trim ? value.Substring(0, maxLength).TrimEnd() : value.Substring(0, maxLength));
		}

		public static string TruncateWithEllipsis(this string value, int maxLength, bool trim = true)
		{
			if (string.IsNullOrEmpty(value)) return value;
			if (value.Length <= maxLength) return (trim ? value.TrimEnd() : value);
	        // Three characters are reserved for the ellipsis: "abcdefghij" with maxLength 6 gives
	        // "abc...". A maxLength below 3 makes Substring throw.
	        var substring = value.Substring(0, maxLength - 3);
	        return trim ? substring.TrimEnd() + "..." : substring + "...";
		}

		public static string Reverse(this string value)
		{
			if (value == null) return null;
			var charArray = value.ToCharArray();
			Array.Reverse(charArray);
			return new string(charArray);
		}

		public static string TruncateStart(this string value, int maxLength, bool trim = true)
		{
			return Reverse(Truncate(Reverse(value), maxLength, trim));
		}

		public static string TruncateStartWithEllipsis(this string value, int maxLength, bool trim = true)
		{
			// The reversed ellipsis reads the same, so "abcdefghij" with 6 gives "...hij".
			return Reverse(TruncateWithEllipsis(Reverse(value), maxLength, trim));
		}
	}
}
