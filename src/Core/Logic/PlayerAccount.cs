/*
 * Keeps the player's credits, stake, daily highscore, unlocked products and free-refill wait
 * timer, stores them in a local data file and keeps them in step with a casino web service through
 * CasinoClient. LoadFromIsolatedStorage runs once per instance, then Net_Login sends a login whose
 * reply, like the reply to every request here, goes to Net_ClientResponse; that handler merges the
 * server's values, decides whether to refill or start a wait, saves, and sets LoggedIn. Update
 * counts the wait down only after login and while enabled, and Deactivate/Activate subtract time
 * spent suspended. Failed credit or product uploads are flagged and sent again after the next
 * successful response. One lazily created static instance is shared.
 */
using VALLALIN.Core.Info;
using VALLALIN.Core.Net;
using VALLALIN.Core.Serialization;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VALLALIN.Core.Logic
{
    //#####################################################################################################
    // Klasse PlayerAccount
    // 
    // 
    //#####################################################################################################
    public class PlayerAccount
    {
        //#####################################################################################################
        // Felder
        //
        //##e###################################################################################################
        public int Punktekonto = 2500;
        /// <summary>
        /// Best score of the current day: LoadFromIsolatedStorage resets it to 0 when the stored
        /// date is not today, and UpdateHighscore only ever raises it.
        /// </summary>
        public int Highscore = 0;
        public int Einsatz = 40;
        /// <summary>
        /// Stays -1 until a successful login reply supplies the server's user number.
        /// </summary>
        public int PlayerNo = -1;
        public string GameID = "VALLALIN";
        /// <summary>
        /// Static, so handlers see every query result; the second event argument is true only when
        /// an online query returned a nonzero error code.
        /// </summary>
        public static event EventHandler<QueryHighScoreEventArgs> OnQueryHighscore;
        /// <summary>
        /// Marks a highscore that still has to be uploaded; set when a new best is reached and set
        /// again when the upload reply reports a negative error code.
        /// </summary>
        public bool TransferHighscore = false;
        private bool senddata = true;
        private string playername = "Player";
        private const string AppID = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Remaining time until the next free refill; TimeSpan.Zero means no wait is running, which
        /// is what NeedWait tests.
        /// </summary>
        private TimeSpan waittime = TimeSpan.Zero;
        /// <summary>
        /// Length of a new wait started by Net_UpdateWait with a nonzero state.
        /// </summary>
        public TimeSpan WaitInterval = TimeSpan.FromMinutes(60);
        /// <summary>
        /// Unlocked product IDs, stored locally and sent to the server as one '@'-separated string.
        /// </summary>
        private List<string> products = new List<string>();
        /// <summary>
        /// Guards LoadFromIsolatedStorage so a second call keeps the in-memory values.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Cleared by Deactivate and set by Activate; Update does nothing while it is false.
        /// </summary>
        private bool enabled = true;
        private bool loginFailed = false;
        /// <summary>
        /// Set when the server rejected a credits upload; while true, the login reply keeps the
        /// local balance instead of the server's.
        /// </summary>
        private bool creditsUpdateFailed = false;
        /// <summary>
        /// Same role as creditsUpdateFailed for the unlocked-products list.
        /// </summary>
        private bool unlockedUpdateFailed = false;
        /// <summary>
        /// Moment of the last Deactivate while a wait was running; MinValue means none is recorded.
        /// </summary>
        private DateTime timeStamp = DateTime.MinValue;
        private DateTime highscoreDate = DateTime.MinValue;
        
        public string PlayerName
        {
            get
            {
                return playername;
            }
            set
            {
                if (playername != value)
                {
                    playername = value;
                    // A changed name flags the highscore display for refresh.
                    HighscoreNeedUpdate = true;
                }
            }
        }

        public bool SendData
        {
            get
            {
                return senddata;
            }
            set
            {
                if (senddata != value)
                {
                    senddata = value;
                    HighscoreNeedUpdate = true;
                }
            }
        }

        public HighscoreItems HighscoreOnline
        {
            get
            {
                // Slot 1 holds the list from the server, slot 0 the local list; both are created
                // in the constructor.
                return highscoreList[1];
            }
        }

        public HighscoreItems HighscoreOffline
        {
            get
            {
                return highscoreList[0];
            }
        }

        public HighscoreItems CurrentHighscore
        {
            get
            {
                // Online players see the server list, offline players only their local one.
                if (SendData)
                    return HighscoreOnline;
                else
                    return HighscoreOffline;
            }
        }
        
        public TimeSpan WaitTime
        {
            get
            {
                return waittime;
            }
        }

        public bool NeedWait
        {
            get
            {
                return !waittime.Equals(TimeSpan.Zero);
            }
        }

        public string FormattedWaitTime
        {
            get
            {
                var ti = WaitTime;

                // Minutes are the truncated total, not the hour-relative part, so 1 h 5 min 7 s
                // formats as "65:07".
                return Math.Truncate(ti.TotalMinutes).ToString("00") + ":" + WaitTime.Seconds.ToString("00");
            }
        }
        
        public string PlayerID;                                 // die eindeutige Benutzer-ID
        
        public bool HighscoreNeedUpdate = true;
        public bool Trial;
        public bool TrailLimitReached = false;
        /// <summary>
        /// Volatile so Update always reads the latest value written by the response handler.
        /// </summary>
        public volatile bool LoggedIn = false;
        //##### private Member #####################################################################################    

        private HighscoreItems[] highscoreList = new HighscoreItems[2];
        
        //#####################################################################################################
        // Konstruktor
        // 
        // 
        //#####################################################################################################
        public PlayerAccount()
        {
            highscoreList[0] = new HighscoreItems();
            highscoreList[1] = new HighscoreItems();
        }

        //#####################################################################################################
        // #Parameterliste
        // 
        //#####################################################################################################
        public int RefillValue = 1000;

        public event EventHandler OnFreeCreditsReceived;

        public void SaveToIsolatedStorage()
        {
            var data = new PersistentContainer();

            data.AsString("playername", PlayerName);
            data.AsString("playerid", PlayerID);
            data.AsInteger("punkte", Punktekonto);
            data.AsInteger("einsatz", Einsatz);
            data.AsBoolean("music", GameSettings.MusicOn);
            data.AsBoolean("sound", GameSettings.SoundOn);
            data.AsBoolean("senddata", SendData);
            data.AsTimeSpan("waittime", waittime);
            // A never-set date is saved as now, so the daily reset on the next load does not clear
            // today's score.
            data.AsDateTime("highscoredate", highscoreDate == DateTime.MinValue ? DateTime.Now : highscoreDate);
            data.AsInteger("highscore", Highscore);
            data.AsBoolean("loginfailed", loginFailed);
            data.AsBoolean("creditsupdatefailed", creditsUpdateFailed);

            if (products.Count > 0)
            {
                // Only written when non-empty; the loader treats a missing key as "no products".
                data.AsString("products", string.Join("@", products.ToArray()));
            }

            data.SaveToFile("VALLALIN.dat");
        }

        public void LoadFromIsolatedStorage()
        {
            if (loaded)
                return;

            // Defaults that stand when no data file exists; note the file path uses different
            // defaults (1000 credits, stake 10) for missing keys.
            Punktekonto = 2500;
            PlayerID = PhoneInfo.ANID;
            // Goes through the setter, so HighscoreNeedUpdate becomes true only if the name was
            // different.
            PlayerName = "Player";

            var data = new PersistentContainer();

            if (data.LoadFromFile("VALLALIN.dat"))
            {
                PlayerName = data.AsStringDef("playername", "Player");
                PlayerID = data.AsStringDef("playerid", PhoneInfo.ANID);
                Punktekonto = data.AsIntegerDef("punkte", 1000);
                Einsatz = data.AsIntegerDef("einsatz", 10);
                // Also through the setter, which flags the highscore for refresh on a change.
                SendData = data.AsBooleanDef("senddata", true);
                highscoreDate = data.AsDateTimeDef("highscoredate", DateTime.Now);
                Highscore = data.AsIntegerDef("highscore", 0);
                waittime = data.AsTimeSpanDef("waittime", TimeSpan.Zero);
                loginFailed = data.AsBooleanDef("loginfailed", false);
                creditsUpdateFailed = data.AsBooleanDef("creditsupdatefailed", false);

                if (data.AsStringDef("products", "") != "")
                {
                    products = data.AsString("products").Split('@').ToList();
                }

                GameSettings.MusicOn = data.AsBooleanDef("music", true);
                GameSettings.SoundOn = data.AsBooleanDef("sound", true);

                // Any calendar day other than today, earlier or later, starts a fresh daily
                // highscore.
                if (!DateTime.Now.Date.Equals(highscoreDate.Date))
                {
                    highscoreDate = DateTime.Now;
                    Highscore = 0;
                }

                // The local highscore list is only read when the main data file exists.
                HighscoreOffline.LoadFromIsolatedStorage("zennefen_vallalin_highscore");
            }

            loaded = true;
        }

        public void UpdateHighscore(int value)
        {
            if (value > Highscore)
            {
                Highscore = value;
                // Only a real improvement queues an upload; equal or lower scores change nothing.
                TransferHighscore = true;
            }
        }

        public void Net_UpdateHighscore()
        {
            if (Highscore > 0)
            {
                // Both lists get the entry even when offline, so the player's score shows in
                // whichever list is current.
                HighscoreOffline.AddUnique(PlayerID, PlayerName, DateTime.Now, Highscore);
                HighscoreOnline.AddUnique(PlayerID, PlayerName, DateTime.Now, Highscore);
                HighscoreNeedUpdate = true;

                // Upload only when online and a new best is pending; the reply handler clears or
                // keeps TransferHighscore.
                if (!SendData || !TransferHighscore)
                    return;

                var client = CasinoClient.Client;

                client.ApiUpdateHighscore(Net_ClientResponse);
            }
        }

        public void Net_QueryHighscore()
        {
            if (!SendData)
            {
                // Offline there is no request, so the event fires at once with the local count and
                // no error.
                if (OnQueryHighscore != null)
                    OnQueryHighscore(this, new QueryHighScoreEventArgs(HighscoreOffline.Count, false));
            }
            else
            {
                var client = CasinoClient.Client;
                client.ApiQueryHighscore(Net_ClientResponse);
            }
        }

        //#####################################################################################################
        //  Loginnachricht an Webcasino senden
        //
        //#####################################################################################################
        public void Net_Login()
        {
            // Reset before the request so Update pauses until the reply has been handled.
            LoggedIn = false;

            var client = CasinoClient.Client;
            
            // The culture's two-letter language code is sent with the ID and name.
            client.ApiLogin(PlayerID, PlayerName, Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName, Net_ClientResponse);
        }

        //#####################################################################################################
        //  Nachricht senden und Punktestand im Webcasino ändern
        //
        //#####################################################################################################
        public void Net_UpdateCredits()
        {
            var client = CasinoClient.Client;
            
            client.ApiUpdateCredits(PlayerID, Punktekonto, Net_ClientResponse);
        }

        //#################################################################################################
        //  Netzwerkanfrage an Webcasino senden
        //
        //#################################################################################################
        public void Net_LogPurchase(string productID, string receipt)
        {
            var client = CasinoClient.Client;

            client.ApiLogPurchase2(PlayerID, productID, AppID, receipt, Net_ClientResponse);
        }

        public void Net_UpdateUnlocked()
        {
            var client = CasinoClient.Client;

            client.ApiUpdateUnlocked(PlayerID, string.Join("@", products.ToArray()), Net_ClientResponse);
        }


        //#####################################################################################################
        //  TimeOut Wert aktualisieren
        //
        //#####################################################################################################
        public void Net_UpdateWait(int waitState)
        {
            // The local timer is set before the request, so the countdown runs whatever the server
            // replies.
            if (waitState == 0)
                waittime = TimeSpan.Zero;
            else
                waittime = WaitInterval;

            var client = CasinoClient.Client;

            client.ApiUpdateWait(PlayerID, waitState, Net_ClientResponse);
        }

        //#####################################################################################################
        //  Spielernamen aktualisieren
        //
        //#####################################################################################################
        public void Net_UpdateUserName()
        {
            var client = CasinoClient.Client;

            client.ApiUpdateUserName(PlayerID, PlayerName, Net_ClientResponse);
            client.ApiUpdateUserName2(Net_ClientResponse);
        }

        //#####################################################################################################
        //  Nachrichtenschleife behandeln
        //
        //#####################################################################################################
        protected void Net_ClientResponse(CasinoClientResponse response)
        {
            // Dispatches on the API method the reply belongs to; the retry step after the switch
            // runs for every reply.
            switch (response.MethodName)
            {
                // Antwort zur Loginnachricht
                case "apiLogin":
                    // On failure the game carries on with local values: the flag is saved and
                    // LoggedIn is still set so Update runs.
                    if (response.ErrorCode != 0)
                    {
                        loginFailed = true;
                        SaveToIsolatedStorage();
                        LoggedIn = true;
                        break;
                    }
                    
                    loginFailed = false;

                    PlayerNo = response.AsInteger("UserNo");
                    // Written to the field, bypassing the setter, so a server name does not flag a
                    // highscore refresh.
                    playername = response.AsString("Username");

                    if (!creditsUpdateFailed)
                        Punktekonto = response.AsInteger("Credits");

                    // True when the balance cannot pay one stake, e.g. 30 credits with stake 40.
                    var isFirstGame = Punktekonto < Einsatz;
                    
                    if (response.AsInteger("NeedWait") == 1)
                    {
                        waittime = response.AsTimeSpan("WaitTime");

                        // The server wait only stands if the player is broke; a player who can
                        // still bet has it cleared locally and on the server.
                        if (!isFirstGame)
                        {
                            waittime = TimeSpan.Zero;
                            Net_UpdateWait(0);
                        }
                    }
                    else
                    {
                        // A broke player whose server flag says the wait has passed is refilled
                        // now, e.g. 30 + 1000 = 1030 credits, and the wait is cleared.
                        if (response.AsInteger("WaitFlag") == 1 && isFirstGame)
                        {
                            Punktekonto += RefillValue;
                            Net_UpdateCredits();
                            Net_UpdateWait(0);
                        }
                        else
                        {
                            // Otherwise a broke player starts a new wait of WaitInterval, and
                            // anyone else has the wait cleared.
                            if (isFirstGame)
                                Net_UpdateWait(1);
                            else
                                Net_UpdateWait(0);
                        }
                    }

                    // Server products replace the local list unless a local upload failed, in
                    // which case the local list wins and is re-sent.
                    if (!unlockedUpdateFailed)
                    {
                        if (response.AsString("Unlocked") != "")
                            products = response.AsString("Unlocked").Split('@').ToList();
                    }

                    SaveToIsolatedStorage();
                    
                    LoggedIn = true;

                    break;

                // Antwort zum Highscore
                case "jackpot_QueryHighscore":

                    // Cleared before the error check, so a failed query leaves an empty online
                    // list.
                    HighscoreOnline.Clear();

                    if (response.ErrorCode == 0)
                    {
                        for (int i = 0; i < response.ItemCount; i++)
                        {
                            var cont = response.Items(i);
                            HighscoreOnline.Add(cont.AsString("PlayerID"), cont.AsString("PlayerName"), cont.AsDateTime("Date"), cont.AsInteger("Highscore"), false);
                        }
                    }

                    if (OnQueryHighscore != null)
                        OnQueryHighscore(this, new QueryHighScoreEventArgs(HighscoreOnline.Count, response.ErrorCode == 0 ? false : true));

                    break;

                // Antwort
                case "jackpot_UpdateHighscore":
                    // A negative code keeps the highscore pending so the next Net_UpdateHighscore
                    // sends it again.
                    if (response.ErrorCode < 0)
                        TransferHighscore = true;
                    else
                        TransferHighscore = false;

                    break;

                case "apiUpdateCredits":
                    creditsUpdateFailed = response.errorCode < 0;
                    break;

                case "apiUpdateUnlocked":
                    unlockedUpdateFailed = response.errorCode < 0;
                    break;
            }

            // Any successful reply retries uploads that failed earlier; a failing retry's own
            // reply has a nonzero code, so it does not start another retry at once.
            if (response.ErrorCode == 0)
            {
                if (creditsUpdateFailed)
                    Net_UpdateCredits();

                if (unlockedUpdateFailed)
                    Net_UpdateUnlocked();
            }
        }

        public void Update(GameTime gameTime)
        {                 
            if (!LoggedIn)
                return;

            if (!enabled)
                return;

            if (NeedWait)
            {
               // Counts down by game time only while logged in and active.
               waittime -= gameTime.ElapsedGameTime;

               // Net_UpdateWait(0) resets the timer to zero, so the refill happens once per wait.
               if (waittime <= TimeSpan.Zero)
               {
                   Punktekonto += RefillValue;
                   Net_UpdateCredits();
                   Net_UpdateWait(0);

                   if (OnFreeCreditsReceived != null)
                       OnFreeCreditsReceived(this, EventArgs.Empty);
               }
            }
        }

        public void Activate()
        {
            if (NeedWait)
            {
                // Suspension time is subtracted only when a Deactivate was recorded and less than
                // 60 minutes have passed; longer absences leave the wait unchanged.
                if (timeStamp > DateTime.MinValue && DateTime.Now - timeStamp < TimeSpan.FromMinutes(60))
                {
                    // Clamps at zero: 20 min left and 25 min away gives zero and an immediate
                    // refill, 5 min away leaves 15 min.
                    if (waittime - (DateTime.Now - timeStamp) < TimeSpan.Zero)
                        waittime = TimeSpan.Zero;
                    else
                        waittime -= DateTime.Now - timeStamp;

                    // Clearing the stamp keeps the same absence from being subtracted twice.
                    timeStamp = DateTime.MinValue;
                    
                    if (waittime <= TimeSpan.Zero)
                    {
                        Punktekonto += RefillValue;
                        Net_UpdateCredits();
                        Net_UpdateWait(0);

                        if (OnFreeCreditsReceived != null)
                            OnFreeCreditsReceived(this, EventArgs.Empty);
                    }
                }
            }
            enabled = true;
        }

        public void Deactivate()
        {
            // Stops the countdown in Update; the time stamp lets Activate account for the pause.
            enabled = false;

            if (NeedWait)
                timeStamp = DateTime.Now;
        }

        public bool ProductIsActive(string productID)
        {
            return products.Contains(productID);
        }

        public void ActivateProduct(string productID)
        {
            // Only changes the in-memory list; SaveToIsolatedStorage writes it and
            // Net_UpdateUnlocked sends it.
            products.Add(productID);
        }

        private static PlayerAccount instance = null;

        public static PlayerAccount Instance
        {
            get
            {
                // Created on first access; after ReleaseInstance the next access builds a fresh
                // account with default values and an unloaded state.
                if (instance == null)
                {
                    instance = new PlayerAccount();
                }

                return instance;
            }
        }
        
        public static void ReleaseInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }
    }
}
