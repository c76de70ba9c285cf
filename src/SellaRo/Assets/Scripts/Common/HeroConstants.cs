using System.Collections.Generic;

namespace Common.Assets.Scripts.Common
{
    public static class HeroConstants
    {
        /// <summary>The hero level at which a hero of a tier can move up a tier.</summary>
        public static readonly Dictionary<HeroTier, int> HeroTierUpLevelMap = new Dictionary<HeroTier, int>
        {
            {HeroTier.Common, 10},
        };

        /// <summary>[ability slot, current ability level]: the hero level needed to upgrade it.</summary>
        public static readonly int[,] HeroSkillUpgradeRequireLevelMap =
        {
            {0, 1, 5, 10, 15, 20},
            {0, 3, 7, 12, 17, 22},
            {0, 5, 9, 14, 19, 24},
            {0, 7, 11, 16, 21, 26},
        };

        /// <summary>[ability slot, current ability level - 1]: the Mythril an upgrade costs.</summary>
        public static readonly int[,] AbilityUpgradeMythrilRequirements =
        {
            {5, 10, 20, 40, 80},
            {5, 10, 20, 40, 80},
            {10, 20, 40, 80, 160},
            {10, 20, 40, 80, 160},
        };
    }
}
