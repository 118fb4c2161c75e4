// Stand-in for the game's backend server and the Mentor analytics server: one loopback HTTP server answering the backend calls, the Mentor event batches and the connection check.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Services
{
    // Answers what the game sends from what it sent before, kept in memory while the server runs:
    //   POST <root>verifyReceipt, saveData, loadData        BackendServiceCallManager (with "aux": serverTime, credits)
    //   POST <root>linkDevice, setLinkData, getLinkCode,
    //        consumeLinkCode, unlinkDevice                 PlatformSyncService (account linking)
    //   POST /api/events/logBatchEvent/                     MentorLogger (signed event batches)
    //   GET  /                                              ConnectionTester (a page it recognises as the web)
    // The game reaches it through BACKEND_ROOT_URI (the root) and UNITY_HOST_MAP or NetworkHostMap.Map (the Mentor
    // hosts mentor-stage.example and mentor.example, and google.com for the connection check).
    public class BackendServer
    {
        public const int DefaultPort = 8640;

        private const string ServerTimeFormat = "dd/MM/yyyy HH:mm:ss";
        private const string LinkCodeCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private const int LinkCodeLength = 8;

        // The connection check looks for the schema of an ordinary web page.
        private const string ConnectionPage = "<!doctype html><html itemscope=\"\" itemtype=\"http://schema.org/WebPage\"><head><title>127.0.0.1</title></head><body></body></html>";

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();

        private readonly Dictionary<string, string> _savedData = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _receiptOwners = new Dictionary<string, string>();
        private readonly Dictionary<string, JsonObject> _pendingCredits = new Dictionary<string, JsonObject>();
        private readonly HashSet<string> _grantedCredits = new HashSet<string>();

        private readonly Dictionary<string, string> _accounts = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _dataOwners = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _pendingLinks = new Dictionary<string, string>();
        private readonly Dictionary<string, KeyValuePair<string, DateTime>> _linkCodes = new Dictionary<string, KeyValuePair<string, DateTime>>();
        private readonly Dictionary<string, string> _lastDataOwners = new Dictionary<string, string>();

        private readonly Dictionary<string, string> _mentorSecrets = new Dictionary<string, string>();
        private readonly List<MentorBatch> _mentorBatches = new List<MentorBatch>();

        private BackendServer(int port)
        {
            rootUri = new Uri("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
        }

        // The root the game's BACKEND_ROOT_URI names; its authority ("127.0.0.1:port") is what the Mentor hosts map to.
        public Uri rootUri { get; private set; }

        // How far the server's clock is from this machine's (the "serverTime" it sends).
        public TimeSpan clockOffset { get; set; }

        // How long a link code (getLinkCode) can be used after it is made.
        public TimeSpan linkCodeLifetime { get; set; } = TimeSpan.FromMinutes(10);

        // Every batch of Mentor events received, in order, each with whether its signature held.
        public IReadOnlyList<MentorBatch> mentorBatches
        {
            get
            {
                lock (_lock)
                {
                    return _mentorBatches.ToArray();
                }
            }
        }

        // Listens on 127.0.0.1 at this port (0: a free one).
        public static BackendServer Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            BackendServer server = new BackendServer(port);
            server._listener.Prefixes.Add(server.rootUri.ToString());
            server._listener.Start();
            Task.Run(server.Listen);
            return server;
        }

        public void Stop()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        // The Mentor app whose batches are accepted when signed with this secret (MentorConfig.appId, appSecret).
        public void AddMentorApp(string appId, string appSecret)
        {
            lock (_lock)
            {
                _mentorSecrets[appId] = appSecret;
            }
        }

        // A credit for a player, as the offerwall's report of a completed offer makes one: it goes out with the player's
        // calls as {"message", "source", "creditItems": {"<creditType>": <value>, ...}} until data the player saves lists
        // it among its "claimedCreditIDs". False when a credit with this id was already granted to the player.
        public bool GrantCredit(string playerId, string creditId, string message, string source, string creditItemsJson)
        {
            JsonObject credit = new JsonObject
            {
                ["message"] = message,
                ["source"] = source,
                ["creditItems"] = JsonNode.Parse(creditItemsJson).AsObject()
            };

            lock (_lock)
            {
                if (!_grantedCredits.Add(playerId + "/" + creditId))
                {
                    return false;
                }
                JsonObject credits;
                if (!_pendingCredits.TryGetValue(playerId, out credits))
                {
                    _pendingCredits[playerId] = credits = new JsonObject();
                }
                credits[creditId] = credit;
                return true;
            }
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            string contentType = "application/json";
            string body = null;

            if (context.Request.HttpMethod == "GET" && path.Length == 0)
            {
                contentType = "text/html";
                body = ConnectionPage;
            }
            else if (context.Request.HttpMethod == "POST")
            {
                Dictionary<string, string> fields = ReadForm(context.Request);
                JsonObject answer;
                lock (_lock)
                {
                    answer = Answer(path, fields);
                }
                body = answer == null ? null : answer.ToJsonString();
            }

            try
            {
                context.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not Found");
                context.Response.ContentType = contentType + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
            }
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            string form;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }
            foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                fields[name] = equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1));
            }
            return fields;
        }

        // The answer to a call, or null for a call this server does not know.
        private JsonObject Answer(string call, Dictionary<string, string> fields)
        {
            switch (call)
            {
                case "verifyReceipt":
                case "saveData":
                case "loadData":
                    return BackendCall(call, fields);
                case "linkDevice":
                case "setLinkData":
                case "getLinkCode":
                case "consumeLinkCode":
                case "unlinkDevice":
                    return LinkCall(call, fields);
                case "api/events/logBatchEvent":
                    return LogBatchEvent(fields);
                default:
                    return null;
            }
        }

        #region Backend calls

        private JsonObject BackendCall(string call, Dictionary<string, string> fields)
        {
            string playerId = Field(fields, "playerId");
            JsonObject answer;

            if (playerId.Length == 0)
            {
                answer = new JsonObject { ["error"] = "no playerId" };
            }
            else if (call == "verifyReceipt")
            {
                answer = new JsonObject { ["verified"] = VerifyReceipt(playerId, Field(fields, "transactionId"), Field(fields, "productId"), Field(fields, "receipt")) };
            }
            else if (call == "saveData")
            {
                answer = SaveData(playerId, Field(fields, "data"));
            }
            else
            {
                answer = LoadData(playerId);
            }

            JsonObject aux = new JsonObject { ["serverTime"] = (DateTime.UtcNow + clockOffset).ToString(ServerTimeFormat, CultureInfo.InvariantCulture) };
            JsonObject credits;
            if (playerId.Length > 0 && _pendingCredits.TryGetValue(playerId, out credits) && credits.Count > 0)
            {
                aux["credits"] = credits.DeepClone();
            }
            answer["aux"] = aux;
            return answer;
        }

        private JsonObject SaveData(string playerId, string data)
        {
            try
            {
                if (!(JsonNode.Parse(data) is JsonObject))
                {
                    return new JsonObject { ["error"] = "the data is not a JSON object" };
                }
            }
            catch (JsonException e)
            {
                return new JsonObject { ["error"] = "the data is not JSON: " + e.Message };
            }
            _savedData[DataOwner(playerId)] = data;
            _lastDataOwners[playerId] = DataOwner(playerId);

            JsonObject credits;
            if (_pendingCredits.TryGetValue(playerId, out credits))
            {
                foreach (string claimed in ClaimedCreditIds(JsonNode.Parse(data)))
                {
                    credits.Remove(claimed);
                }
            }
            return new JsonObject();
        }

        // A device whose data was replaced by a link since it last loaded or saved gets the new data marked to override
        // its own ("overrideOnLoad"), as the game needs to use it after the restart the link asks for.
        private JsonObject LoadData(string playerId)
        {
            string owner = DataOwner(playerId);
            string saved;
            string lastOwner;
            JsonNode data = _savedData.TryGetValue(owner, out saved) ? JsonNode.Parse(saved) : null;
            if (data is JsonObject dataObject && _lastDataOwners.TryGetValue(playerId, out lastOwner) && lastOwner != owner)
            {
                dataObject["overrideOnLoad"] = true;
            }
            _lastDataOwners[playerId] = owner;
            return new JsonObject { ["data"] = data };
        }

        // The ids listed under any "claimedCreditIDs" in the saved data.
        private static List<string> ClaimedCreditIds(JsonNode node)
        {
            List<string> ids = new List<string>();
            if (node is JsonObject obj)
            {
                foreach (KeyValuePair<string, JsonNode> field in obj)
                {
                    if (field.Key == "claimedCreditIDs" && field.Value is JsonArray list)
                    {
                        foreach (JsonNode id in list)
                        {
                            if (id is JsonValue)
                            {
                                ids.Add(id.ToString());
                            }
                        }
                    }
                    else
                    {
                        ids.AddRange(ClaimedCreditIds(field.Value));
                    }
                }
            }
            else if (node is JsonArray array)
            {
                foreach (JsonNode item in array)
                {
                    ids.AddRange(ClaimedCreditIds(item));
                }
            }
            return ids;
        }

        // A receipt as the IAP stand-in's store issues them: {"Store": "GooglePlay", "TransactionID", "Payload"}, the
        // payload {"json": purchase data, "signature": Base64 SHA-256 of that data}, the purchase data naming the same
        // order and the product bought. A transaction verifies for one player only.
        private bool VerifyReceipt(string playerId, string transactionId, string productId, string receipt)
        {
            try
            {
                JsonNode unified = JsonNode.Parse(receipt);
                JsonNode payload = JsonNode.Parse((string)unified["Payload"]);
                string json = (string)payload["json"];
                JsonNode purchase = JsonNode.Parse(json);

                string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
                bool genuine = (string)unified["Store"] == "GooglePlay"
                    && (string)payload["signature"] == signature
                    && (string)unified["TransactionID"] == transactionId
                    && (string)purchase["orderId"] == transactionId
                    && (string)purchase["productId"] == productId;

                string owner;
                if (!genuine || (_receiptOwners.TryGetValue(transactionId, out owner) && owner != playerId))
                {
                    return false;
                }
                _receiptOwners[transactionId] = playerId;
                return true;
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is ArgumentException || e is NullReferenceException)
            {
                return false;
            }
        }

        #endregion

        #region Account linking

        // A game-services account holds one player's data; a device whose data was replaced by another's uses that
        // player's data from then on (saveData and loadData follow it).
        private JsonObject LinkCall(string call, Dictionary<string, string> fields)
        {
            string player = Field(fields, "platformId");
            if (player.Length == 0)
            {
                return new JsonObject { ["error"] = "no platformId" };
            }
            string owner = DataOwner(player);
            _lastDataOwners.TryAdd(player, owner);
            string account = Field(fields, "gameService") + "/" + Field(fields, "gameServiceId");
            string accountOwner;
            if (_accounts.TryGetValue(account, out accountOwner))
            {
                accountOwner = DataOwner(accountOwner);
            }

            switch (call)
            {
                case "linkDevice":
                    if (accountOwner == null)
                    {
                        _accounts[account] = owner;
                    }
                    if (accountOwner == null || accountOwner == owner)
                    {
                        return new JsonObject();
                    }
                    _pendingLinks[player] = account;
                    string saved;
                    return new JsonObject { ["userData"] = _savedData.TryGetValue(accountOwner, out saved) ? JsonNode.Parse(saved) : new JsonObject() };

                case "setLinkData":
                    string linkedAccount;
                    if (!_pendingLinks.TryGetValue(player, out linkedAccount) || !_accounts.ContainsKey(linkedAccount))
                    {
                        return new JsonObject { ["error"] = "no account to link with" };
                    }
                    _pendingLinks.Remove(player);
                    string other = DataOwner(_accounts[linkedAccount]);
                    if (other != owner)
                    {
                        if (string.Equals(Field(fields, "useOther"), "true", StringComparison.OrdinalIgnoreCase))
                        {
                            _dataOwners[owner] = other;
                        }
                        else
                        {
                            _lastDataOwners.TryAdd(other, other);
                            _dataOwners[other] = owner;
                        }
                    }
                    return new JsonObject { ["success"] = 1 };

                case "getLinkCode":
                    string code;
                    do
                    {
                        code = RandomNumberGenerator.GetString(LinkCodeCharacters, LinkCodeLength);
                    }
                    while (_linkCodes.ContainsKey(code));
                    DateTime expiry = DateTime.UtcNow + linkCodeLifetime;
                    _linkCodes[code] = new KeyValuePair<string, DateTime>(owner, expiry);
                    return new JsonObject
                    {
                        ["linkCode"] = new JsonObject { ["code"] = code, ["expiryTime"] = new DateTimeOffset(expiry).ToUnixTimeSeconds() }
                    };

                case "consumeLinkCode":
                    KeyValuePair<string, DateTime> link;
                    string given = Field(fields, "code").Trim().ToUpperInvariant();
                    if (!_linkCodes.TryGetValue(given, out link) || link.Value < DateTime.UtcNow)
                    {
                        return new JsonObject { ["error"] = "The code is not valid" };
                    }
                    _linkCodes.Remove(given);
                    string codeOwner = DataOwner(link.Key);
                    if (codeOwner != owner)
                    {
                        _dataOwners[owner] = codeOwner;
                    }
                    _accounts[account] = codeOwner;
                    return new JsonObject { ["success"] = 1 };

                default:
                    _accounts.Remove(account);
                    return new JsonObject { ["success"] = 1 };
            }
        }

        private string DataOwner(string playerId)
        {
            string owner;
            while (_dataOwners.TryGetValue(playerId, out owner) && owner != playerId)
            {
                playerId = owner;
            }
            return playerId;
        }

        #endregion

        #region Mentor

        // {"authentication": the signature holds for the app's secret, "success": the batch was read}.
        private JsonObject LogBatchEvent(Dictionary<string, string> fields)
        {
            string appId = Field(fields, "appId");
            string secret;
            string signature;
            bool authenticated = _mentorSecrets.TryGetValue(appId, out secret)
                && fields.TryGetValue("signature", out signature)
                && MentorBatch.Sign(fields, secret) == signature;

            List<IReadOnlyDictionary<string, string>> events = MentorBatch.ReadEvents(Field(fields, "events"));
            _mentorBatches.Add(new MentorBatch(appId, Field(fields, "platform"), Field(fields, "appVersion"), authenticated, events));

            return new JsonObject { ["authentication"] = authenticated, ["success"] = authenticated && events != null };
        }

        #endregion

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : string.Empty;
        }
    }
}
