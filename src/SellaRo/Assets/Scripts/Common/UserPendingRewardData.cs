using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// A reward waiting for the player to claim it. RewardSourceExtra tells rewards of one source
    /// apart (e.g. the leaderboard period).
    /// </summary>
    public class UserPendingRewardData
    {
        public int Id { get; set; }
        public ClientRewardBase.RewardSource RewardSource { get; set; }
        public string RewardSourceExtra { get; set; }
        public string Description { get; set; }
        public ClientRewardBase.RewardType RewardType { get; set; }
        public int Quantity { get; set; }
    }
}
