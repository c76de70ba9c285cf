/*
 * Checks how client rewards change a UserData. ClientUserDataManager.ObtainRewards applies a batch
 * of rewards and raises its inventory and hero refresh events. Each reward type's Reward writes
 * its own inventory field, and a hero card with a HeroId the user already owns replaces that hero.
 * The tests build UserData directly, with no screens. The Engine collection keeps them from
 * running in parallel with the other engine-driven tests.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class SharedDataTests : EngineTest
    {
        [Fact]
        public void ObtainRewardsAppliesEveryRewardAndFiresEachRefreshOnce()
        {
            // The manager is a component on a fresh GameObject, so its UserData has to be assigned
            // before any rewards can be applied.
            var manager = new GameObject("User").AddComponent<ClientUserDataManager>();
            manager.UserData = new UserData();
            int inventoryRefreshes = 0, heroRefreshes = 0;
            manager.UserInventoryDataRefreshed += () => inventoryRefreshes++;
            manager.UserHeroDataRefreshed += () => heroRefreshes++;

            // An empty list raises no inventory refresh, so the counter stays at 0 and is the
            // baseline for the single batch below.
            manager.ObtainRewards(new List<ClientRewardBase>(), GlobalCommon.SourceAndSinks.Source_IAP);
            Assert.Equal(0, inventoryRefreshes);

            // Three rewards arrive in one call. Gold 100 + 50 sums to 150, and the hero card adds
            // one hero. Each counter then reads exactly 1, so the refresh events fire once per
            // call, not once per reward.
            manager.ObtainRewards(new List<ClientRewardBase>
            {
                new ClientRewardGold {Quantity = 100},
                new ClientRewardGold {Quantity = 50},
                new ClientRewardHeroCard {Hero = new UserHeroData {HeroId = 7, OccupationName = "Player Hero Odin"}},
            }, GlobalCommon.SourceAndSinks.Source_IAP);

            Assert.Equal(150, manager.UserData.InventoryData.Gold);
            Assert.Equal("Player Hero Odin", manager.UserData.InventoryHeroes.Single().OccupationName);
            Assert.Equal(1, inventoryRefreshes);
            Assert.Equal(1, heroRefreshes);
        }

        [Fact]
        public void EachRewardKindChangesItsOwnField()
        {
            var user = new UserData {CurrentStamina = 3};
            // Clears the recorded analytics events so that the Single below sees only events
            // raised by these four rewards.
            Analytics.Events.Clear();

            // Exactly one analytics event is expected from the four rewards, and it carries this
            // diamond reward's source name and its amount of 5.
            new ClientRewardDiamond {Quantity = 5}.Reward(user, GlobalCommon.SourceAndSinks.Source_DailyRewards);
            new ClientRewardMythril {Quantity = 4}.Reward(user, GlobalCommon.SourceAndSinks.Unknown);
            new ClientRewardElementShard {Element = GlobalCommon.GemElement.Water, Quantity = 2}.Reward(user, GlobalCommon.SourceAndSinks.Unknown);
            // The 6 stamina is added to the starting 3, and the expected 9 shows nothing limits
            // the sum here.
            new ClientRewardStamina {Stamina = 6}.Reward(user, GlobalCommon.SourceAndSinks.Unknown);

            Assert.Equal(5, user.InventoryData.Diamond);
            Assert.Equal(4, user.InventoryData.Mythril);
            Assert.Equal(2, user.InventoryData.ElementShardWater);
            // A sum of 0 shows that the water shard did not land in the gold shard field and that
            // no plain gold was granted.
            Assert.Equal(0, user.InventoryData.ElementShardGold + user.InventoryData.Gold);
            Assert.Equal(9, user.CurrentStamina);
            var currencyEvent = Analytics.Events.Single();
            Assert.Equal("Source_DailyRewards", currencyEvent.Value["SourceOrSink"]);
            Assert.Equal(5, currencyEvent.Value["Amount"]);
        }

        [Fact]
        public void AHeroCardOfAnOwnedHeroReplacesThatHero()
        {
            var user = new UserData();
            user.InventoryHeroes.Add(new UserHeroData {HeroId = 1, OccupationName = "Player Hero Odin", Experience = 10});
            user.InventoryHeroes.Add(new UserHeroData {HeroId = 2, OccupationName = "Player Hero Freya"});

            // The card reuses HeroId 1 with Experience 60. The count stays at 2 and hero 1 ends
            // with 60, so the owned hero is replaced in place, not added a second time.
            new ClientRewardHeroCard {Hero = new UserHeroData {HeroId = 1, OccupationName = "Player Hero Odin", Experience = 60}}
                .Reward(user, GlobalCommon.SourceAndSinks.Sink_Shop_RandomHeroCard);

            Assert.Equal(2, user.InventoryHeroes.Count);
            Assert.Equal(60, user.InventoryHeroes.Single(h => h.HeroId == 1).Experience);
        }
    }
}
