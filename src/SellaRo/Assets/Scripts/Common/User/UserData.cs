/*
 * Plain data holders for the player's saved state: profile fields, stamina and timers, purchase
 * flags, and nested inventory, hero, campaign, offer and pending-reward data. Every nested object
 * and list starts non-null, so code reading a fresh UserData gets empty values rather than null.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// The player's saved state, as the server sends it at login.
    /// </summary>
    public class UserData
    {
        public int UserId { get; set; }
        public string PlatformSpecificUserId { get; set; }
        public string PlayerNickname { get; set; }
        public int PortraitId { get; set; }
        public DateTime CreatedTime { get; set; }
        public int ConsequtiveLoginDayCount { get; set; }

        public short CurrentStamina { get; set; }
        public TimeSpan StaminaRefillCountDown { get; set; }
        public TimeSpan FreeGiftCountDown { get; set; }

        public bool DoubleStamina { get; set; }
        public bool AdRemoved { get; set; }
        public bool RatedUs { get; set; }
        public bool FacebookInvitedFriends { get; set; }

        public UserInventoryData InventoryData { get; set; } = new UserInventoryData();
        public List<UserHeroData> InventoryHeroes { get; set; } = new List<UserHeroData>();
        public UserCampaignData Campaign { get; set; } = new UserCampaignData();
        public UserDailyCampaignData DailyCampaign { get; set; } = new UserDailyCampaignData();
        /// <summary>
        /// Offers and pending rewards are lists, so a player can hold several of each at once.
        /// </summary>
        public List<UserSpecialOfferData> UserSpecialOffers { get; set; } = new List<UserSpecialOfferData>();
        public List<UserPendingRewardData> UserPendingRewards { get; set; } = new List<UserPendingRewardData>();
    }

    public class UserInventoryData
    {
        public int Gold { get; set; }
        public int Diamond { get; set; }
        public int Mythril { get; set; }
        public int ElementShardGold { get; set; }
        public int ElementShardWood { get; set; }
        public int ElementShardWater { get; set; }
        public int ElementShardFire { get; set; }
        public int ElementShardEarth { get; set; }
    }

    /// <summary>
    /// The next campaign level the player can fight.
    /// </summary>
    public class UserCampaignData
    {
        /// <summary>
        /// A fresh campaign starts at the first area's level 1.
        /// </summary>
        public GlobalCommon.CampaignRace Race { get; set; } = GlobalCommon.CampaignRace.Area1;
        /// <summary>
        /// Counts from 1; CampaignPanel.SwitchToArea opens this race's levels up to and including
        /// this order.
        /// </summary>
        public int LevelOrder { get; set; } = 1;
    }

    /// <summary>
    /// Today's daily campaign; CountDown runs to its end.
    /// </summary>
    public class UserDailyCampaignData
    {
        /// <summary>
        /// CampaignPanel treats any race from DailyMonday on as always open, so this default opens
        /// every level of that daily map.
        /// </summary>
        public GlobalCommon.CampaignRace Race { get; set; } = GlobalCommon.CampaignRace.DailyMonday;
        public int HeroTotalLevel { get; set; }
        public TimeSpan CountDown { get; set; }
    }
}
