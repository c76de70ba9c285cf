// Stands in for the game server's part of the App42 leaderboards: the server, not the client, posts the
// players' three-day totals to App42.
using System.Collections.Generic;
using System.Linq;
using Assets.App42;
using Assets.Scripts.Client.Common.App42Cloud;
using com.shephertz.app42.paas.sdk.csharp.game;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace GameServer
{
    public partial class Server
    {
        readonly Dictionary<string, double> _leaderboardTotals = new Dictionary<string, double>();

        /// <summary>A won fight counts one victory and the hero cards it gave.</summary>
        void PostWinToLeaderboards(int userId, List<ClientRewardBase> rewards)
        {
            AddToLeaderboard(userId, LeaderboardType.ThreeDaysWinFight, 1);
            AddToLeaderboard(userId, LeaderboardType.ThreeDaysCardsGot, rewards.OfType<ClientRewardHeroCard>().Count());
        }

        /// <summary>Adds the amount to the user's total on the current board and posts the new total.</summary>
        void AddToLeaderboard(int userId, LeaderboardType type, double amount)
        {
            if (amount <= 0)
                return;
            var board = App42ClientManager.GetLeaderboardName(type);
            var userName = App42Common.GetUserName(userId);
            var key = board + "/" + userName;
            double total;
            _leaderboardTotals.TryGetValue(key, out total);
            _leaderboardTotals[key] = total += amount;
            new ScoreBoardService().SaveUserScore(board, userName, total, new App42CallbackItemBase(null, null));
        }
    }
}
