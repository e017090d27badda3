// Stands in for the online-game (PBEM) server that MultiplayerManager calls over HTTP: a small
// loopback server that keeps accounts, challenges, games and uploaded instances in memory and
// answers each script as the client parses it: the first line is the error code (0 = done), the
// second line, when there is one, is JSON on one line. download_instance answers the bare XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

public static class PbemServer
{
    // Error codes of the first answer line: the numbers of the game's MultiplayerMessages, then
    // the codes it has no message for.
    public const int WrongLogin = 1;
    public const int LoginTaken = 2;
    public const int NotLoggedIn = 3;
    public const int UnknownChallenge = 4;
    public const int WrongChallengePassword = 5;
    public const int NotYourTurn = 7;
    public const int UnknownGame = 8;
    public const int UnknownSerial = 11;
    public const int OwnChallenge = 12;
    public const int GameIsOver = 13;

    const string CookieName = "PBEMSESSID";

    class Account
    {
        public string Login, Password, Email, Serial;
    }

    class Challenge
    {
        public int ChallengeID, Paired, PlayersNum, SidesNum, ProductID, InitialTurnNum, ChallengerSide, FileSize;
        public uint MiscDataCRC32, CRC32;
        public string Challenger, GameName, Password, MiscData, File, IssueDate;
    }

    class Player
    {
        public string Name;
        public int Side;
        public bool Viewed;
        public string JoinDate;
    }

    class Game
    {
        public int ChallengeID, InstanceID, LastTurnSide, TurnSide, TurnNum, SidesNum, FileSize, WinningSide;
        public uint MiscDataCRC32, CRC32;
        public string GameName, StartDate, LastChangeDate, LastTurnDate, TurnPlayer, LastMovePlayer,
            LastDownloadDate, LastUploadDate, MiscData, GameOverDate, Instance;
        public bool GameOver, Resigned;
        public List<Player> Players = new List<Player>();
    }

    static readonly object gate = new object();
    static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
    static readonly List<Challenge> challenges = new List<Challenge>();
    static readonly List<Game> games = new List<Game>();
    static int lastSerial, lastChallenge, lastInstance;

    static HttpListener listener;
    static string baseUrl;

    public static string Start()
    {
        lock (gate)
        {
            if (listener != null)
                return baseUrl;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            var l = listener;
            new Thread(() => Serve(l)) { IsBackground = true, Name = "PbemServer" }.Start();
            return baseUrl;
        }
    }

    public static void Reset()
    {
        lock (gate)
        {
            accounts.Clear();
            sessions.Clear();
            challenges.Clear();
            games.Clear();
            lastSerial = lastChallenge = lastInstance = 0;
        }
    }

    static void Serve(HttpListener l)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = l.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }
    }

    static void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        var query = new Dictionary<string, string>();
        foreach (var pair in request.Url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            query[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        string body = null;
        if (request.HasEntityBody)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
        }
        string session = null;
        var cookie = request.Cookies[CookieName];
        if (cookie != null)
            session = cookie.Value;

        string script = request.Url.AbsolutePath.Substring(request.Url.AbsolutePath.LastIndexOf('/') + 1);
        string text;
        lock (gate)
            text = Run(script, query, body, session, response);

        if (text == null)
        {
            response.StatusCode = 404;
            text = "no such script";
        }
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        response.ContentType = "text/plain; charset=utf-8";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.OutputStream.Close();
    }

    static string Run(string script, Dictionary<string, string> q, string body, string session, HttpListenerResponse response)
    {
        switch (script)
        {
            case "register_ipad.php": return Register(q);
            case "auth_ipad.php": return Auth(q, response);
            case "serial_information.php": return SerialInformation(q);
        }
        string login;
        bool known = script == "games_list.php" || script == "list_challenges.php" || script == "issue_challenge.php" ||
            script == "accept_challenge.php" || script == "download_instance.php" || script == "upload_instance.php" ||
            script == "cancel_challenge.php";
        if (!known)
            return null;
        if (session == null || !sessions.TryGetValue(session, out login))
            return Error(NotLoggedIn, script, "not logged in");
        switch (script)
        {
            case "games_list.php": return GamesList(login);
            case "list_challenges.php": return ListChallenges();
            case "issue_challenge.php": return IssueChallenge(login, q, body);
            case "accept_challenge.php": return AcceptChallenge(login, q);
            case "download_instance.php": return DownloadInstance(login, q);
            case "upload_instance.php": return UploadInstance(login, q, body);
            default: return CancelChallenge(login, q);
        }
    }

    static string Ok(object packet)
    {
        return "0\n" + JsonConvert.SerializeObject(packet);
    }

    static string Error(int code, string script, string comment)
    {
        return code + "\n" + JsonConvert.SerializeObject(new[] { new { ErrorCode = code, ScriptLine = 0, ScriptName = script, ErrorComment = comment } });
    }

    static string Get(Dictionary<string, string> q, string key)
    {
        string v;
        return q.TryGetValue(key, out v) ? v : null;
    }

    static int Int(Dictionary<string, string> q, string key)
    {
        int v;
        return int.TryParse(Get(q, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
    }

    static uint UInt(Dictionary<string, string> q, string key)
    {
        uint v;
        return uint.TryParse(Get(q, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
    }

    static string Now()
    {
        return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    static string Register(Dictionary<string, string> q)
    {
        string login = Get(q, "login"), password = Get(q, "password");
        if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            return Error(WrongLogin, "register_ipad.php", "login and password are required");
        if (accounts.ContainsKey(login))
            return Error(LoginTaken, "register_ipad.php", "login already registered");
        var account = new Account { Login = login, Password = password, Email = Get(q, "email"), Serial = "PBEM-" + (++lastSerial).ToString("D8", CultureInfo.InvariantCulture) };
        accounts[login] = account;
        return Ok(new[] { new { ErrorCode = 0, SerialNum = account.Serial } });
    }

    static string Auth(Dictionary<string, string> q, HttpListenerResponse response)
    {
        Account account;
        string login = Get(q, "login");
        if (login == null || !accounts.TryGetValue(login, out account) || account.Password != Get(q, "password"))
            return Error(WrongLogin, "auth_ipad.php", "wrong login or password");
        string token = Guid.NewGuid().ToString("N");
        sessions[token] = login;
        response.AppendHeader("Set-Cookie", CookieName + "=" + token + "; path=/");
        return Ok(new[] { new { ErrorCode = 0, SerialNum = account.Serial } });
    }

    // Tells which login an account serial (handed out by register/auth) belongs to. It carries no
    // product or pack; any other serial is unknown.
    static string SerialInformation(Dictionary<string, string> q)
    {
        string serial = Get(q, "serialNum");
        var account = accounts.Values.FirstOrDefault(a => a.Serial == serial);
        if (account == null)
            return Error(UnknownSerial, "serial_information.php", "unknown serial");
        return Ok(new[] { new { ErrorCode = 0, clientVersion = "", login = account.Login } });
    }

    static string GamesList(string login)
    {
        return Ok(games.Where(g => g.Players.Any(p => p.Name == login)).Select(g => new
        {
            g.ChallengeID,
            g.InstanceID,
            Status = g.GameOver ? "GameOver" : "Playing",
            g.GameName,
            g.StartDate,
            g.LastChangeDate,
            g.LastTurnSide,
            g.LastTurnDate,
            g.TurnSide,
            g.TurnNum,
            g.TurnPlayer,
            g.LastMovePlayer,
            g.LastDownloadDate,
            g.LastUploadDate,
            CreatedBy = "Client",
            g.SidesNum,
            g.MiscData,
            g.MiscDataCRC32,
            g.FileSize,
            g.CRC32,
            Players = g.Players.Select(p => new { p.Name, p.Side, Active = true, p.Viewed, p.JoinDate }).ToList(),
            g.GameOver,
            g.GameOverDate
        }).ToList());
    }

    static string ListChallenges()
    {
        return Ok(challenges.Select(c => new
        {
            c.ChallengeID,
            ChallengerName = c.Challenger,
            c.PlayersNum,
            c.SidesNum,
            PlayerNext = (string)null,
            c.GameName,
            c.IssueDate,
            Private = !string.IsNullOrEmpty(c.Password),
            Invited = false,
            Paired = c.Paired != 0,
            c.ProductID,
            c.InitialTurnNum,
            CreatedBy = "Client",
            c.MiscData,
            c.MiscDataCRC32,
            Players = new[] { new { Name = c.Challenger, Side = c.ChallengerSide, JoinDate = c.IssueDate } }
        }).ToList());
    }

    static string IssueChallenge(string login, Dictionary<string, string> q, string body)
    {
        var c = new Challenge
        {
            ChallengeID = ++lastChallenge,
            Challenger = login,
            GameName = Get(q, "GameName"),
            Paired = Int(q, "Paired"),
            PlayersNum = Int(q, "PlayersNum"),
            SidesNum = Int(q, "SidesNum"),
            ProductID = Int(q, "ProductID"),
            InitialTurnNum = Int(q, "InitialTurnNum"),
            ChallengerSide = Int(q, "ChallengerSide"),
            Password = Get(q, "ChallengePassword"),
            MiscData = Get(q, "MiscData"),
            MiscDataCRC32 = UInt(q, "MiscDataCRC32"),
            FileSize = Int(q, "FileSize"),
            CRC32 = UInt(q, "CRC32"),
            File = body,
            IssueDate = Now()
        };
        challenges.Add(c);
        return "0\n" + c.ChallengeID;
    }

    static string AcceptChallenge(string login, Dictionary<string, string> q)
    {
        var c = challenges.FirstOrDefault(x => x.ChallengeID == Int(q, "ChallengeID"));
        if (c == null)
            return Error(UnknownChallenge, "accept_challenge.php", "no such open challenge");
        if (c.Challenger == login)
            return Error(OwnChallenge, "accept_challenge.php", "cannot accept an own challenge");
        if (!string.IsNullOrEmpty(c.Password) && c.Password != Get(q, "ChallengePassword"))
            return Error(WrongChallengePassword, "accept_challenge.php", "wrong challenge password");
        challenges.Remove(c);
        string now = Now();
        var g = new Game
        {
            ChallengeID = c.ChallengeID,
            InstanceID = ++lastInstance,
            GameName = c.GameName,
            StartDate = now,
            LastChangeDate = now,
            LastTurnDate = now,
            LastMovePlayer = "",
            LastDownloadDate = "",
            LastUploadDate = "",
            GameOverDate = "",
            TurnNum = c.InitialTurnNum,
            SidesNum = c.SidesNum,
            MiscData = Get(q, "MiscData") ?? c.MiscData,
            MiscDataCRC32 = q.ContainsKey("MiscData") ? UInt(q, "MiscDataCRC32") : c.MiscDataCRC32,
            FileSize = c.FileSize,
            CRC32 = c.CRC32,
            Instance = c.File
        };
        g.Players.Add(new Player { Name = c.Challenger, Side = c.ChallengerSide, JoinDate = c.IssueDate });
        g.Players.Add(new Player { Name = login, Side = Int(q, "PlayerSide"), JoinDate = now });
        var next = g.Players.FirstOrDefault(p => p.Name == Get(q, "PlayerNext")) ?? g.Players[0];
        g.TurnPlayer = next.Name;
        g.TurnSide = next.Side;
        games.Add(g);
        return "0";
    }

    static Game FindGame(string login, Dictionary<string, string> q)
    {
        return games.FirstOrDefault(x => x.InstanceID == Int(q, "InstanceID") && x.Players.Any(p => p.Name == login));
    }

    static string DownloadInstance(string login, Dictionary<string, string> q)
    {
        var g = FindGame(login, q);
        if (g == null)
            return Error(UnknownGame, "download_instance.php", "no such game");
        g.Players.First(p => p.Name == login).Viewed = true;
        g.LastDownloadDate = Now();
        return g.Instance ?? "";
    }

    static string UploadInstance(string login, Dictionary<string, string> q, string body)
    {
        var g = FindGame(login, q);
        if (g == null)
            return Error(UnknownGame, "upload_instance.php", "no such game");
        if (g.GameOver)
            return Error(GameIsOver, "upload_instance.php", "the game is over");
        bool resigns = Int(q, "Resigned") == 1 && Int(q, "GameOver") == 1;
        if (g.TurnPlayer != login && !resigns)
            return Error(NotYourTurn, "upload_instance.php", "not your turn");
        var me = g.Players.First(p => p.Name == login);
        var next = g.Players.FirstOrDefault(p => p.Name == Get(q, "PlayerNext")) ?? me;
        string now = Now();
        if (body != null)
        {
            g.Instance = body;
            g.FileSize = Int(q, "FileSize");
            g.CRC32 = UInt(q, "CRC32");
        }
        if (q.ContainsKey("MiscData"))
        {
            g.MiscData = Get(q, "MiscData");
            g.MiscDataCRC32 = UInt(q, "MiscDataCRC32");
        }
        g.TurnNum = Int(q, "TurnNum");
        g.TurnPlayer = next.Name;
        g.TurnSide = Int(q, "SideNext") > 0 ? Int(q, "SideNext") : next.Side;
        g.LastMovePlayer = login;
        g.LastTurnSide = me.Side;
        g.LastTurnDate = g.LastUploadDate = g.LastChangeDate = now;
        foreach (var p in g.Players)
            p.Viewed = p == me;
        if (Int(q, "GameOver") == 1)
        {
            g.GameOver = true;
            g.GameOverDate = now;
            g.WinningSide = Int(q, "WinningSide");
            g.Resigned = Int(q, "Resigned") == 1;
        }
        return "0";
    }

    // The client sends the challenge id as its only parameter.
    static string CancelChallenge(string login, Dictionary<string, string> q)
    {
        int id = q.ContainsKey("ChallengeID") || q.Count != 1 ? Int(q, "ChallengeID") : Int(q, q.Keys.First());
        var c = challenges.FirstOrDefault(x => x.ChallengeID == id && x.Challenger == login);
        if (c == null)
            return Error(UnknownChallenge, "cancel_challenge.php", "no such open challenge of yours");
        challenges.Remove(c);
        return "0";
    }
}
