/*
 * Network client contract in which every call takes an Action<CasinoClientResponse> to receive its
 * reply and returns a bool. Calls cover random number queries, login with user ID, name and
 * culture, credits, purchase logging, unlocked content, wait state, user name and highscores;
 * QueryRandom passes min, max, num and user.
 */
using System;

namespace VALLALIN.Core.Net
{
    public interface ICasinoClient
    {
        bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response);
        bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response);
        bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response);
        bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response);
        bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response);
        bool ApiUpdateUserName(string userID, string userName, Action<CasinoClientResponse> response);
        bool ApiUpdateUserName2(Action<CasinoClientResponse> response);
        bool ApiQueryHighscore(Action<CasinoClientResponse> repsonse);
        bool ApiUpdateHighscore(Action<CasinoClientResponse> repsonse);
    }
}
