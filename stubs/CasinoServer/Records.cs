// Stand-in for the game's online casino server: the records it keeps. The server hands out
// copies, so what a test reads never changes under it.
using System;

namespace CasinoServer
{
    /// <summary>One account (gamingapi.php), keyed by the client's user ID.</summary>
    public sealed class CasinoPlayer
    {
        public string UserId { get; internal set; }
        public string Name { get; internal set; }
        public int Credits { get; internal set; }
        /// <summary>Product IDs joined with '@', as the client sends them ("" for none).</summary>
        public string Unlocked { get; internal set; }
        /// <summary>When the running or elapsed free-credit wait ends; null when none is set.</summary>
        public DateTime? WaitEnd { get; internal set; }
        public int UserNo { get; internal set; }
        /// <summary>The culture code of the last login ("de", "en", "iv" ...).</summary>
        public string Culture { get; internal set; }

        internal CasinoPlayer Copy()
        {
            return (CasinoPlayer)MemberwiseClone();
        }
    }

    /// <summary>One highscore row (jackpotapi.php): a player's best score of one day.</summary>
    public sealed class HighscoreRow
    {
        public string PlayerId { get; internal set; }
        public string PlayerName { get; internal set; }
        public int Score { get; internal set; }
        /// <summary>The day (time of day zero).</summary>
        public DateTime Date { get; internal set; }

        internal HighscoreRow Copy()
        {
            return (HighscoreRow)MemberwiseClone();
        }
    }

    /// <summary>One logged purchase (apiLogPurchase or apiLogPurchase2).</summary>
    public sealed class PurchaseRecord
    {
        public string Function { get; internal set; }
        public string UserId { get; internal set; }
        public string ProductId { get; internal set; }
        public string AppId { get; internal set; }
        /// <summary>Null for apiLogPurchase, which does not send the receipt.</summary>
        public string Receipt { get; internal set; }
        public DateTime Time { get; internal set; }
    }

    /// <summary>One answered request, for tests that check what the game sent.</summary>
    public sealed class CasinoRequest
    {
        /// <summary>The function parameter ("" when missing).</summary>
        public string Function { get; internal set; }
        /// <summary>Decoded cmd (or POST body) for gamingapi.php; the unescaped query otherwise.</summary>
        public string Command { get; internal set; }
        /// <summary>The body sent back.</summary>
        public string Reply { get; internal set; }
    }
}
