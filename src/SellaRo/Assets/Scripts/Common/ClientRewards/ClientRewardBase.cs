/*
 * Applies server-granted rewards to the local UserData, one subclass per kind of reward, each
 * adding to or replacing a single field. Callers pass a source or sink with each reward. In the
 * code here only ClientRewardDiamond uses it, to report the gain to analytics.
 */
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    /// <summary>
    /// A reward the server granted; Reward applies it to the local user data.
    /// </summary>
    public abstract class ClientRewardBase
    {
        public enum RewardSource
        {
            CustomBonus,
            FeedbackBonus,
            LeaderboardDailyWinFight,
            LeaderboardDailyCardsGot,
            LeaderboardDailyTotalComboCount,
            LeaderboardThreeDaysWinFight,
            LeaderboardThreeDaysCardsGot,
            LeaderboardThreeDaysTotalComboCount,
        }

        public enum RewardType
        {
            Gold,
            Diamond,
            Mythril,
            ElementShardGold,
            ElementShardWood,
            ElementShardWater,
            ElementShardFire,
            ElementShardEarth,
            HeroCard,
        }

        public abstract void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks);
    }

    public class ClientRewardGold : ClientRewardBase
    {
        public int Quantity { get; set; }

        /// <summary>
        /// Adds Quantity directly to Gold, so a negative Quantity lowers it. No analytics event is
        /// sent for gold.
        /// </summary>
        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            userData.InventoryData.Gold += Quantity;
        }
    }

    public class ClientRewardDiamond : ClientRewardBase
    {
        public int Quantity { get; set; }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            userData.InventoryData.Diamond += Quantity;
            // Diamonds are the only reward here that reports a currency event. The event is sent
            // after the inventory changes, with Quantity as the amount.
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.Diamond, Quantity);
        }
    }

    public class ClientRewardMythril : ClientRewardBase
    {
        public int Quantity { get; set; }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            userData.InventoryData.Mythril += Quantity;
        }
    }

    public class ClientRewardElementShard : ClientRewardBase
    {
        public GlobalCommon.GemElement Element { get; set; }
        public int Quantity { get; set; }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            var inventory = userData.InventoryData;
            // Each element adds to its own counter. An element outside these five cases leaves the
            // inventory unchanged.
            switch (Element)
            {
                case GlobalCommon.GemElement.Gold:
                    inventory.ElementShardGold += Quantity;
                    break;
                case GlobalCommon.GemElement.Wood:
                    inventory.ElementShardWood += Quantity;
                    break;
                case GlobalCommon.GemElement.Water:
                    inventory.ElementShardWater += Quantity;
                    break;
                case GlobalCommon.GemElement.Fire:
                    inventory.ElementShardFire += Quantity;
                    break;
                case GlobalCommon.GemElement.Earth:
                    inventory.ElementShardEarth += Quantity;
                    break;
            }
        }
    }

    /// <summary>
    /// Carries the hero as it stands after the card was granted: a new hero, or an owned one
    /// (same HeroId) with its new experience.
    /// </summary>
    public class ClientRewardHeroCard : ClientRewardBase
    {
        public UserHeroData Hero { get; set; }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            // Removing every hero with the same HeroId before adding keeps at most one entry per
            // id. If hero 7 is already owned, its old entry is dropped and the new one, with its
            // new experience, takes its place at the end of the list.
            userData.InventoryHeroes.RemoveAll(h => h.HeroId == Hero.HeroId);
            userData.InventoryHeroes.Add(Hero);
        }
    }

    public class ClientRewardStamina : ClientRewardBase
    {
        public int Stamina { get; set; }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            // Stamina is cast to short before it is added, so only its low 16 bits count. For
            // example, 70000 adds 4464.
            userData.CurrentStamina += (short) Stamina;
        }
    }
}
