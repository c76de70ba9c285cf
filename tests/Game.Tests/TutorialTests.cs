/*
 * Exercises TutorialManager and DialogueManager on MainScreen after a first launch, tapping
 * tutorials as a player would. Each test checks what a chain of steps leaves behind in the
 * inventory, shop, campaign and fight level. Showing finds the live tutorial module whose object
 * name matches a type. TapTutorial waits until that module can be escaped, then taps it, and
 * RunChain starts the first tutorial and taps it and each listed step in turn, relying on each
 * step to open the next. Relaunch changes the server's user and starts the game again so the
 * client reloads it, and SubPanel reads the selected MainScreen panel.
 */
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.TutorialModules;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Type = SellaRo.Assets.Scripts.Client.Common.TutorialManager.TutorialType;

namespace Game.Tests
{
    /// <summary>Tutorials and story dialogues, on MainScreen after a first launch.</summary>
    [Collection("Engine")]
    public class TutorialTests : GameTest
    {
        static TutorialManager Tutorials => TutorialManager.Instance;

        static T Showing<T>(Type type) where T : TutorialModule =>
            Object.FindObjectOfType<T>() is T t && t.name.StartsWith("tutorials." + type.ToString().ToLowerInvariant()) ? t : null;

        /// <summary>Waits for the one-screen tutorial to show, then taps its touch area.</summary>
        static void TapTutorial(Type type)
        {
            // Waits up to 10 for the module to show with CanEscape true, which is taken as the
            // point it accepts a tap, then checks the manager reports that same module as showing.
            Assert.True(EngineLoop.RunUntil(() => Showing<TutorialOneScreen>(type)?.CanEscape == true, 10), type + " did not show");
            Assert.Same(Showing<TutorialOneScreen>(type), Tutorials.TheShowingTutorial);
            Showing<TutorialOneScreen>(type).TouchArea.onClick.Invoke();
            // A fifth of a second lets the tap take effect and the next step begin before the
            // caller goes on.
            EngineLoop.Run(0.2f);
        }

        static void RunChain(Type first, params Type[] steps)
        {
            Tutorials.DisplayTutorial(first);
            // first is tapped too, so steps lists only the follow-up tutorials that the chain
            // opens by itself.
            foreach (var step in new[] { first }.Concat(steps))
            {
                TapTutorial(step);
            }
            EngineLoop.Run(1);
            // After one more second no tutorial module may remain, so a chain that opens a step
            // not listed fails here.
            Assert.Null(Object.FindObjectOfType<TutorialModule>());
        }

        /// <summary>Changes the user on the server, as a fight's report would, and starts the game again.</summary>
        void Relaunch(System.Action<UserData> change)
        {
            // The change is made to the server's copy, so only the relaunch's login brings it to
            // the client. Single assumes the test created exactly one user.
            change(_server.Users.Values.Single());
            EngineLoop.Reset();
            Launch();
            WaitFor<MainScreen>();
            EngineLoop.Run(1);
        }

        /// <summary>
        /// FindIndex gives -1 when no navigation toggle is on.
        /// </summary>
        static int SubPanel => MainScreen.Instance.NavigationButtons.FindIndex(t => t.isOn);

        [Fact]
        public void DisplayTutorialShowsAfterItsDelayMarksItViewedAndTheResetClearsIt()
        {
            LaunchToMainScreen();
            // With a delay of 1, at 0.5 the module exists but is transparent and is already
            // recorded as viewed; at 1.5 it is opaque.
            Tutorials.DisplayTutorial(Type.TutorialFormationUnlocked_UseGuide, 1f);
            EngineLoop.Run(0.5f);
            var tutorial = Showing<TutorialOneScreen>(Type.TutorialFormationUnlocked_UseGuide);
            Assert.Equal(0, tutorial.GetComponent<CanvasGroup>().alpha);
            Assert.True(Tutorials.TutorialViewed(Type.TutorialFormationUnlocked_UseGuide));
            EngineLoop.Run(1);
            Assert.Equal(1, tutorial.GetComponent<CanvasGroup>().alpha);
            Assert.Same(tutorial, Tutorials.TheShowingTutorial);

            // Sets the PlayerPrefs path to its own value, and the next line expects the viewed
            // flag to survive that.
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Assert.True(Tutorials.TutorialViewed(Type.TutorialFormationUnlocked_UseGuide));
            Tutorials.ResetTutorialViewedHistory();
            Assert.False(Tutorials.TutorialViewed(Type.TutorialFormationUnlocked_UseGuide));
        }

        [Fact]
        public void AOneScreenTutorialWaitsForATapOrBackWhenEscapableAndBackIsSwallowedWhileItShows()
        {
            LaunchToMainScreen();
            Tutorials.DisplayTutorial(Type.TutorialFormationUnlocked_UseGuide);
            Assert.True(EngineLoop.RunUntil(() => Tutorials.TheShowingTutorial != null, 5));
            var tutorial = (TutorialOneScreen)Tutorials.TheShowingTutorial;
            // A settings screen is pushed over MainScreen so that Back has a screen it could
            // close.
            var settings = Push<SettingsScreen>("Screens/SettingsScreen/Screen");
            EngineLoop.Run(1);

            // The tutorial is not escapable yet, so Back is swallowed: settings stays open and the
            // same tutorial still shows.
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(1);
            Assert.NotNull(Find<SettingsScreen>());
            Assert.Same(tutorial, Tutorials.TheShowingTutorial);

            // Once escapable, Back closes only the tutorial, and the settings screen below it
            // stays.
            tutorial.Escapable = true;
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(1);
            Assert.Null(Tutorials.TheShowingTutorial);
            Assert.NotNull(Find<SettingsScreen>());
        }

        [Fact]
        public void AMultiPageTutorialPagesWithNextAndPreviousAndCloses()
        {
            LaunchToMainScreen();
            Tutorials.DisplayTutorial(Type.Tutorial_1_1);
            Assert.True(EngineLoop.RunUntil(() => Find<TutorialMultipleScreens>() != null, 5));
            // One step after the module appears, so its page text is filled before it is read.
            EngineLoop.Step();
            var pages = Find<TutorialMultipleScreens>();
            Assert.Equal("Page 1/3", pages.PageIndexText.text);
            Assert.False(pages.ButtonPrevious.interactable);
            // The buttons act at once, with no loop pumped in between. Two Next presses go from
            // page 1 to 3, Next is disabled on the last page and Previous on the first, and only
            // the current page's screen is active.
            pages.ButtonNext.onClick.Invoke();
            pages.ButtonNext.onClick.Invoke();
            Assert.Equal("Page 3/3", pages.PageIndexText.text);
            Assert.False(pages.ButtonNext.interactable);
            Assert.True(pages.Screens[2].activeSelf && !pages.Screens[1].activeSelf);
            pages.ButtonPrevious.onClick.Invoke();
            Assert.Equal("Page 2/3", pages.PageIndexText.text);
            pages.ButtonClose.onClick.Invoke();
            EngineLoop.Run(0.5f);
            Assert.Null(Find<TutorialMultipleScreens>());
        }

        [Fact]
        public void TheFirstStepsEquipAHeroThenOpenLevel2AndTheForceStepOpensLevel4()
        {
            LaunchToMainScreen();
            // Panel 1 of MainScreen is the card selection panel, which holds the inventory.
            var inventory = MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1);
            RunChain(Type.TutorialGoToInventoryScreen, Type.TutorialAllocateHeroCardStep1, Type.TutorialAllocateHeroCardStep2, Type.TutorialAllocateHeroCardStep3);
            Assert.Equal(1, SubPanel);
            // The allocate chain puts the hero from inventory slot 1 into slot 1 of formation set
            // 1's front row.
            Assert.Same(inventory.InventoryPanel.Slots[1].ItemHero.Hero, inventory.Set1FrontRow[1].Hero);

            RunChain(Type.TutorialGoToCampaignScreen, Type.TutorialStartCampaignFight);
            Assert.Equal(0, SubPanel);
            // CurrentFightLevelOrder is the level the chain opened: the campaign fight chain opens
            // level 2, and the force step opens level 4.
            Assert.Equal(2, GamePlayContext.CurrentFightLevelOrder);
            RunChain(Type.Tutorial_ForceToLevel_1_4);
            Assert.Equal(4, GamePlayContext.CurrentFightLevelOrder);
        }

        [Fact]
        public void TheHeroLevelUpChainLevelsTheFirstHeroUpClosesItsDetailsAndOpensLevel3()
        {
            LaunchToMainScreen();
            var hero = MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1).InventoryPanel.Slots[0].ItemHero.Hero;
            // Experience is set on both the client hero and the server's copy, so both sides allow
            // the level up.
            hero.Experience = _server.Users.Values.Single().InventoryHeroes[0].Experience = 100000;
            RunChain(Type.TutorialHeroLevelUp_GoToInventory, Type.TutorialHeroLevelUp_ClickOnCard, Type.TutorialHeroLevelUp_ClickLevelUpOnCard,
                Type.TutorialHeroLevelUp_ClickLevelUpOnPopup, Type.TutorialHeroLevelUp_ConfirmLevelUp);
            Assert.True(hero.HeroLevel > 1);
            ButtonOf(WaitFor<HeroLevelUpFinishScreen>(), "ButtonClose").onClick.Invoke();
            // The last steps are tapped one by one because the finish screen must be closed and
            // the details popup checked between them, which RunChain cannot do.
            TapTutorial(Type.TutorialHeroLevelUp_ClosePopup);
            TapTutorial(Type.TutorialHeroLevelUp_BackToCampaignArea);
            Assert.Null(Find<HeroDetailsPopup>());
            TapTutorial(Type.TutorialHeroLevelUp_StartNextFight);
            Assert.Equal(0, SubPanel);
            Assert.Equal(3, GamePlayContext.CurrentFightLevelOrder);
        }

        [Fact]
        public void TheAbilityAndTierUpChainsRunOnTheHeroDetailsAndShowTheirConfirmStepHalfASecondLater()
        {
            LaunchToMainScreen();
            MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1).InventoryPanel.Slots[0].ItemHero.OnButtonInfoClicked();
            WaitFor<HeroDetailsPopup>();
            // Each pair is a first step and the confirm step that it opens.
            foreach (var (first, confirm) in new[] { (Type.TutorialAbilityLevelUp_ClickAbilityPanel, Type.TutorialAbilityLevelUp_ConfirmLevelUp), (Type.TutorialHeroTierUp_ClickUpgradeTierButton, Type.TutorialHeroTierUp_ConfirmTierUp) })
            {
                Tutorials.DisplayTutorial(first);
                TapTutorial(first);
                EngineLoop.Run(0.3f);
                // At 0.3 s after the tap, the confirm step's "_parent" group exists but is
                // transparent; at 0.8 s it is opaque, so the confirm step appears after about half
                // a second.
                var hidden = Showing<TutorialOneScreen>(confirm).GetComponentsInChildren<CanvasGroup>().Single(g => g.name == "_parent");
                Assert.Equal(0, hidden.alpha);
                EngineLoop.Run(0.5f);
                Assert.Equal(1, hidden.alpha);
                TapTutorial(confirm);
            }
            // Both chains end with the hero details popup still open.
            Assert.NotNull(Find<HeroDetailsPopup>());
        }

        [Fact]
        public void TheFormationChainSwitchesFormations2And3OnInTheInventory()
        {
            LaunchToMainScreen();
            RunChain(Type.TutorialFormationUnlocked_GoToInventory, Type.TutorialFormationUnlocked_TouchFormation2, Type.TutorialFormationUnlocked_Formation2,
                Type.TutorialFormationUnlocked_TouchFormation3, Type.TutorialFormationUnlocked_Formation3, Type.TutorialFormationUnlocked_UseGuide);
            Assert.Equal(1, SubPanel);
            // Toggle index 2 is the third formation, which is on when the chain ends.
            Assert.True(MainScreen.Instance.GetSubPanel<CardSelectionPanel>(1).BattleFormationToggles[2].isOn);
        }

        [Fact]
        public void TheShopChainGrantsFiveDiamondsBuysAHeroPackAndGoesBackToTheInventory()
        {
            LaunchToMainScreen();
            var user = _server.Users.Values.Single();
            // The five diamonds are added on the server first, and the client total only rises by
            // five once the YouGotDiamonds step is tapped.
            user.InventoryData.Diamond += 5;
            // The server total after the grant; buying the hero pack must take exactly those five
            // back.
            var diamonds = user.InventoryData.Diamond;
            var clientDiamonds = ClientUserDataManager.Instance.UserData.InventoryData.Diamond;
            Tutorials.DisplayTutorial(Type.TutorialShop_YouGotDiamonds);
            TapTutorial(Type.TutorialShop_YouGotDiamonds);
            Assert.Equal(clientDiamonds + 5, ClientUserDataManager.Instance.UserData.InventoryData.Diamond);
            foreach (var step in new[] { Type.TutorialShop_GoToShop, Type.TutorialShop_Introduction, Type.TutorialShop_BuyHeroPack })
            {
                TapTutorial(step);
            }
            Assert.Equal(2, SubPanel);
            Assert.Equal(diamonds - 5, user.InventoryData.Diamond);
            // The purchase result screen has to be collected before the back-to-inventory step
            // shows.
            WaitFor<PurchaseSuccessScreen>().ButtonCollect.onClick.Invoke();
            TapTutorial(Type.TutorialShop_BackToInventory);
            Assert.Equal(1, SubPanel);
        }

        [Fact]
        public void TheDailyRiftChainOpensTheDailyCampaignAndEntersIt()
        {
            LaunchToMainScreen();
            RunChain(Type.TutorialDailyRift_Introduction, Type.TutorialDailyRift_TapOnDailyRift, Type.TutorialDailyRift_TapEnter);
            Assert.Null(Find<DailyCampaignInfoScreen>());
            // Entering the rift leaves the campaign panel on the area given by the user's daily
            // campaign race.
            Assert.Equal(ClientUserDataManager.Instance.UserData.DailyCampaign.Race, MainScreen.Instance.GetSubPanel<CampaignPanel>(0).CurrentArea);
        }

        [Fact]
        public void TheLeaderboardChainShowsTheRewardsClosesThemAndOpensLevel8()
        {
            LaunchToMainScreen();
            RunChain(Type.TutorialLeaderboard_GotoLeaderboard, Type.TutorialLeaderboard_Introduction, Type.TutorialLeaderboard_TapTrophyIcon, Type.TutorialLeaderboard_LeaderboardRewards,
                Type.TutorialLeaderboard_CloseRewardsPopup, Type.TutorialLeaderboard_BackToCampaignMap, Type.TutorialLeaderboard_StartNextFight);
            Assert.Null(Find<LeaderboardRewardsScreen>());
            Assert.Equal(0, SubPanel);
            // The leaderboard chain ends by opening level 8 on panel 0.
            Assert.Equal(8, GamePlayContext.CurrentFightLevelOrder);
        }

        [Fact]
        public void AfterAWonFightThatMovedTheCampaignOnMainScreenPlaysTheDialogueTapByTapThenItsTutorial()
        {
            LaunchToMainScreen();
            // Sets the static state that a won fight leaves behind when it moved the campaign on
            // from area 1, level 1, which the relaunch's MainScreen reacts to.
            GamePlayContext.CurrentFightRace = CampaignRace.Area1;
            GamePlayContext.CurrentFightLevelOrder = 1;
            GamePlayContext.WonPreviousFight = GamePlayContext.CampaignProgressChangedAfterPreviousFight = true;
            try
            {
                // The server's campaign moves to level 2 to match the fight.
                Relaunch(user => user.Campaign.LevelOrder = 2);
                var dialogue = DialogueManager.Instance;
                Assert.True(EngineLoop.RunUntil(() => dialogue.ShowingDialogue, 5));
                foreach (var (speaker, line) in new[] { ("Scout", "We made it through the first camp."), ("Scout", "The monsters ran back into the woods."),
                             ("Captain", "Good work. Let us look at our cards before we march on.") })
                {
                    // For each line, after a second the speaker and text are checked. Back must
                    // leave the dialogue showing, and a tap moves on to the next line.
                    EngineLoop.Run(1);
                    Assert.Equal(speaker, dialogue.HeroNameText.Text.text);
                    Assert.Equal(line, dialogue.Contents.Text.text);
                    Input.PressKey(KeyCode.Escape);
                    EngineLoop.Step();
                    Assert.True(dialogue.ShowingDialogue);
                    dialogue.TouchArea.onClick.Invoke();
                }
                Assert.False(dialogue.ShowingDialogue);
                // With the dialogue done, its tutorial follows and opens the inventory panel.
                TapTutorial(Type.TutorialGoToInventoryScreen);
                Assert.Equal(1, SubPanel);
            }
            finally
            {
                // Cleared even when an assert fails, since these static flags would otherwise
                // start the dialogue in later tests.
                GamePlayContext.WonPreviousFight = GamePlayContext.CampaignProgressChangedAfterPreviousFight = false;
            }
        }
    }
}
