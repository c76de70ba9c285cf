/*
 * Maps each rank band of a leaderboard to a fixed list of reward kind and amount pairs, reusing
 * DailyBonusType as the reward kind.
 */
using System;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.DailyBonus;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// What each rank band of a leaderboard wins at payout.
    /// </summary>
    public static class LeaderboardRewards
    {
        /// <summary>
        /// Bands run from best to worst; ExtensionMethods.ToString turns each one into its rank
        /// text, with Top100 shown as "51-100".
        /// </summary>
        public enum LeaderboardRewardTier
        {
            First,
            Second,
            Third,
            Top10,
            Top50,
            Top100,
        }

        /// <summary>
        /// Every declared tier has an entry, so a lookup by any tier finds one. Top100 is the only
        /// band with a single reward, 3000 Gold, and First gets the most, 100 diamonds and 3 random
        /// hero cards.
        /// </summary>
        public static readonly Dictionary<LeaderboardRewardTier, IEnumerable<Tuple<DailyBonusType, int>>> RewardTable =
            new Dictionary<LeaderboardRewardTier, IEnumerable<Tuple<DailyBonusType, int>>>
            {
                {LeaderboardRewardTier.First, new[] {Tuple.Create(DailyBonusType.Diamond, 100), Tuple.Create(DailyBonusType.RandomHeroCard, 3)}},
                {LeaderboardRewardTier.Second, new[] {Tuple.Create(DailyBonusType.Diamond, 60), Tuple.Create(DailyBonusType.RandomHeroCard, 2)}},
                {LeaderboardRewardTier.Third, new[] {Tuple.Create(DailyBonusType.Diamond, 40), Tuple.Create(DailyBonusType.RandomHeroCard, 1)}},
                {LeaderboardRewardTier.Top10, new[] {Tuple.Create(DailyBonusType.Diamond, 20), Tuple.Create(DailyBonusType.Mythril, 10)}},
                {LeaderboardRewardTier.Top50, new[] {Tuple.Create(DailyBonusType.Diamond, 10), Tuple.Create(DailyBonusType.Gold, 5000)}},
                {LeaderboardRewardTier.Top100, new[] {Tuple.Create(DailyBonusType.Gold, 3000)}},
            };
    }
}
