/*
 * Rewrites a form's URL-encoded body so every percent escape uses uppercase hex digits.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using UnityEngine;

public static class WWWExtensions
{
    public static byte[] GetDataWithUppercaseHexCodes(this WWWForm self)
    {
        string data = Encoding.UTF8.GetString(self.data);
        Regex regex = new Regex(@"%[a-fA-F0-9]{2}");
        MatchCollection matches = regex.Matches(data);

        // For example, %2f becomes %2F, and the rest of the body is left unchanged.
        data = regex.Replace (data, match => match.Value.ToUpper());

        return Encoding.UTF8.GetBytes(data);
    }
}
