// Stand-in for the game's web server (the API that the client library in src/TorroVel/ calls): an HTTP
// server on 127.0.0.1 that answers every route under /api/ with state kept in memory (users, sessions,
// wallets, progress, used hints, events). The client properties and the
// store catalogue come from properties.json and products.json beside the assembly; in their values the
// token "{{date:N}}" is replaced when served by the local date N days from today as yyyy/MM/dd (the
// campaign dates' format), so a seasonal campaign can always be running; the setting
// GAME_SERVER_PROPERTIES names another properties file to serve instead (e.g. other campaign dates).
// Given a state file, the accounts are written to it after each answer and read back at start, as a
// server's database keeps its players across the game's restarts. The setting GAME_SERVER_START_STARS
// gives each new account that many stars, as if that many installs had come from its share link.
// Each event line received is written to the log.
// ClockAhead sets the server's clock ahead of the machine's, as when days pass between sessions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing.Security;

public sealed class GameServer
{
    /// <summary>A player account; the server changes it under lock(server).</summary>
    internal class Account
    {
        public long UserId;
        public string DeviceId;
        public string Session;
        public bool Payer;
        public int BrainSize;
        public List<string> Inventory = new List<string>();
        /// <summary>Balance by currency: 7 hints, 2 stars.</summary>
        public Dictionary<int, long> Wallet = new Dictionary<int, long> { { Hints, StartHints }, { Stars, 0 } };
        /// <summary>By language: the chapter and the level reached in each pack of it.</summary>
        public Dictionary<string, (int Chapter, List<int> Levels)> Progress = new Dictionary<string, (int, List<int>)>();
        /// <summary>By "language/pack/levelInPack": the used-hints string the client sent.</summary>
        public Dictionary<string, JObject> UsedHints = new Dictionary<string, JObject>();
    }

    private class Fail : Exception
    {
        public readonly int Status;
        public Fail(int status, string message) : base(message) { Status = status; }
    }

    /// <summary>The hints a new account starts with (no client call deposits start hints).</summary>
    internal const int StartHints = 10;
    private const int Hints = 7, Money = 3, Stars = 2;

    private readonly HttpListener listener = new HttpListener();
    private readonly string propertiesText, productsText;
    private readonly Dictionary<long, Account> users = new Dictionary<long, Account>();
    private readonly Dictionary<string, long> devices = new Dictionary<string, long>();
    private long lastUserId = 1000;
    private readonly long startStars = long.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_START_STARS"), out long stars) ? stars : 0;
    private string stateFile;

    public string Url { get; private set; }
    internal IReadOnlyDictionary<long, Account> Users { get { return users; } }
    /// <summary>The routes received, in order.</summary>
    internal List<string> Received { get; } = new List<string>();
    /// <summary>The event lines received ("ts,eventId,screen,element,value"), in order.</summary>
    internal List<string> Events { get; } = new List<string>();
    /// <summary>How far the server's clock (the serverTime it answers) runs ahead of this machine's.</summary>
    internal TimeSpan ClockAhead;

    private GameServer()
    {
        string folder = Path.GetDirectoryName(typeof(GameServer).Assembly.Location);
        string properties = Environment.GetEnvironmentVariable("GAME_SERVER_PROPERTIES");
        propertiesText = File.ReadAllText(string.IsNullOrEmpty(properties) ? Path.Combine(folder, "properties.json") : properties);
        productsText = File.ReadAllText(Path.Combine(folder, "products.json"));
    }

    /// <summary>Starts listening on the port, or on a free one when it is 0; keeps the accounts in the state file if one is given.</summary>
    public static GameServer Start(int port = 0, string stateFile = null)
    {
        GameServer server = new GameServer { stateFile = stateFile };
        if (stateFile != null && File.Exists(stateFile))
        {
            foreach (Account account in JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(stateFile), new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace }))
            {
                server.users[account.UserId] = account;
                server.lastUserId = Math.Max(server.lastUserId, account.UserId);
                if (account.DeviceId != null)
                {
                    server.devices[account.DeviceId] = account.UserId;
                }
            }
        }
        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            server.listener.Prefixes.Clear();
            server.listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
            try
            {
                server.listener.Start();
                server.Url = "http://127.0.0.1:" + p + "/api/";
                break;
            }
            catch (HttpListenerException) when (port == 0 && attempt < 5)
            {
            }
        }
        Task.Run(server.Serve);
        return server;
    }

    public void Stop()
    {
        listener.Close();
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        int status = 200;
        object answer;
        try
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith("/api/"))
            {
                throw new Fail(404, "unknown route " + path);
            }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            JObject request = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            long.TryParse(context.Request.Headers["X-User-Id"], out long userId);
            lock (this)
            {
                Received.Add(path.Substring(5));
                answer = Answer(path.Substring(5), request, userId);
                if (stateFile != null)
                {
                    File.WriteAllText(stateFile, JsonConvert.SerializeObject(users.Values));
                }
            }
        }
        catch (Fail fail)
        {
            status = fail.Status;
            answer = new { message = fail.Message };
        }
        catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is ArgumentException)
        {
            status = 400;
            answer = new { message = "bad request: " + e.Message };
        }
        catch (Exception e)
        {
            status = 500;
            answer = new { message = e.Message };
        }
        Console.Error.WriteLine("[server] " + context.Request.Url.AbsolutePath + " user " + (context.Request.Headers["X-User-Id"] ?? "-") + ": " + status + (status == 200 ? "" : " " + JObject.FromObject(answer)["message"]));
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception)
        {
        }
    }

    private object Answer(string route, JObject request, long userId)
    {
        switch (route)
        {
            case "user/deviceLogin":
                string device = (string)request["user"]?["deviceId"];
                if (device == null || !devices.TryGetValue(device, out long known))
                {
                    throw new Fail(404, "unknown device");
                }
                return SessionUser(users[known]);
            case "user/autoRegister":
                Account account = new Account { UserId = ++lastUserId, DeviceId = (string)request["user"]?["deviceId"] };
                account.Wallet[Stars] = startStars;
                users[account.UserId] = account;
                if (account.DeviceId != null)
                {
                    devices[account.DeviceId] = account.UserId;
                }
                return SessionUser(account);
            case "user/login":
                if (!users.TryGetValue((long?)request["user"]?["userId"] ?? 0, out account))
                {
                    throw new Fail(404, "unknown username");
                }
                account.Session = Guid.NewGuid().ToString("N");
                if (account.DeviceId == null && (string)request["user"]["deviceId"] != null)
                {
                    devices[account.DeviceId = (string)request["user"]["deviceId"]] = account.UserId;
                }
                return SessionUser(account);
            case "application/settings":
                JObject properties = Parse(propertiesText);
                return new
                {
                    properties = properties.Properties().Select(p => new { key = p.Name, value = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None) }),
                    bannerCampaigns = new object[0],
                };
            case "commerce/details":
                return Catalogue();
            case "game/genius/events":
                JToken events = request["events"];
                if (events != null && events.Type != JTokenType.Null)
                {
                    foreach (string line in (events as JArray ?? new JArray(events)).Select(e => (string)e))
                    {
                        Events.Add(line);
                        Console.Error.WriteLine("[server] event " + line);
                    }
                }
                return Genius();
        }

        if (!users.TryGetValue(userId, out Account user))
        {
            throw new Fail(401, "unknown user " + userId);
        }
        switch (route)
        {
            case "commerce/getMultipleBalances":
                JToken currencies = request["currencies"];
                return new
                {
                    wallet = (currencies is JArray list ? list.Select(c => (int)c) : new[] { (int)currencies }).Select(c => new
                    {
                        userId = user.UserId, applicationId = 0, currency = c, amount = user.Wallet.TryGetValue(c, out long a) ? a : 0, autoRefillTimestamp = 0,
                    }),
                };
            case "commerce/purchase":
                Purchase(user, request);
                return new { userId = user.UserId };
            case "game/genius/state2":
                return new
                {
                    state = new
                    {
                        brainSize = user.BrainSize,
                        progress = user.Progress.Select(p => new { language = p.Key, currentChapter = p.Value.Chapter, currentLevelByPack = p.Value.Levels }),
                        usedHints = user.UsedHints.Values,
                    },
                    serverTime = Now(),
                };
            case "game/genius/progress2":
                user.BrainSize = Math.Max(user.BrainSize, (int)request["brainSize"]);
                string language = (string)request["language"];
                int chapter = (int)request["chapter"], pack = (int)request["packInChapter"];
                if (!user.Progress.TryGetValue(language, out var progress) || progress.Chapter < chapter)
                {
                    user.Progress[language] = progress = (chapter, new List<int>());
                }
                if (progress.Chapter == chapter)
                {
                    while (progress.Levels.Count <= pack)
                    {
                        progress.Levels.Add(0);
                    }
                    progress.Levels[pack] = Math.Max(progress.Levels[pack], (int)request["level"]);
                }
                return Genius();
            case "game/genius/hints":
                JObject used = (JObject)request["usedHints"];
                user.UsedHints[used["language"] + "/" + used["pack"] + "/" + used["levelInPack"]] = used;
                return Genius();
            case "game/genius/hintsWithdraw":
                Pay(user, Hints, (int)request["hints"], "not enough hints");
                return Genius();
            case "game/genius/hintsDeposit":
                Pay(user, Hints, -Math.Max(0, (int)request["hints"]), null);
                return Genius();
            case "game/genius/levelStarted":
            case "game/genius/levelCompleted":
                return Genius();
        }
        throw new Fail(404, "unknown route " + route);
    }

    /// <summary>Buys the catalogue's product: with an app-store receipt, checked by the billing service, or with stars.</summary>
    private void Purchase(Account user, JObject request)
    {
        JToken asked = request["product"];
        JToken product = Catalogue()["products"].FirstOrDefault(p => (long)p["productId"] == ((long?)asked?["productId"] ?? -1))
            ?? throw new Fail(404, "unknown product");
        int walletCurrency = (int)product["walletAmount"]["currency"];
        long amount = (long)product["walletAmount"]["amount"];
        switch (int.Parse((string)request["currency"] ?? "0", CultureInfo.InvariantCulture))
        {
            case Money:
                // The client sends the store's signed data and signature, Base64-wrapped; they are checked as the store's receipt.
                JObject signed = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)request["receipt"] ?? "")));
                JObject payload = new JObject { ["json"] = signed["SKPaymentTransactionReceiptSignedData"], ["signature"] = signed["SKPaymentTransactionReceiptSignature"] };
                IPurchaseReceipt[] receipts;
                try
                {
                    receipts = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), null).Validate(new JObject { ["Payload"] = payload.ToString(Formatting.None) }.ToString());
                }
                catch (IAPSecurityException e)
                {
                    throw new Fail(402, "receipt not valid: " + e.Message);
                }
                if (!receipts.Any(r => r.productID == (string)product["foreignId"] || r.productID == (string)product["name"]))
                {
                    throw new Fail(402, "receipt not valid: it is for another product");
                }
                Pay(user, walletCurrency, -amount, null);
                user.Payer = true;
                if (!user.Inventory.Contains((string)product["name"]))
                {
                    user.Inventory.Add((string)product["name"]);
                }
                break;
            case Stars:
                JToken price = product["prices"].FirstOrDefault(p => (int)p["currency"] == Stars) ?? throw new Fail(400, "not sold for stars");
                int times = Math.Max(1, (int?)request["numberOfProducts"] ?? 1);
                Pay(user, Stars, (long)price["amount"] * times, "not enough stars");
                Pay(user, walletCurrency, -amount * times, null);
                break;
            default:
                throw new Fail(400, "unknown currency " + request["currency"]);
        }
    }

    /// <summary>Takes the amount from the wallet (a negative amount credits), refusing to go below zero.</summary>
    private static void Pay(Account user, int currency, long amount, string refusal)
    {
        long balance = user.Wallet.TryGetValue(currency, out long b) ? b : 0;
        if (amount > balance && amount > 0)
        {
            throw new Fail(400, refusal);
        }
        user.Wallet[currency] = balance - amount;
    }

    private JObject Catalogue()
    {
        JObject catalogue = Parse(productsText);
        foreach (JObject product in catalogue["products"])
        {
            if (product["config"] is JObject config)
            {
                product["config"] = config.ToString(Formatting.None);
            }
        }
        return catalogue;
    }

    private static JObject Parse(string text)
    {
        return JObject.Parse(Regex.Replace(text, @"\{\{date:([+-]?\d+)\}\}",
            m => DateTime.Today.AddDays(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)));
    }

    private static object SessionUser(Account account)
    {
        return new { userId = account.UserId, session = account.Session, deviceId = account.DeviceId, inventory = account.Inventory.Select(n => new { name = n }), payer = account.Payer, applications = new int[0] };
    }

    private JObject Genius(params JProperty[] extra)
    {
        return new JObject(new JProperty("status", "ok"), new JProperty("serverTime", Now()), extra);
    }

    private long Now()
    {
        return DateTimeOffset.UtcNow.Add(ClockAhead).ToUnixTimeMilliseconds();
    }
}
