using System;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// A time-limited offer of a reward for a price. Times are UTC.
    /// </summary>
    public class UserSpecialOfferData
    {
        public enum PriceType
        {
            Diamond,
            Gold,
        }

        public int Id { get; set; }
        public DateTime AvailableFrom { get; set; }
        public DateTime ExpireOn { get; set; }
        public ClientRewardBase.RewardType RewardType { get; set; }
        /// <summary>The hero occupation name for a HeroCard offer.</summary>
        public string RewardTypeExtra { get; set; }
        public int RewardQuantity { get; set; }
        public PriceType RequiredPriceType { get; set; }
        public int Price { get; set; }
    }
}
