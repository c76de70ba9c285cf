/*
 * Stores a campaign level's monster data and fills the shared hero card display from its
 * occupation name, hero level, tier and boss flag.
 */
using SellaRo.Assets.Scripts.Common.Configs;
using SellaRo.Assets.Scripts.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class CampaignMonsterHeroCard: MonoBehaviour
    {
        private LevelMonsterData _monsterData;
        public HeroCardUICommon HeroCardUICommon;

        public void SetMonsterData(LevelMonsterData monsterData)
        {
            _monsterData = monsterData;
            // The four flags in the middle are passed as false for every monster card, and only
            // IsBoss varies.
            HeroCardUICommon.Setup(monsterData.OccupationName, monsterData.HeroLevel, monsterData.Tier,false, false, false, false, monsterData.IsBoss);
        }
    }
}
