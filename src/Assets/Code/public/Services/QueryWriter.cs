using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;

using Debug = SoltaVex.Services.Debugging.Debug;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// This class takes a Hashtable as input and converts it to a
    /// normalized querystring using a Hashtable as input.
    /// </summary>
    public class QueryWriter
    {
        public QueryWriter()
        {
        }
        
        /// <summary>
        /// Convert the Hastable into a normalized querystring.
        /// MUST be kept symmetrical to MentorApi/utils/QueryWriter.php
        /// </summary>
        /// <param name="data">A Hashtable that contains the data to transform into a normalized querystring.</param>
        /// <returns>A normalized querystring.</returns>
        public static string WriteData(Hashtable data)
        {
            string paramsString = "";
            SortedDictionary<string,object> queryDictionary = new SortedDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            foreach(string key in data.Keys)
            {
                if(data[key] is IList || data[key] is IDictionary)
                {
                    queryDictionary[key] = EncodeForPHP(JsonMapper.ToJson(data[key]));
                }
                else if(data[key] is bool)
                {
                    queryDictionary[key] = (((bool)data[key]) ? 1 : 0);
                }
                else
                {
                    queryDictionary[key] = EncodeForPHP(data[key].ToString());
                }
            }

            bool first = true;
            foreach(string key in queryDictionary.Keys)
            {
                if(first)
                {
                    first = false;
                }
                else
                {
                    paramsString += "&";
                }

                paramsString += key + "=" + queryDictionary[key].ToString();
            }

            if(Mentor.Instance.config.showInternalLogs)
            {
                Debug.Log("[MentorInternal] Final query: " + JsonMapper.ToJson(queryDictionary));
            }

            return paramsString;
        }

        private static string EncodeForPHP(string paramsString)
        {
            //The WWW class only escapes the string for URL.
            paramsString = WWW.EscapeURL(paramsString);

            //Because PHP encodes differently than .net etc.
            Hashtable escapeChars = new Hashtable();
            escapeChars["~"] = "%7E";
            escapeChars["*"] = "%2A";
            escapeChars["("] = "%28";
            escapeChars[")"] = "%29";

            foreach(string key in escapeChars.Keys)
            {
                paramsString = paramsString.Replace(key, escapeChars[key].ToString());
            }

            //Lower case characters need to be upper cased.
            Regex rgx = new Regex("%[a-f0-9]{2}");
            paramsString = rgx.Replace(paramsString, m => m.Value.ToUpperInvariant());

            return paramsString;
        }
    }
}
