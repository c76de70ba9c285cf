/*
 * Signs the player in to App42 and reads the three-day leaderboards. Initialize builds the user
 * and scoreboard services, derives the account name from the game user id and tries to
 * authenticate. If that fails it creates the account, and either success path ends in
 * OnAuthenticated, which marks the user signed in and writes the profile. The query methods use
 * the services Initialize builds, so Initialize must run first. Each query looks up the
 * leaderboard of the current 72-hour period through GetLeaderboardName and returns the callback it
 * passed in.
 */
using System;
using System.Collections.Generic;
using Assets.App42;
using Assets.Scripts.Client.Common.App42Cloud;
using Assets.Scripts.Client.Common.User;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;
using App42User = com.shephertz.app42.paas.sdk.csharp.user.User;
using SellaRo.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Client.Common.App42Cloud
{
    /// <summary>
    /// The player's App42 account and the three-day leaderboards. Initialize signs the game user in
    /// (creating the App42 user the first time) and stores the nickname (Base64) and portrait id in
    /// the profile; each leaderboard is one App42 game per three-day period.
    /// </summary>
    public class App42ClientManager
    {
        private const string ApiKey = "YOUR_APP42_API_KEY";
        private const string SecretKey = "YOUR_APP42_SECRET_KEY";

        /// <summary>
        /// Created when the class is first used; all callers share this one manager.
        /// </summary>
        public static App42ClientManager Instance { get; } = new App42ClientManager();

        public bool UserAuthenticated { get; private set; }

        private string _userName;
        private UserService _userService;
        private ScoreBoardService _scoreBoardService;

        public void Initialize(int userId)
        {
            App42API.Initialize(ApiKey, SecretKey);
            _userService = App42API.BuildUserService();
            _scoreBoardService = App42API.BuildScoreBoardService();
            _userName = App42Common.GetUserName(userId);
            // Reset before the asynchronous sign-in, so callers see false until OnAuthenticated
            // runs.
            UserAuthenticated = false;
            var password = _userName;
            // Any authentication failure, not only a missing account, leads to CreateUser with the
            // same name and password; a successful creation also ends in OnAuthenticated.
            _userService.Authenticate(_userName, password, new App42CallbackItemBase(OnAuthenticated,
                ex => _userService.CreateUser(_userName, password, _userName + "@app42.invalid", new App42CallbackItemBase(OnAuthenticated, OnError))));
        }

        private void OnAuthenticated(object response)
        {
            UserAuthenticated = true;
            var userData = ClientUserDataManager.Instance.UserData;
            var user = new App42User { userName = _userName };
            // The nickname goes into the first-name field as Base64 of its UTF-8 bytes, e.g. "Al"
            // (0x41 0x6C) becomes "QWw="; a null nickname is stored as an empty string.
            user.GetProfile().SetFirstName(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userData.PlayerNickname ?? string.Empty)));
            // The portrait id goes into the mobile field as a decimal string.
            user.GetProfile().SetMobile(userData.PortraitId.ToString());
            // No success handler is given, so only a failed profile write leaves a trace, through
            // OnError.
            _userService.CreateOrUpdateProfile(user, new App42CallbackItemBase(null, OnError));
        }

        private static void OnError(Exception ex)
        {
            InGameDebugManager.Instance.Append("App42: " + ex.Message);
        }

        /// <summary>The App42 game that holds the leaderboard's scores of the current three-day period.</summary>
        public static string GetLeaderboardName(LeaderboardType type)
        {
            // Whole 72-hour periods since the leaderboard start; e.g. 150 hours after the start
            // gives 150 / 72 = 2.08, cast to 2, so the name is the type followed by "_2".
            var period = (int)((DateTime.UtcNow - App42Common.ThreeDaysLeaderboardStartTime).TotalHours / 72);
            return type + "_" + period;
        }

        public App42CallbackItemBase GetTopScores(LeaderboardType type, int max, Action<Game> onSuccess, Action<Exception> onError)
        {
            // The untyped response is cast to Game before it reaches the caller.
            var callback = new App42CallbackItemBase(game => onSuccess((Game)game), onError);
            _scoreBoardService.GetTopNRankers(GetLeaderboardName(type), max, callback);
            return callback;
        }

        public App42CallbackItemBase GetUsers(List<string> userNames, Action<IList<App42User>> onSuccess, Action<Exception> onError)
        {
            var callback = new App42CallbackItemBase(users => onSuccess((IList<App42User>)users), onError);
            _userService.GetUsers(userNames, callback);
            return callback;
        }

        public App42CallbackItemBase GetMyScoreAndRanking(LeaderboardType type, Action<Game> onSuccess, Action<Exception> onError)
        {
            var callback = new App42CallbackItemBase(game => onSuccess((Game)game), onError);
            // Looks up the rank of this client's own account name, set in Initialize.
            _scoreBoardService.GetUserRanking(GetLeaderboardName(type), _userName, callback);
            return callback;
        }
    }
}
