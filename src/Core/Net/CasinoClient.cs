/*
 * Wraps a remote game server in asynchronous HTTP POST calls, each of which reports back through
 * an Action<CasinoClientResponse>. Most Api* methods join their arguments with semicolons, pass
 * them through SecurityHelper.Encrypt and send the result as the cmd query parameter. The jackpot
 * calls instead send PlayerAccount values as plain escaped parameters to a second endpoint. Each
 * call packs the request, callback and method name into a CasinoClientState, starts the request
 * and returns true once it is under way. A Process*Response handler then reads the body: a
 * whole-body integer becomes errorCode, other text is parsed into named fields, and failures yield
 * -1.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace VALLALIN.Core.Net
{
    /// <summary>
    /// Reached through the lazily created Client property; the class holds no per-call data, since
    /// everything about a call travels in the async state object.
    /// </summary>
    public class CasinoClient : ICasinoClient
    {
        /// <summary>
        /// Backing field for Client; null until Client is first read.
        /// </summary>
        static CasinoClient instance;

        /// <summary>
        /// Joins values with ';' between neighbours and none at the ends, e.g. {"42","Bob","en-US"}
        /// gives "42;Bob;en-US". An empty array gives "", and a null element adds nothing but still
        /// gets its separator.
        /// </summary>
        protected string CreateCommand(string[] values)
        {
            string cmd = "";
            for(int i = values.GetLowerBound(0); i <= values.GetUpperBound(0); i++)
            {
                cmd += values[i];
                if (i < values.GetUpperBound(0))
                    cmd += ";";
            }
            return cmd;
        }

        /// <summary>
        /// Builds the game-endpoint URI from function=method, then one &amp;name=value pair per
        /// index. names and values must have identical bounds or null is returned. Only values are
        /// escaped and a null value is sent as empty, so {"cmd"} with {"a b"} appends
        /// &amp;cmd=a%20b.
        /// </summary>
        protected Uri CreateMethodUri(string method, string[] names, string[] values)
        {
            if(names.GetLowerBound(0) != values.GetLowerBound(0) || names.GetUpperBound(0) != values.GetUpperBound(0))
                return null;
            string uri = "http://api.example/gamingapi.php?function=" + method;
            for(int i = names.GetLowerBound(0); i <= names.GetUpperBound(0); i++)
            {
                uri += "&" + names[i] + "=" + Uri.EscapeDataString(values[i] ?? "");
            }
            return new Uri(uri);
        }

        /// <summary>
        /// Starts a POST with a caller-supplied callback and state. If the bounds differ no request
        /// is sent, and any exception is caught and discarded, so the caller gets no sign of
        /// failure either way.
        /// </summary>
        protected void ExecuteMethod(string method, string[] names, string[] values, AsyncCallback callback, object state)
        {
            try
            {
                Uri uri = CreateMethodUri(method, names, values);
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    // The request has no body; all data rides in the query string.
                    req.Method = "POST";
                    req.BeginGetResponse(callback, state);
                }
            }
            catch { }
        }

        /// <summary>
        /// Same construction as CreateMethodUri but for the jackpot endpoint; the jackpot calls
        /// below pass plain, unencrypted values through it.
        /// </summary>
        protected Uri CreateMethodUri2(string method, string[] names, string[] values)
        {
            if (names.GetLowerBound(0) != values.GetLowerBound(0) || names.GetUpperBound(0) != values.GetUpperBound(0))
                return null;
            string uri = "http://api.example/jackpotapi.php?function=" + method;
            for (int i = names.GetLowerBound(0); i <= names.GetUpperBound(0); i++)
            {
                uri += "&" + names[i] + "=" + Uri.EscapeDataString(values[i] ?? "");
            }
            return new Uri(uri);
        }

        /// <summary>
        /// Creates the shared instance on the first read and returns that same instance on every
        /// later read.
        /// </summary>
        public static ICasinoClient Client
        {
            get { if (instance == null)instance = new CasinoClient(); return instance; }
        }

        #region ICasinoClient Member

        /// <summary>
        /// Handler for calls whose reply is a bare status number: the whole body is parsed as an
        /// Int32 into errorCode, so "0" gives 0 and "OK" gives -1. A failed request or read also
        /// gives -1.
        /// </summary>
        protected void ProcessDefaultResponse(IAsyncResult r)
        {
            CasinoClientState state = r.AsyncState as CasinoClientState;
            // The response is created before the try so the catch can still fill it in and hand it
            // to the callback.
            CasinoClientResponse response = state.CreateResponse();

            try
            {
                HttpWebResponse resp = state.request.EndGetResponse(r) as HttpWebResponse;
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    string status = sr.ReadToEnd();
                    int result = 0;
                    if (!Int32.TryParse(status, out result))
                        result = -1;
                    response.errorCode = result;
                }
            }
            catch 
            {
                response.errorCode = -1;
            }
            // The callback sits after the try/catch, so it runs once whether the request succeeded
            // or failed.
            state.callback(response);
        }

        /// <summary>
        /// A body that parses as a whole integer is taken as an error code. Otherwise the first
        /// line goes through DateTime.Parse and is returned as timestamp, together with the dwUser
        /// value kept in the state. An unparseable date lands in the catch and yields -1.
        /// </summary>
        protected void ProcessQueryTimespanResponse(IAsyncResult r)
        {
            CasinoClientState state = r.AsyncState as CasinoClientState;
            CasinoClientResponse response = state.CreateResponse();

            try
            {
                HttpWebResponse resp = state.request.EndGetResponse(r) as HttpWebResponse;
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    string status = sr.ReadToEnd();
                    int result = 0;
                    if (Int32.TryParse(status, out result))
                    {
                        response.errorCode = result;
                        state.callback(response);
                    }
                    else
                    {
                        using (StringReader reader = new StringReader(status))
                        {
                            response.AsDateTime("timestamp", DateTime.Parse(reader.ReadLine()));
                            response.AsInteger("dwUser", state.dwUser);
                            response.errorCode = 0;
                            state.callback(response);
                        }
                    }
                }
            }
            catch
            {
                response.errorCode = -1;
                state.callback(response);
            }
        }

        /// <summary>
        /// Sends userID, userName and culture as one encrypted cmd and routes the reply to
        /// ProcessApiLoginResponse. True means the request was started, not that login worked; the
        /// outcome arrives only through the callback. Encryption runs before the try, so an
        /// exception there reaches the caller instead of producing false.
        /// </summary>
        public bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response)
        {
            string cmd = CreateCommand(new string[]{userID, userName, culture});
            string secureCmd = SecurityHelper.Encrypt(cmd);
            try
            {

                Uri uri = CreateMethodUri("apiLogin", new string[] { "cmd" }, new string[] { secureCmd });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    // The state object is the only link between this call and its handler, which
                    // needs request to call EndGetResponse and callback to report.
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "apiLogin";
                    req.BeginGetResponse(new AsyncCallback(ProcessApiLoginResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// A whole-body integer is an error code; otherwise the first line is split on '|' and its
        /// first seven fields are copied in order as Username, Credits, Unlocked, NeedWait,
        /// WaitTime, WaitFlag and UserNo, all as strings. A line with fewer than seven fields
        /// throws inside the try and the callback gets -1; extra fields and later lines are
        /// ignored.
        /// </summary>
        protected void ProcessApiLoginResponse(IAsyncResult r)
        {
            CasinoClientState state = r.AsyncState as CasinoClientState;
            CasinoClientResponse response = state.CreateResponse();

            try
            {
                HttpWebResponse resp = state.request.EndGetResponse(r) as HttpWebResponse;
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    string login = sr.ReadToEnd();
                    int result = 0;
                    // A server status such as "3" ends here and is passed on as errorCode 3 with
                    // no fields set.
                    if (Int32.TryParse(login, out result))
                    {
                        response.errorCode = result;
                        state.callback(response);
                    }
                    else
                    {
                        using (StringReader reader = new StringReader(login))
                        {
                            string[] lines = reader.ReadLine().Split(new char[] { '|' });
                            response.AsString("Username", lines[0]);
                            response.AsString("Credits", lines[1]);
                            response.AsString("Unlocked", lines[2]);
                            response.AsString("NeedWait", lines[3]);
                            response.AsString("WaitTime", lines[4]);
                            response.AsString("WaitFlag", lines[5]);
                            response.AsString("UserNo", lines[6]);
                            response.errorCode = 0;
                            state.callback(response);
                        }
                    }
                }
            }
            catch
            {
                response.errorCode = -1;
                state.callback(response);
            }
        }

        /// <summary>
        /// Sends userID;credits encrypted as cmd; the reply is a bare status number handled by
        /// ProcessDefaultResponse.
        /// </summary>
        public bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response)
        {
            string cmd = CreateCommand(new string[] { userID, credits.ToString() });
            string secureCmd = SecurityHelper.Encrypt(cmd);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateCredits", new string[] { "cmd" }, new string[] { secureCmd });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "apiUpdateCredits";
                    req.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Sends userID;productID;appID encrypted as cmd, with a status-number reply. The receipt
        /// argument is not part of this command; ApiLogPurchase2 is the variant that carries it.
        /// </summary>
        public bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            string cmd = CreateCommand(new string[] { userID, productID, appID});
            string secureCmd = SecurityHelper.Encrypt(cmd);
            try
            {
                
                Uri uri = CreateMethodUri("apiLogPurchase", new string[] { "cmd"}, new string[] { secureCmd });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "apiLogPurchase";
                    req.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Unlike the other calls, this one sends its data in the POST body. The command
        /// userID;productID;appID;receipt is UTF-8 encoded, Base64-wrapped and written by
        /// ProcessRequestStream, and only after that is the response requested. The URI carries
        /// just the function name.
        /// </summary>
        public bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            string cmd = CreateCommand(new string[] { userID, productID, appID, receipt });
            string secureCmd = SecurityHelper.Encrypt(cmd);
            try
            {

                Uri uri = new Uri("http://api.example/gamingapi.php?function=apiLogPurchase2");
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "apiLogPurchase2";
                    // PostRequestObject carries the request, the state for the later response
                    // handler and the body text across the two async steps.
                    req.BeginGetRequestStream(new AsyncCallback(ProcessRequestStream), new PostRequestObject(req, state, Convert.ToBase64String(Encoding.UTF8.GetBytes(cmd))));
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Sends userID;unlocked encrypted as cmd; the reply is handled as a status number.
        /// </summary>
        public bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response)
        {
            string cmd = CreateCommand(new string[] { userID, unlocked });
            string secureCmd = SecurityHelper.Encrypt(cmd);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateUnlocked", new string[] { "cmd" }, new string[] { secureCmd });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "apiUpdateUnlocked";
                    req.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Sends userID;userName encrypted as cmd; the reply is handled as a status number.
        /// </summary>
        public bool ApiUpdateUserName(string userID, string userName, Action<CasinoClientResponse> response)
        {
            string cmd = CreateCommand(new string[] { userID, userName });
            string secureCmd = SecurityHelper.Encrypt(cmd);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateUserName", new string[] { "cmd" }, new string[] { secureCmd });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "apiUpdateUserName";
                    req.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Jackpot form of the name update. It takes no data arguments and reads GameID, PlayerID
        /// and PlayerName from PlayerAccount.Instance at call time, sending them unencrypted as
        /// jackpotID, playerID and playerName.
        /// </summary>
        public bool ApiUpdateUserName2(Action<CasinoClientResponse> response)
        {
            try
            {
                Uri uri = CreateMethodUri2("jackpot_UpdatePlayername", new string[] { "jackpotID", "playerID", "playerName" }, new string[] { VALLALIN.Core.Logic.PlayerAccount.Instance.GameID, VALLALIN.Core.Logic.PlayerAccount.Instance.PlayerID, VALLALIN.Core.Logic.PlayerAccount.Instance.PlayerName });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "jackpot_UpdatePlayername";
                    req.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Second step of ApiLogPurchase2: it finishes getting the request stream, writes the body
        /// as UTF-8 and closes the stream so the body is complete. It then requests the response
        /// with the original state, so ProcessDefaultResponse reports to the caller's callback.
        /// </summary>
        protected void ProcessRequestStream(IAsyncResult r)
        {
            PostRequestObject req = r.AsyncState as PostRequestObject;
            Stream stream = req.Request.EndGetRequestStream(r);
            byte[] bytes = Encoding.UTF8.GetBytes(req.Data);
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();

            req.Request.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), req.State);
        }

        /// <summary>
        /// Sends userID;waitState encrypted as cmd; the reply is handled as a status number.
        /// </summary>
        public bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response)
        {
            string cmd = CreateCommand(new string[] { userID, waitState.ToString() });
            string secureCmd = SecurityHelper.Encrypt(cmd);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateWait", new string[] { "cmd" }, new string[] { secureCmd });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "apiUpdateWait";
                    req.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        

        
        /// <summary>
        /// Sends the current player's Highscore with GameID and PlayerID to the jackpot endpoint,
        /// all read from PlayerAccount.Instance when the call is made.
        /// </summary>
        public bool ApiUpdateHighscore(Action<CasinoClientResponse> response)
        {
            try
            {
                Uri uri = CreateMethodUri2("jackpot_UpdateHighscore", new string[] { "jackpotID", "playerID", "highscore" }, new string[] { VALLALIN.Core.Logic.PlayerAccount.Instance.GameID, VALLALIN.Core.Logic.PlayerAccount.Instance.PlayerID, VALLALIN.Core.Logic.PlayerAccount.Instance.Highscore.ToString() });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "jackpot_UpdateHighscore";
                    req.BeginGetResponse(new AsyncCallback(ProcessDefaultResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Requests the score list for the current GameID; the reply goes to
        /// ProcessQueryHighscoreResponse.
        /// </summary>
        public bool ApiQueryHighscore(Action<CasinoClientResponse> response)
        {
            try
            {
                Uri uri = CreateMethodUri2("jackpot_QueryHighscore", new string[] { "jackpotID" }, new string[] { VALLALIN.Core.Logic.PlayerAccount.Instance.GameID });
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "jackpot_QueryHighscore";
                    req.BeginGetResponse(new AsyncCallback(ProcessQueryHighscoreResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Asks an external integer service for num integers between min and max, one per line in
        /// plain decimal. user is stored as dwUser and echoed back in the response, so a caller
        /// with several requests in flight can tell the replies apart.
        /// </summary>
        public bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response)
        {
            try
            {
                Uri uri = new Uri("http://www.random.org/integers/?num=" + num.ToString() + "&min=" + min.ToString() + "&max=" + max.ToString() + "&col=1&base=10&format=plain&rnd=new");
                if (uri != null)
                {
                    HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
                    req.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = req;
                    state.callback = response;
                    state.methodName = "QueryRandom";
                    state.dwUser = user;
                    req.BeginGetResponse(new AsyncCallback(ProcessQueryRandomResponse), state);
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Turns a multi-line reply into index0, index1 and so on, with count set to the number of
        /// lines. For example, the body "3\n9\n" fails the whole-body integer parse and yields
        /// index0 "3", index1 "9" and count 2; the values stay strings.
        /// </summary>
        protected void ProcessQueryRandomResponse(IAsyncResult r)
        {
            CasinoClientState state = r.AsyncState as CasinoClientState;
            CasinoClientResponse response = state.CreateResponse();

            try
            {
                HttpWebResponse resp = state.request.EndGetResponse(r) as HttpWebResponse;
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    string status = sr.ReadToEnd();
                    int result = 0;
                    if (Int32.TryParse(status, out result))
                    {
                        response.errorCode = result;
                        state.callback(response);
                    }
                    else
                    {
                        using (StringReader reader = new StringReader(status))
                        {
                            int index = 0;
                            string q = null;
                            while((q = reader.ReadLine()) != null)
                            {
                                response.AsString("index" + index.ToString(), q);
                                index++;
                            }
                            response.AsInteger("dwUser", state.dwUser);
                            response.AsInteger("count", index);
                            response.errorCode = 0;
                            state.callback(response);
                        }
                    }
                }
            }
            catch
            {
                response.errorCode = -1;
                state.callback(response);
            }
        }

        /// <summary>
        /// Each line must be name|score|date|id, and each line gets one container holding
        /// PlayerName, Highscore, Date and PlayerID as strings; count is the number of lines. An
        /// empty body gives count 0 with errorCode 0, while any line with fewer than four fields
        /// throws and the whole reply becomes -1.
        /// </summary>
        protected void ProcessQueryHighscoreResponse(IAsyncResult r)
        {
            CasinoClientState state = r.AsyncState as CasinoClientState;
            CasinoClientResponse response = state.CreateResponse();

            try
            {
                HttpWebResponse resp = state.request.EndGetResponse(r) as HttpWebResponse;
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    string status = sr.ReadToEnd();
                    int result = 0;
                    if (Int32.TryParse(status, out result))
                    {
                        response.errorCode = result;
                        state.callback(response);
                    }
                    else
                    {
                        using (StringReader reader = new StringReader(status))
                        {
                            int index = 0;
                            string q = null;
                            while ((q = reader.ReadLine()) != null)
                            {
                                string[] qq = q.Split(new char[] { '|' });
                                var p = response.AddContainer();
                                p.AsString("PlayerName", qq[0]);
                                p.AsString("Highscore", qq[1]);
                                p.AsString("Date", qq[2]);
                                p.AsString("PlayerID", qq[3]);
                                index++;
                            }
                            // dwUser is echoed from the state; ApiQueryHighscore does not set it.
                            response.AsInteger("dwUser", state.dwUser);
                            response.AsInteger("count", index);
                            response.errorCode = 0;
                            state.callback(response);
                        }
                    }
                }
            }
            catch
            {
                response.errorCode = -1;
                state.callback(response);
            }
        }

        

        #endregion
    }
}
