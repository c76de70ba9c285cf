/*
 * Tests for the heroes tab, the hero details popup and its level, ability and tier upgrades, each
 * starting from LaunchToMainScreen. The client's user data and the in-process server record
 * (_server) are separate objects, so each test sets heroes, experience or currency on both before
 * pressing buttons. Buttons are invoked directly and WaitFor returns each popup once it appears;
 * the tests then check the result on both sides. The tutorial test sets static fight results and
 * relaunches, so it resets them in finally.
 */
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.TutorialModules;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.GamePlay;
using UnityEngine;
using Xunit;
using Type = SellaRo.Assets.Scripts.Client.Common.TutorialManager.TutorialType;

namespace Game.Tests
{
    /// <summary>The heroes tab and the hero card screens, on MainScreen after a first launch.</summary>
    [Collection("Engine")]
    public class HeroCardTests : GameTest
    {
        /// <summary>
        /// The first inventory hero of the one server user; Single throws if there is not exactly
        /// one user.
        /// </summary>
        SellaRo.Assets.Scripts.Common.User.UserHeroData ServerHero => _server.Users.Values.Single().InventoryHeroes[0];

        /// <summary>
        /// The inventory panel of MainScreen's sub-panel 1.
        /// </summary>
        static HeroInventoryPanel Inventory => MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1).InventoryPanel;

        static HeroDetailsPopup OpenFirstHero()
        {
            Inventory.Slots[0].ItemHero.ButtonInfo.onClick.Invoke();
            return WaitFor<HeroDetailsPopup>();
        }

        [Fact]
        public void AHeroBoughtInTheShopGetsItsSlotAndCountsAsNewUntilItsDetailsOpen()
        {
            var main = LaunchToMainScreen();
            var user = _server.Users.Values.Single();
            // Every special offer is rewritten to grant the robot hero, and 5 diamonds are set on
            // both sides for the purchase.
            user.UserSpecialOffers.ForEach(o => o.RewardTypeExtra = "Player Hero HW2GO Robot");
            user.InventoryData.Diamond = ClientUserDataManager.Instance.UserData.InventoryData.Diamond = 5;
            main.NavigationButtons[2].isOn = true;
            EngineLoop.Run(0.5f);
            // Navigation button 2 opens the heroes tab, which starts with two slots and a notice
            // count of 0.
            Assert.Equal(("0", 2), (main.HeroCardNoticeNumber.text, Inventory.Slots.Count));

            Find<HeroCardSpecialOfferPanel>().ButtonBuy.onClick.Invoke();
            WaitFor<PurchaseSuccessScreen>().ButtonCollect.onClick.Invoke();
            EngineLoop.Run(1);
            // The bought hero fills the third slot (index 2) and raises the notice count to 1
            // until its details are opened.
            Assert.Equal("Player Hero HW2GO Robot", Inventory.Slots[2].ItemHero.Hero.OccupationName);
            Assert.Equal("1", main.HeroCardNoticeNumber.text);
            Inventory.Slots[2].ItemHero.ButtonInfo.onClick.Invoke();
            WaitFor<HeroDetailsPopup>();
            Assert.Equal("0", main.HeroCardNoticeNumber.text);
        }

        [Fact]
        public void AfterAWonArea1Level1TheDialogueLeadsToTheInventoryWhereTheTutorialEquipsTheSecondHero()
        {
            LaunchToMainScreen();
            // The server campaign moves to level order 2 and the static fight context reports a
            // won Area1 level 1 fight that changed progress.
            _server.Users.Values.Single().Campaign.LevelOrder = 2;
            GamePlayContext.CurrentFightRace = GlobalCommon.CampaignRace.Area1;
            GamePlayContext.CurrentFightLevelOrder = 1;
            GamePlayContext.WonPreviousFight = GamePlayContext.CampaignProgressChangedAfterPreviousFight = true;
            try
            {
                // Reset and relaunch so the new start reads the fight context set above.
                EngineLoop.Reset();
                Launch();
                WaitFor<MainScreen>();
                var dialogue = DialogueManager.Instance;
                Assert.True(EngineLoop.RunUntil(() => dialogue.ShowingDialogue, 5));
                // Taps the dialogue's touch area every frame, for up to 10 seconds, until the
                // dialogue closes.
                Assert.True(EngineLoop.RunUntil(() => { dialogue.TouchArea.onClick.Invoke(); return !dialogue.ShowingDialogue; }, 10));
                foreach (var step in new[] { Type.TutorialGoToInventoryScreen, Type.TutorialAllocateHeroCardStep1, Type.TutorialAllocateHeroCardStep2, Type.TutorialAllocateHeroCardStep3 })
                {
                    // Each step must show in order as an escapable TutorialOneScreen whose object
                    // name starts with "tutorials." and the lowercased enum name, for example
                    // "tutorials.tutorialgotoinventoryscreen".
                    Assert.True(EngineLoop.RunUntil(() => TutorialManager.Instance.TheShowingTutorial is TutorialOneScreen t && t.CanEscape
                        && t.name.StartsWith("tutorials." + step.ToString().ToLowerInvariant()), 10), step + " did not show");
                    ((TutorialOneScreen)TutorialManager.Instance.TheShowingTutorial).TouchArea.onClick.Invoke();
                }
                EngineLoop.Run(1);
                // After the last step no tutorial module may remain, and front row slot 1 must
                // hold Freya.
                Assert.Null(Find<TutorialModule>());
                Assert.Equal("Player Hero Freya", MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1).Set1FrontRow[1].Hero.OccupationName);
            }
            finally
            {
                // The flags are static, so they are cleared even if an assertion fails, or later
                // launches would replay this tutorial.
                GamePlayContext.WonPreviousFight = GamePlayContext.CampaignProgressChangedAfterPreviousFight = false;
            }
        }

        [Fact]
        public void AHeroLevelledUpTo3GetsItsHealUpgraded()
        {
            LaunchToMainScreen();
            var hero = Inventory.Slots[0].ItemHero.Hero;
            // Experience is set to what level 3 needs on both sides, and 5 mythril is set on both
            // sides to pay for the level-up.
            hero.Experience = ServerHero.Experience = UserHeroExperienceManager.Instance.GetRequiredExpForLevel(3);
            ClientUserDataManager.Instance.UserData.InventoryData.Mythril = _server.Users.Values.Single().InventoryData.Mythril = 5;
            var details = OpenFirstHero();
            details.LevelUpButton.onClick.Invoke();
            WaitFor<HeroLevelUpPopup>().ButtonLevelUp.onClick.Invoke();
            ButtonOf(WaitFor<HeroLevelUpFinishScreen>(), "ButtonClose").onClick.Invoke();
            // Level 3 must be reached on the client hero and on the server record.
            Assert.Equal((3, 3), (hero.HeroLevel, ServerHero.HeroLevel));

            ButtonOf(details.AbilityPanelParent.transform.Find("AbilityPanel1"), "EntirePanelButton").onClick.Invoke();
            WaitFor<UpgradeHeroAbilityPopup>().ButtonLevelUp.onClick.Invoke();
            // The client hero's ability 1 must reach level 2 within 5 seconds, and the server must
            // agree.
            Assert.True(EngineLoop.RunUntil(() => hero.AbilityLevels[1] == 2, 5));
            Assert.Equal(2, ServerHero.AbilityLevels[1]);
        }

        [Fact]
        public void UpgradeTierOpensTheTierUpPopupWhoseConfirmRaisesTheTier()
        {
            LaunchToMainScreen();
            var hero = Inventory.Slots[0].ItemHero.Hero;
            // The level is set to the level that HeroTierUpLevelMap gives for the Common tier.
            hero.HeroLevel = ServerHero.HeroLevel = HeroConstants.HeroTierUpLevelMap[HeroTier.Common];
            var details = OpenFirstHero();
            details.UpgradeTierButton.onClick.Invoke();
            WaitFor<HeroTierUpPopup>().ButtonTierUp.onClick.Invoke();
            // Confirming closes the popup and moves both client and server to Brass.
            Assert.True(EngineLoop.RunUntil(() => Find<HeroTierUpPopup>() == null, 5));
            Assert.Equal((HeroTier.Brass, HeroTier.Brass), (hero.Tier, ServerHero.Tier));

            details.UpgradeTierButton.onClick.Invoke();
            var popup = WaitFor<HeroTierUpPopup>();
            // Opened again at Brass, the popup hides its confirm button and reads "Not available".
            Assert.False(popup.ButtonTierUp.gameObject.activeSelf);
            Assert.Equal("Not available", popup.RequiredHeroLevelText.text);
        }
    }
}
