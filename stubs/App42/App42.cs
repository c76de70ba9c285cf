// Stand-in for the App42 cloud SDK (com.shephertz.app42.paas.sdk.csharp, .game, .user): keeps users, profiles and
// leaderboard scores in memory and answers each call at once through its callback; rankings are sorted for real.
using System;
using System.Collections.Generic;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public interface App42CallBack
    {
        void OnSuccess(object response);
        void OnException(Exception ex);
    }

    public class App42Exception : Exception
    {
        readonly int _appErrorCode;
        public App42Exception(string message, int appErrorCode) : base(message) { _appErrorCode = appErrorCode; }
        public int GetAppErrorCode() => _appErrorCode;
    }

    public static class App42API
    {
        public static bool Initialized { get; private set; }
        /// <summary>
        /// Only marks the API as initialized and ignores both keys, whereas the App42 SDK keeps
        /// them to authenticate its calls to the cloud service.
        /// </summary>
        public static void Initialize(string apiKey, string secretKey) => Initialized = true;
        public static ScoreBoardService BuildScoreBoardService() => new ScoreBoardService();
        public static UserService BuildUserService() => new UserService();
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.game
{
    public class Game
    {
        public IList<Score> scoreList = new List<Score>();

        public class Score
        {
            public string userName;
            public string rank;
            public double value;
            internal long order;
            public string GetUserName() => userName;
            public double GetValue() => value;
        }
    }

    /// <summary>Leaderboards by game name; a user's rank is that of their best score (earlier first on ties).</summary>
    public class ScoreBoardService
    {
        static readonly Dictionary<string, List<Game.Score>> Boards = new Dictionary<string, List<Game.Score>>();
        static long _saved;

        public void SaveUserScore(string gameName, string userName, double score, App42CallBack callBack)
        {
            if (!Boards.TryGetValue(gameName, out var board)) Boards[gameName] = board = new List<Game.Score>();
            var saved = new Game.Score { userName = userName, value = score, order = ++_saved };
            board.Add(saved);
            callBack.OnSuccess(new Game { scoreList = { Copy(saved, null) } });
        }

        public void GetTopNRankers(string gameName, int max, App42CallBack callBack)
        {
            var ranked = Ranked(gameName);
            if (ranked.Count == 0) callBack.OnException(new App42Exception("No scores for " + gameName, 404));
            else callBack.OnSuccess(new Game { scoreList = ranked.Take(max).ToList() });
        }

        public void GetUserRanking(string gameName, string userName, App42CallBack callBack)
        {
            var mine = Ranked(gameName).FirstOrDefault(s => s.userName == userName);
            if (mine == null) callBack.OnException(new App42Exception("No score of " + userName + " in " + gameName, 404));
            else callBack.OnSuccess(new Game { scoreList = { mine } });
        }

        static List<Game.Score> Ranked(string gameName) =>
            (Boards.TryGetValue(gameName, out var board) ? board : new List<Game.Score>())
            .GroupBy(s => s.userName)
            .Select(g => g.OrderByDescending(s => s.value).ThenBy(s => s.order).First())
            .OrderByDescending(s => s.value).ThenBy(s => s.order)
            .Select((s, i) => Copy(s, (i + 1).ToString()))
            .ToList();

        static Game.Score Copy(Game.Score s, string rank) => new Game.Score { userName = s.userName, value = s.value, order = s.order, rank = rank };
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.user
{
    public class User
    {
        public string userName;
        public string email;
        internal string password;
        Profile _profile = new Profile();

        public Profile GetProfile() => _profile;

        public class Profile
        {
            string _firstName, _mobile;
            public string GetFirstName() => _firstName;
            public void SetFirstName(string firstName) => _firstName = firstName;
            public string GetMobile() => _mobile;
            public void SetMobile(string mobile) => _mobile = mobile;
        }

        /// <summary>A copy as the service hands it out, so changing it changes nothing stored.</summary>
        internal User Copy()
        {
            var copy = new User { userName = userName, email = email };
            copy._profile.SetFirstName(_profile.GetFirstName());
            copy._profile.SetMobile(_profile.GetMobile());
            return copy;
        }
    }

    public class UserService
    {
        static readonly Dictionary<string, User> Users = new Dictionary<string, User>();

        public void CreateUser(string userName, string password, string emailAddress, App42CallBack callBack)
        {
            if (Users.ContainsKey(userName))
            {
                callBack.OnException(new App42Exception("User " + userName + " already exists", 400));
                return;
            }
            var user = Users[userName] = new User { userName = userName, password = password, email = emailAddress };
            callBack.OnSuccess(user.Copy());
        }

        public void Authenticate(string userName, string password, App42CallBack callBack)
        {
            if (Users.TryGetValue(userName, out var user) && user.password == password) callBack.OnSuccess(user.Copy());
            else callBack.OnException(new App42Exception("Authentication failed for " + userName, 401));
        }

        /// <summary>Answers an IList&lt;User&gt; of the named users that exist, in the order named.</summary>
        public void GetUsers(IList<string> userNames, App42CallBack callBack) =>
            callBack.OnSuccess(userNames.Where(Users.ContainsKey).Select(n => Users[n].Copy()).ToList());

        /// <summary>Stores the user's profile (first name, mobile).</summary>
        public void CreateOrUpdateProfile(User user, App42CallBack callBack)
        {
            if (!Users.TryGetValue(user.userName, out var stored))
            {
                callBack.OnException(new App42Exception("User " + user.userName + " not found", 404));
                return;
            }
            stored.GetProfile().SetFirstName(user.GetProfile().GetFirstName());
            stored.GetProfile().SetMobile(user.GetProfile().GetMobile());
            callBack.OnSuccess(stored.Copy());
        }
    }
}
