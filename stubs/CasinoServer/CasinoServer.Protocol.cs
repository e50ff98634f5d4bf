// Stand-in for the game's online casino server: the protocol and the state. It answers
// gamingapi.php and jackpotapi.php with what src/Core/Net/CasinoClient.cs sends. Anything else
// gets "-1". The state is in memory only and guarded by one lock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CasinoServer
{
    public sealed partial class CasinoServer
    {
        /// <summary>Credits of a new account (the client's first-run default).</summary>
        public const int StartCredits = 2500;
        /// <summary>Rows at most in a jackpot_QueryHighscore reply (the client keeps 100).</summary>
        public const int MaxHighscoreRows = 100;
        const int MaxLogged = 1000;

        /// <summary>The free-credit wait that apiUpdateWait 1 starts (the client's WaitInterval).</summary>
        public static readonly TimeSpan WaitInterval = TimeSpan.FromMinutes(60);

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly object sync = new object();
        readonly Dictionary<string, CasinoPlayer> players = new Dictionary<string, CasinoPlayer>(StringComparer.Ordinal);
        readonly Dictionary<string, List<HighscoreRow>> highscores = new Dictionary<string, List<HighscoreRow>>(StringComparer.Ordinal);
        readonly Dictionary<string, string> jackpotNames = new Dictionary<string, string>(StringComparer.Ordinal);
        readonly List<PurchaseRecord> purchases = new List<PurchaseRecord>();
        readonly List<CasinoRequest> requests = new List<CasinoRequest>();
        int nextUserNo = 1;

        /// <summary>A copy of the account with this user ID, or null.</summary>
        public CasinoPlayer Player(string userId)
        {
            lock (sync)
            {
                CasinoPlayer p;
                return userId != null && players.TryGetValue(userId, out p) ? p.Copy() : null;
            }
        }

        /// <summary>Copies of all rows of a jackpot (the client's is "VALLALIN") in reply order.</summary>
        public IList<HighscoreRow> Highscores(string jackpotId)
        {
            lock (sync)
            {
                return SortedRows(jackpotId).Select(r => r.Copy()).ToList();
            }
        }

        /// <summary>The last answered requests (up to 1000), oldest first.</summary>
        public IList<CasinoRequest> Requests()
        {
            lock (sync)
            {
                return requests.ToList();
            }
        }

        /// <summary>
        /// The reply body for one request target (absolute or origin form) and POST body, as
        /// sent over HTTP; usable without a socket.
        /// </summary>
        public string Answer(string target, byte[] body)
        {
            string function = "";
            string command = "";
            string reply;
            try
            {
                reply = Dispatch(target ?? "", body ?? new byte[0], ref function, ref command);
            }
            catch (Exception)
            {
                reply = "-1"; // malformed input
            }
            lock (sync)
            {
                requests.Add(new CasinoRequest { Function = function, Command = command, Reply = reply });
                if (requests.Count > MaxLogged)
                    requests.RemoveAt(0);
            }
            return reply;
        }

        string Dispatch(string target, byte[] body, ref string function, ref string command)
        {
            // Absolute form "http://host/path?query" loses scheme and host; "*" and
            // "host:port" (CONNECT) are left without a known path.
            int scheme = target.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                int slash = target.IndexOf('/', scheme + 3);
                target = slash < 0 ? "/" : target.Substring(slash);
            }
            int q = target.IndexOf('?');
            string path = q < 0 ? target : target.Substring(0, q);
            Dictionary<string, string> args = ParseQuery(q < 0 ? "" : target.Substring(q + 1));
            function = Arg(args, "function");

            if (path == "/gamingapi.php")
            {
                // The cmd parameter, or the raw POST body for apiLogPurchase2, is
                // Base64(UTF-8) of fields joined with ';'.
                string encoded = function == "apiLogPurchase2" ? Encoding.UTF8.GetString(body) : Arg(args, "cmd");
                command = Encoding.UTF8.GetString(Convert.FromBase64String(encoded.Trim()));
                string[] f = command.Split(';');
                if (f.Length < 2 || f[0].Length == 0)
                    return "-1";
                lock (sync)
                {
                    return Gaming(function, f);
                }
            }
            if (path == "/jackpotapi.php")
            {
                command = q < 0 ? "" : Uri.UnescapeDataString(target.Substring(q + 1));
                string jackpotId = Arg(args, "jackpotID");
                if (jackpotId.Length == 0)
                    return "-1";
                lock (sync)
                {
                    return Jackpot(function, jackpotId, args);
                }
            }
            return "-1"; // also www.random.org/integers/ (QueryRandom), which the game never calls
        }

        // gamingapi.php; f[0] is the user ID. Fields after the fixed ones are joined again, so a
        // ';' inside a name, product list or receipt survives.
        string Gaming(string function, string[] f)
        {
            DateTime now = DateTime.Now;
            CasinoPlayer p;
            players.TryGetValue(f[0], out p);
            int value;

            switch (function)
            {
                case "apiLogin": // userID;userName;culture
                    if (p == null)
                    {
                        p = new CasinoPlayer();
                        p.UserId = f[0];
                        p.Name = f.Length > 2 ? Rest(f, 1, f.Length - 2) : f[1];
                        p.Credits = StartCredits;
                        p.Unlocked = "";
                        p.UserNo = nextUserNo++;
                        players.Add(p.UserId, p);
                    }
                    p.Culture = f.Length > 2 ? f[f.Length - 1] : "";
                    return LoginLine(p, now);

                case "apiUpdateCredits": // userID;credits
                    if (p == null || !int.TryParse(f[1], NumberStyles.Integer, Inv, out value))
                        return "-1";
                    p.Credits = value;
                    return "0";

                case "apiUpdateWait": // userID;0|1 (0 clears, any other value starts a full wait)
                    if (p == null || !int.TryParse(f[1], NumberStyles.Integer, Inv, out value))
                        return "-1";
                    p.WaitEnd = value == 0 ? (DateTime?)null : now + WaitInterval;
                    return "0";

                case "apiUpdateUserName": // userID;userName
                    if (p == null)
                        return "-1";
                    p.Name = Rest(f, 1, f.Length - 1);
                    return "0";

                case "apiUpdateUnlocked": // userID;p1@p2@...
                    if (p == null)
                        return "-1";
                    p.Unlocked = Rest(f, 1, f.Length - 1);
                    return "0";

                case "apiLogPurchase": // userID;productID;appID
                case "apiLogPurchase2": // userID;productID;appID;receipt
                    if (p == null)
                        return "-1";
                    bool v2 = function == "apiLogPurchase2";
                    purchases.Add(new PurchaseRecord
                    {
                        Function = function,
                        UserId = p.UserId,
                        ProductId = f[1],
                        AppId = f.Length > 2 ? (v2 ? f[2] : Rest(f, 2, f.Length - 1)) : "",
                        Receipt = v2 ? (f.Length > 3 ? Rest(f, 3, f.Length - 1) : "") : null,
                        Time = now
                    });
                    return "0";
            }
            return "-1";
        }

        // Username|Credits|Unlocked|NeedWait|WaitTime|WaitFlag|UserNo, with the wait as
        // running (1|remaining|0), elapsed (0|00:00:00|1) or none (0|00:00:00|0).
        static string LoginLine(CasinoPlayer p, DateTime now)
        {
            string needWait = "0", waitTime = "00:00:00", waitFlag = "0";
            if (p.WaitEnd.HasValue && p.WaitEnd.Value > now)
            {
                // Whole seconds rounded up, so a running wait never reads 00:00:00; hh:mm:ss
                // because the client uses TimeSpan.Parse ("600" would be 600 days).
                TimeSpan left = TimeSpan.FromSeconds(Math.Ceiling((p.WaitEnd.Value - now).TotalSeconds));
                if (left > WaitInterval)
                    left = WaitInterval;
                needWait = "1";
                waitTime = left.ToString(@"hh\:mm\:ss", Inv);
            }
            else if (p.WaitEnd.HasValue)
            {
                waitFlag = "1";
            }
            return Clean(p.Name) + "|" + p.Credits.ToString(Inv) + "|" + Clean(p.Unlocked) + "|"
                + needWait + "|" + waitTime + "|" + waitFlag + "|" + p.UserNo.ToString(Inv);
        }

        // jackpotapi.php: plain query parameters jackpotID, playerID, highscore, playerName.
        string Jackpot(string function, string jackpotId, Dictionary<string, string> args)
        {
            string playerId = Arg(args, "playerID");
            List<HighscoreRow> rows;
            if (!highscores.TryGetValue(jackpotId, out rows))
                rows = new List<HighscoreRow>();

            switch (function)
            {
                case "jackpot_UpdateHighscore": // keeps each player's best per day
                    int score;
                    if (playerId.Length == 0 || !int.TryParse(Arg(args, "highscore"), NumberStyles.Integer, Inv, out score))
                        return "-1";
                    DateTime today = DateTime.Now.Date;
                    HighscoreRow row = rows.FirstOrDefault(r => r.PlayerId == playerId && r.Date == today);
                    if (row == null)
                    {
                        // The name: the one given to this jackpot, else the account's.
                        string name;
                        CasinoPlayer p;
                        if (!jackpotNames.TryGetValue(jackpotId + "\n" + playerId, out name))
                            name = players.TryGetValue(playerId, out p) ? p.Name : "Player";
                        rows.Add(new HighscoreRow { PlayerId = playerId, PlayerName = name, Score = score, Date = today });
                        highscores[jackpotId] = rows;
                    }
                    else if (score > row.Score)
                    {
                        row.Score = score;
                    }
                    return "0";

                case "jackpot_UpdatePlayername": // renames the player's rows in this jackpot
                    if (playerId.Length == 0)
                        return "-1";
                    string newName = Arg(args, "playerName");
                    jackpotNames[jackpotId + "\n" + playerId] = newName;
                    foreach (HighscoreRow r in rows)
                    {
                        if (r.PlayerId == playerId)
                            r.PlayerName = newName;
                    }
                    return "0";

                case "jackpot_QueryHighscore": // PlayerName|Highscore|Date|PlayerID lines; "" when empty
                    return string.Join("\n", SortedRows(jackpotId).Take(MaxHighscoreRows).Select(r =>
                        Clean(r.PlayerName) + "|" + r.Score.ToString(Inv) + "|" + r.Date.ToString("yyyy-MM-dd", Inv) + "|" + Clean(r.PlayerId)));
            }
            return "-1";
        }

        // Best first; ties by the earlier day, then by name.
        IEnumerable<HighscoreRow> SortedRows(string jackpotId)
        {
            List<HighscoreRow> rows;
            if (jackpotId == null || !highscores.TryGetValue(jackpotId, out rows))
                return new HighscoreRow[0];
            return rows.OrderByDescending(r => r.Score).ThenBy(r => r.Date)
                .ThenBy(r => r.PlayerName, StringComparer.Ordinal).ToList();
        }

        // A reply field must not hold the separators the client splits on.
        static string Clean(string s)
        {
            return (s ?? "").Replace('|', '_').Replace('\r', '_').Replace('\n', '_');
        }

        static string Rest(string[] f, int first, int last)
        {
            return string.Join(";", f, first, last - first + 1);
        }

        static string Arg(Dictionary<string, string> args, string name)
        {
            string value;
            return args.TryGetValue(name, out value) ? value : "";
        }

        // name=value pairs split on '&', percent-decoded ('+' stays '+'); the last one wins.
        static Dictionary<string, string> ParseQuery(string query)
        {
            Dictionary<string, string> args = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string name = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                args[name] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return args;
        }
    }
}
