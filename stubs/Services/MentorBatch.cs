// Stand-in for the game's backend server and the Mentor analytics server: a batch of Mentor events as received, and the signature rule it is checked with.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Services
{
    public class MentorBatch
    {
        public MentorBatch(string appId, string platform, string appVersion, bool authenticated, IReadOnlyList<IReadOnlyDictionary<string, string>> events)
        {
            this.appId = appId;
            this.platform = platform;
            this.appVersion = appVersion;
            this.authenticated = authenticated;
            this.events = events;
        }

        public string appId { get; private set; }

        public string platform { get; private set; }

        public string appVersion { get; private set; }

        // The batch's signature matched the one made with the app's secret.
        public bool authenticated { get; private set; }

        // Each event's fields as sent (all strings); null when the "events" field was not a JSON list of objects.
        public IReadOnlyList<IReadOnlyDictionary<string, string>> events { get; private set; }

        // The game's HMACAuthenticator rule: every field but "signature", ordered by name ignoring case, written
        // name=value joined by '&', each value URL-encoded as the game does it (spaces as '+', %XX in upper case,
        // and ~ * ( ) escaped too); the secret appended; HMAC-SHA1 of its ASCII keyed by the secret, in Base64.
        public static string Sign(IReadOnlyDictionary<string, string> fields, string secret)
        {
            IEnumerable<string> pairs = fields.Keys
                .Where(name => name != "signature")
                .OrderBy(name => name, System.StringComparer.OrdinalIgnoreCase)
                .Select(name => name + "=" + Encode(fields[name]));
            string query = string.Join("&", pairs) + secret;

            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(secret)))
            {
                return System.Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(query)));
            }
        }

        internal static List<IReadOnlyDictionary<string, string>> ReadEvents(string json)
        {
            try
            {
                List<IReadOnlyDictionary<string, string>> events = new List<IReadOnlyDictionary<string, string>>();
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    foreach (JsonElement item in document.RootElement.EnumerateArray())
                    {
                        events.Add(item.EnumerateObject().ToDictionary(field => field.Name,
                            field => field.Value.ValueKind == JsonValueKind.String ? field.Value.GetString() : field.Value.GetRawText()));
                    }
                }
                return events;
            }
            catch (System.Exception e) when (e is JsonException || e is System.InvalidOperationException || e is System.ArgumentException)
            {
                return null;
            }
        }

        private static string Encode(string value)
        {
            return WebUtility.UrlEncode(value).Replace("~", "%7E").Replace("*", "%2A").Replace("(", "%28").Replace(")", "%29");
        }
    }
}
