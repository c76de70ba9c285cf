using System;

namespace Assets.Scripts.Client.Common.App42Cloud
{
    public static class App42Common
    {
        /// <summary>Start (UTC midnight) of the first three-day leaderboard period; the next ones follow every 72 hours.</summary>
        public static readonly DateTime ThreeDaysLeaderboardStartTime = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The App42 user name of a game user.</summary>
        public static string GetUserName(int userId)
        {
            return "User_" + userId;
        }
    }
}
