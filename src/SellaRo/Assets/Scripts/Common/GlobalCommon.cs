using System;

namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Enums and constants shared by client and server.
    /// </summary>
    public static class GlobalCommon
    {
        /// <summary>
        /// Values from 0 to 99 are the map areas, each value its index on the map, Area1 first;
        /// the daily races follow, then the random stages. Area0 sorts before Area1 and has no map
        /// slot.
        /// </summary>
        public enum CampaignRace
        {
            Area0 = -1,
            Area1,
            Area2,
            Area3,
            Area4,
            Area5,
            Area6,
            DailyMonday = 100,
            DailyTuesday,
            DailyWednesday,
            DailyThursday,
            DailyFriday,
            DailySaturday,
            DailySunday,
            RandomStage1 = 200,
        }

        public enum GemElement : byte
        {
            Gold,
            Wood,
            Water,
            Fire,
            Earth,
        }

        public enum LootDropType : byte
        {
            Diamond,
            Mythril,
            ElementShardGold,
            ElementShardWood,
            ElementShardWater,
            ElementShardFire,
            ElementShardEarth,
        }

        public enum SourceAndSinks
        {
            Unknown,
            Source_IAP,
            Source_PurchaseWithDiamonds,
            Source_TapjoyOfferWall,
            Source_DailyRewards,
            Source_Leaderboards,
            Source_FacebookInviteFriend,
            Source_Tutorials,
            Sink_Shop_RandomHeroCard,
            Sink_Shop_RandomRareResource,
        }

        public enum CurrencyType
        {
            Diamond,
            Gold,
        }

        public enum LeaderboardType
        {
            ThreeDaysWinFight,
            ThreeDaysCardsGot,
            ThreeDaysTotalComboCount,
        }

        public enum AvailableLanguage
        {
            English,
            ChineseTraditional,
            German,
            Portuguese,
            Spanish,
            Russian,
        }

        public static readonly TimeSpan StaminaRefillTime = TimeSpan.FromMinutes(5);

        public static readonly TimeSpan NewPlayerBundleValidDuration = TimeSpan.FromHours(72);

        public static int GetUserMaxStamina(bool doubleStamina)
        {
            return doubleStamina ? 24 : 12;
        }
    }
}
