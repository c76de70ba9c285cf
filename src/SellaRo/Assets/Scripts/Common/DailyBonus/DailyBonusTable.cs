/*
 * Holds the reward kinds a bonus can grant and a fixed seven-day login bonus table of kind and
 * amount pairs; Count is the table length, so a day N has an entry only for N from 1 to Count.
 */
using System;
using System.Collections.Generic;

namespace SellaRo.Assets.Scripts.Common.DailyBonus
{
    public enum DailyBonusType
    {
        Gold,
        Diamond,
        RandomHeroCard,
        Mythril,
        ElementShardGold,
        ElementShardWood,
        ElementShardWater,
        ElementShardFire,
        ElementShardEarth,
    }

    /// <summary>
    /// The login bonus of each day in a row of logins; day N is Rewards[N - 1].
    /// </summary>
    public static class DailyBonusTable
    {
        /// <summary>
        /// Position is the day: day 4 reads Rewards[3], 3000 Gold, and day 7 reads Rewards[6], one
        /// random hero card.
        /// </summary>
        public static readonly List<Tuple<DailyBonusType, int>> Rewards = new List<Tuple<DailyBonusType, int>>
        {
            Tuple.Create(DailyBonusType.Gold, 1000),
            Tuple.Create(DailyBonusType.Diamond, 5),
            Tuple.Create(DailyBonusType.Mythril, 5),
            Tuple.Create(DailyBonusType.Gold, 3000),
            Tuple.Create(DailyBonusType.ElementShardGold, 3),
            Tuple.Create(DailyBonusType.Diamond, 10),
            Tuple.Create(DailyBonusType.RandomHeroCard, 1),
        };

        public static int Count => Rewards.Count;
    }
}
