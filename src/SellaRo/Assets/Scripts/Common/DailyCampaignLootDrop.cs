namespace SellaRo.Assets.Scripts.Common
{
    public static class DailyCampaignLootDrop
    {
        /// <summary>
        /// The completion drop of a daily campaign grows by one for every 10 levels of the heroes
        /// sent, on top of the level's minimum.
        /// </summary>
        public static int GetLootDropCount(int heroTotalLevel, int minDropCount)
        {
            return minDropCount + heroTotalLevel / 10;
        }
    }
}
