/*
 * Checks that the campaign, hero and experience tables read from the "ConfigFiles" bundle answer
 * queries with the expected numbers. Each test first calls LoadConfigs, which starts the resource
 * manager and the three config managers. It then steps the engine until all three hold data.
 * Because LoadConfigs returns early once GamePlayConfigManager.Instance exists, only the first
 * test in the process pays for the load, and later tests reuse the same singletons.
 */
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common;
using Scripts.Client.Common;
using Scripts.Client.GamePlay.Hero;
using UnityEngine;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ConfigDataTests : EngineTest
    {
        /// <summary>Loads the three config files from the "ConfigFiles" bundle once, as StartupScreen does.</summary>
        private static void LoadConfigs()
        {
            // The guard makes loading happen once per process, so tests must not change the tables
            // they read.
            if (GamePlayConfigManager.Instance != null)
                return;
            ResourceManager.Initialize();
            HeroFactory.Initialize("ConfigFiles", "HeroFactory");
            GamePlayConfigManager.Initialize("ConfigFiles", "GamePlayConfigs");
            UserHeroExperienceManager.Initialize("ConfigFiles", "UserHeroExpTable");
            // Loading finishes over several engine steps, so the loop runs until the config
            // manager is ready and both other tables are non-empty; the assertion fails the test
            // if RunUntil reports that this never happened.
            Assert.True(EngineLoop.RunUntil(() => GamePlayConfigManager.Instance.Ready &&
                                                  UserHeroExperienceManager.Instance.UserHeroExpTable.Count > 0 &&
                                                  HeroFactory.Instance.OccupationMap.Count > 0));
        }

        [Fact]
        public void CampaignConfigsAnswerLevelsWavesAndMonsters()
        {
            LoadConfigs();
            var configs = GamePlayConfigManager.Instance;

            // Area1 has 11 levels, so asking for the waves of level 12 at the end of this test is
            // one past the last level and must throw.
            Assert.Equal(11, configs.GetLevelCount(CampaignRace.Area1));
            Assert.Equal(3, configs.GetWaveCount(CampaignRace.Area1, 3));
            Assert.Equal(5, configs.GetMonsterCount(CampaignRace.Area1, 11));
            Assert.Throws<UnityException>(() => configs.GetWaveCount(CampaignRace.Area1, 12));
            Assert.Single(configs.GetLevelMonsterConfigs(CampaignRace.Area1, 11, 2, false));
            // The total order counts every level of earlier areas: the 11 levels of Area1 plus 3
            // gives 14 for Area2 level 3.
            Assert.Equal(14, configs.GetTotalLevelOrder(CampaignRace.Area2, 3));
            Assert.Equal(4, HeroFactory.Instance.GetHeroOccupation("Player Hero HW2GO Robot").AbilitySlots.Count);
        }

        [Fact]
        public void TheLastLevelOfAnAreaLeadsToTheNextAreaAndTheLastAreaEndsTheChain()
        {
            LoadConfigs();
            var configs = GamePlayConfigManager.Instance;

            // ProceedToNextLevel returns false while the chain goes on and reports where it goes:
            // Area1's last level 11 leads to Area2 level 1, while a middle level like Area2 level
            // 5 just moves to order 6.
            Assert.False(configs.ProceedToNextLevel(CampaignRace.Area1, 11, out var race, out var order));
            Assert.Equal((CampaignRace.Area2, 1), (race, order));
            Assert.False(configs.ProceedToNextLevel(CampaignRace.Area2, 5, out race, out order));
            Assert.Equal((CampaignRace.Area2, 6), (race, order));
            // Area5 level 20 ends the chain (true), yet the next race is still reported as Area6;
            // a daily race also ends it and reports order 0.
            Assert.True(configs.ProceedToNextLevel(CampaignRace.Area5, 20, out race, out _));
            Assert.Equal(CampaignRace.Area6, race);
            Assert.True(configs.ProceedToNextLevel(CampaignRace.DailyFriday, 3, out _, out order));
            Assert.Equal(0, order);
        }

        [Fact]
        public void ExperienceTableGivesTheLevelForExperience()
        {
            LoadConfigs();
            var table = UserHeroExperienceManager.Instance;

            // 100 experience is the first point of level 2, 99 is still level 1, and a very large
            // value stops at level 30.
            Assert.Equal(1, table.GetLevel(99));
            Assert.Equal(2, table.GetLevel(100));
            Assert.Equal(30, table.GetLevel(1000000));
        }
    }
}
