/*
 * Checks stamina spending and refill, the shop's stamina refill and the no-stamina popup. It also
 * covers the daily bonus and daily campaign screens, materials, hero ability upgrades and campaign
 * area switching, all reached from MainScreen. Tests edit UserData fields directly, press buttons
 * through onClick and advance time with EngineLoop.Run. EngineLoop.Pause is used to show that
 * countdowns keep running while the app is paused. Where the server has to agree, both the client
 * UserData and the server's single user are edited. TextOf and the ButtonOf calls find children by
 * GameObject name, so renaming those objects in the screens breaks the tests.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using Scripts.Client.UI.BasicControls;
using TMPro;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Game.Tests
{
    /// <summary>Stamina, the daily screens, materials and the hero screens, from MainScreen.</summary>
    [Collection("Engine")]
    public class StaminaTests : GameTest
    {
        /// <summary>
        /// Passing true includes inactive children, and First throws if no text object has that
        /// name.
        /// </summary>
        static string TextOf(Component screen, string name) =>
            screen.GetComponentsInChildren<TMP_Text>(true).First(t => t.gameObject.name == name).text;

        /// <summary>
        /// The campaign panel is sub-panel 0, and its level buttons are looked up by the name
        /// "Level " followed by the level number.
        /// </summary>
        static Button LevelButton(MainScreen main, int order) => ButtonOf(main.GetSubPanel<CampaignPanel>(0), "Level " + order);

        [Fact]
        public void SpendingFromFullStartsTheCountdownWhichRefillsOneAtATimeAlsoWhilePaused()
        {
            var main = LaunchToMainScreen();
            var user = ClientUserDataManager.Instance.UserData;
            // Two starts of level 1 from the full bar leave 10 stamina. Leaving full starts the
            // refill countdown at StaminaRefillTime.
            LevelButton(main, 1).onClick.Invoke();
            LevelButton(main, 1).onClick.Invoke();
            Assert.Equal(10, user.CurrentStamina);
            Assert.Equal(StaminaRefillTime, user.StaminaRefillCountDown);

            // After 302 seconds one point has come back, so both the value and the label read 11
            // of 12.
            EngineLoop.Run(302);
            Assert.Equal(11, user.CurrentStamina);
            Assert.Equal("11/12", main.StaminaCount.text);
            // The 300 seconds spent paused count toward the refill. Reaching the full 12 stops the
            // countdown at zero.
            EngineLoop.Pause(300);
            EngineLoop.Run(1.1f);
            Assert.Equal(12, user.CurrentStamina);
            Assert.Equal(TimeSpan.Zero, user.StaminaRefillCountDown);

            // Twelve deductions empty the bar, and a thirteenth throws. With the bar empty, the
            // label switches from a count to a minutes:seconds countdown starting with 04:5.
            for (var i = 0; i < 12; i++)
                UserStaminaManager.Instance.DedecutStamina();
            Assert.Throws<Exception>(() => UserStaminaManager.Instance.DedecutStamina());
            EngineLoop.Run(2.1f);
            Assert.Matches("^04:5\\d$", main.StaminaCount.text);

            // With DoubleStamina owned, the maximum shown doubles to 24 while the current value
            // stays at 12 after an hour of pause.
            user.DoubleStamina = true;
            EngineLoop.Pause(3600);
            EngineLoop.Run(1.1f);
            Assert.Equal("12/24", main.StaminaCount.text);
        }

        [Fact]
        public void TheRefillBoughtInTheShopFillsTheBarUpToTheMaximum()
        {
            var main = LaunchToMainScreen();
            var shop = main.GetSubPanel<OnlineShopPanel>((int) MainScreen.SubPanelTypes.Shop);
            LevelButton(main, 1).onClick.Invoke();
            LevelButton(main, 1).onClick.Invoke();
            // Both copies get 10 diamonds so the server can charge for the refill. Navigation
            // button 2 opens the shop.
            _server.Users.Values.Single().InventoryData.Diamond = ClientUserDataManager.Instance.UserData.InventoryData.Diamond = 10;
            main.NavigationButtons[2].isOn = true;
            EngineLoop.Run(1);
            shop.ResourcesToggle.isOn = true;
            EngineLoop.Step();
            shop.GetComponentInChildren<SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace.MarketPlaceStaminaRefill>().ButtonBuy.onClick.Invoke();
            WaitFor<PurchaseSuccessScreen>().ButtonCollect.onClick.Invoke();
            // RunUntil waits for the server's reply to reach the label, which falls from 10 to 0.
            // The extra second lets the bar redraw as full with no countdown left.
            Assert.True(EngineLoop.RunUntil(() => main.DiamondCount.text == "0"));
            EngineLoop.Run(1.1f);
            Assert.Equal("12/12", main.StaminaCount.text);
            Assert.Equal(TimeSpan.Zero, ClientUserDataManager.Instance.UserData.StaminaRefillCountDown);
        }

        [Fact]
        public void NoStaminaOffersTheShopWithoutDiamondsOrTradesOneForTwoStaminaWithThemAndTheBundleUnlessOwned()
        {
            var main = LaunchToMainScreen();
            var user = ClientUserDataManager.Instance.UserData;
            var shop = main.GetSubPanel<OnlineShopPanel>((int) MainScreen.SubPanelTypes.Shop);
            // An empty bar with a running countdown makes the level tap open NoStaminaPopup.
            // Without diamonds the button reads "Go To Shop", and the double-stamina offer shows
            // because it is not owned.
            user.CurrentStamina = 0;
            user.StaminaRefillCountDown = StaminaRefillTime;
            LevelButton(main, 1).onClick.Invoke();
            var popup = WaitFor<NoStaminaPopup>();
            Assert.Equal("Go To Shop", TextOf(popup, "buttonText"));
            Assert.True(popup.transform.Find("doubleStaminaPanel").gameObject.activeSelf);
            // Going to the shop closes the popup and opens the shop tab on its diamond page.
            ButtonOf(popup, "buttonGoToShop").onClick.Invoke();
            EngineLoop.Run(1);
            Assert.Null(Find<NoStaminaPopup>());
            Assert.True(shop.DiamondPackToggle.isOn && main.NavigationButtons[2].isOn);

            // With 3 diamonds and DoubleStamina already owned, the button turns into a trade offer
            // and the bundle panel is hidden.
            user.InventoryData.Diamond = _server.Users.Values.Single().InventoryData.Diamond = 3;
            user.DoubleStamina = true;
            main.NavigationButtons[0].isOn = true;
            EngineLoop.Run(1);
            LevelButton(main, 1).onClick.Invoke();
            popup = WaitFor<NoStaminaPopup>();
            Assert.StartsWith("Yes", TextOf(popup, "buttonText"));
            Assert.False(popup.transform.Find("doubleStaminaPanel").gameObject.activeSelf);
            // The same button now trades one diamond for 2 stamina, so diamonds fall from 3 to 2,
            // the bar reads 2 of the doubled 24, and the player stays on the campaign tab.
            ButtonOf(popup, "buttonGoToShop").onClick.Invoke();
            Assert.Equal("x 2", WaitFor<PurchaseSuccessScreen>().GetComponentInChildren<DailyBonusItem>().Quantity.text);
            Find<PurchaseSuccessScreen>().ButtonCollect.onClick.Invoke();
            Assert.True(EngineLoop.RunUntil(() => main.DiamondCount.text == "2"));
            EngineLoop.Run(1.1f);
            Assert.Equal("2/24", main.StaminaCount.text);
            Assert.True(main.NavigationButtons[0].isOn);
        }

        [Fact]
        public void MaxStaminaIncreasedShowsTheCapsThenTheRatingAfterArea3()
        {
            LaunchToMainScreen();
            ClientUserDataManager.Instance.UserData.DoubleStamina = true;
            // Push loads the prefab at that resource path and configures it before showing. With
            // DoubleStamina owned and Area3 finished, the popup shows the cap rising from 28 to
            // 30, and closing it opens the rating popup.
            var popup = Push<MaxStaminaIncreasedPopup>("Screens/MaxStaminaIncreasedPopup/Screen", p => p.FinishedRace = CampaignRace.Area3);
            Assert.Equal(("28", "30"), (TextOf(popup, "oldMaxStamina"), TextOf(popup, "newMaxStamina")));
            Assert.Equal("Max stamina is now 30!", TextOf(popup, "title"));
            ButtonOf(popup, "buttonOk").onClick.Invoke();
            WaitFor<RateAppPopup>();
        }

        [Fact]
        public void FreeGiftAndDailyCampaignTimersCountDownToZeroAlsoWhilePaused()
        {
            LaunchToMainScreen();
            var user = ClientUserDataManager.Instance.UserData;
            // Traced numbers: after 10.5 s the gift has about 20 s left. After the 50 s pause and
            // 1.1 s more it would be negative, so it stops at zero. The campaign has 100 − 10.5 −
            // 50 − 1.1 = 38.4 s left, inside 38 to 40.
            user.FreeGiftCountDown = TimeSpan.FromSeconds(30);
            user.DailyCampaign.CountDown = TimeSpan.FromSeconds(100);
            EngineLoop.Run(10.5f);
            Assert.InRange(user.FreeGiftCountDown.TotalSeconds, 19, 21);
            EngineLoop.Pause(50);
            EngineLoop.Run(1.1f);
            Assert.Equal(TimeSpan.Zero, user.FreeGiftCountDown);
            Assert.InRange(user.DailyCampaign.CountDown.TotalSeconds, 38, 40);
        }

        [Fact]
        public void DailyBonusMarksTheStreakTicksTodayListsTheRewardsAndGrantsOnClose()
        {
            LaunchToMainScreen();
            var user = ClientUserDataManager.Instance.UserData;
            var diamonds = user.InventoryData.Diamond;
            var mythril = user.InventoryData.Mythril;
            var rewards = new System.Collections.Generic.List<ClientRewardBase> {new ClientRewardDiamond {Quantity = 5}, new ClientRewardMythril {Quantity = 2}};
            // Setup with a streak of 3 ticks the first three panels white and leaves the fourth
            // unticked. The "you got" screen lists both rewards, and the balances are checked
            // after the bonus screen closes.
            var bonus = Push<DailyBonusScreen>("Screens/DailyBonusScreen/Screen", s => s.Setup(3, rewards));
            var panels = bonus.GetComponentsInChildren<DailyBonusPanel>();
            Assert.Equal(new[] {true, true, true, false}, panels.Take(4).Select(p => p.Tick.color == Color.white));
            var gotScreen = WaitFor<DailyBonusYouGotScreen>();
            Assert.Equal(new[] {"x 5", "x 2"}, gotScreen.GetComponentsInChildren<DailyBonusItem>().Select(i => i.Quantity.text));
            ButtonOf(gotScreen, "ButtonOk").onClick.Invoke();
            bonus.ButtonClose.onClick.Invoke();
            Assert.Equal(diamonds + 5, user.InventoryData.Diamond);
            Assert.Equal(mythril + 2, user.InventoryData.Mythril);
        }

        [Fact]
        public void TheBackKeyClosesTheDailyBonusAndGrantsItToo()
        {
            // A plain launch, without LaunchToMainScreen, shows the login daily bonus after the
            // terms are accepted. Escape has to close it just as the close button would.
            Launch();
            AgreeToTerms();
            ButtonOf(WaitFor<DailyBonusYouGotScreen>(), "ButtonOk").onClick.Invoke();
            WaitFor<DailyBonusScreen>();
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(1);
            Assert.Null(Find<DailyBonusScreen>());
            // After the back key, the client's gold matches the server's, so the bonus granted by
            // the server reached the client.
            Assert.Equal(_server.Users.Values.Single().InventoryData.Gold, ClientUserDataManager.Instance.UserData.InventoryData.Gold);
        }

        [Fact]
        public void DailyCampaignInfoShowsTodaysRewardAndTheWeekAndEnterSwitchesTheCampaign()
        {
            var main = LaunchToMainScreen();
            var panel = main.GetSubPanel<CampaignPanel>(0);
            // Setting the daily race to DailySunday decides which rewards the info screen shows.
            // They are identified by the names of the instantiated reward prefabs.
            ClientUserDataManager.Instance.UserData.DailyCampaign.Race = CampaignRace.DailySunday;
            panel.ButtonDailyCampaign.onClick.Invoke();
            var info = WaitFor<DailyCampaignInfoScreen>();
            Assert.EndsWith("clientrewardmythril(Clone)", info.CompletionRewardsAnchor.transform.GetChild(0).gameObject.name);
            Assert.EndsWith("clientrewarddiamond(Clone)", info.CompletionBonusAnchorMonday.transform.GetChild(0).gameObject.name);
            // The rewards info button opens the completion bonus panel, and the full-screen touch
            // area dismisses it before Enter is pressed.
            info.ButtonRewardsInfo.onClick.Invoke();
            Assert.True(info.CompletionBonusPanel.activeSelf);
            info.FullScreenTouchArea.onClick.Invoke();
            // Enter switches the campaign panel to the daily race, and its first level becomes
            // playable.
            info.ButtonEnter.onClick.Invoke();
            EngineLoop.Step();
            Assert.Equal(CampaignRace.DailySunday, panel.CurrentArea);
            Assert.True(LevelButton(main, 1).interactable);
        }

        [Fact]
        public void MaterialsShowMythrilAndTheFiveShards()
        {
            var main = LaunchToMainScreen();
            var inventory = ClientUserDataManager.Instance.UserData.InventoryData;
            // Only mythril and the fire shard are set, so the earth shard count stays at 0.
            inventory.Mythril = 7;
            inventory.ElementShardFire = 4;
            main.ButtonMaterials.onClick.Invoke();
            var materials = WaitFor<MaterialsScreen>();
            Assert.Equal(("7", "4", "0"), (materials.MythrilCount.text, materials.ShardFireCount.text, materials.ShardEarthCount.text));
        }

        [Fact]
        public void HeroDetailsShowTheBackgroundAndUpgradeAnAbilityThroughTheServer()
        {
            var main = LaunchToMainScreen();
            // Sub-panel 1 is card selection. The first inventory slot's info button opens the hero
            // details.
            ButtonOf(main.GetSubPanel<CardSelectionPanel>(1).InventoryPanel.Slots[0], "ButtonInfo").onClick.Invoke();
            var details = WaitFor<HeroDetailsPopup>();
            // The cast gives access to AbilityLevels, which is read after the upgrade.
            var hero = (SellaRo.Assets.Scripts.Common.User.UserHeroData) details.HeroData;
            details.ButtonBackgroundInfo.onClick.Invoke();
            var background = WaitFor<HeroBackgroundInfoPopup>();
            Assert.Equal("The one-eyed king who leads the heroes.", background.BackgroundInfo.text);
            Assert.Equal("This hero can be found in Area1", background.AreaInfo.text);
            background.ButtonOk.onClick.Invoke();

            var abilityPanel = ButtonOf(details.AbilityPanelParent.transform.Find("AbilityPanel0"), "EntirePanelButton");
            abilityPanel.onClick.Invoke();
            var popup = WaitFor<UpgradeHeroAbilityPopup>();
            // ErrorColor is set so that the shortage colour can be compared. Setup then redraws
            // the popup for ability 0 with that colour.
            popup.ErrorColor = Color.red;
            popup.Setup(hero, 0, null);
            Assert.Equal(("Level 1", "Level 2"), (popup.FromLevelText.Text.text, popup.ToLevelText.Text.text));
            // With no mythril the cost reads 0 of 5 in the error colour, and the level-up button
            // is hidden.
            Assert.StartsWith("0/5 ", popup.RequiredMythrilText.text);
            Assert.Equal(Color.red, popup.RequiredMythrilText.color);
            Assert.False(popup.ButtonLevelUp.gameObject.activeSelf);
            popup.ButtonOkMiddle.onClick.Invoke();
            EngineLoop.Run(1);

            // Both copies get the 5 mythril the upgrade costs, so the server can accept it.
            ClientUserDataManager.Instance.UserData.InventoryData.Mythril = 5;
            _server.Users.Values.Single().InventoryData.Mythril = 5;
            abilityPanel.onClick.Invoke();
            popup = WaitFor<UpgradeHeroAbilityPopup>();
            Assert.Equal("5 <sprite name=\"Mythril\">", popup.RequiredMythrilText.text);
            popup.ButtonLevelUp.onClick.Invoke();
            // Waits until the server's reply raises the client's ability 0 to level 2. The
            // server's level, the spent mythril and the details panel's text are then checked.
            Assert.True(EngineLoop.RunUntil(() => hero.AbilityLevels[0] == 2));
            Assert.Equal(2, _server.Users.Values.Single().InventoryHeroes[0].AbilityLevels[0]);
            Assert.Equal(0, ClientUserDataManager.Instance.UserData.InventoryData.Mythril);
            Assert.Equal("Level 2", details.GetComponentInChildren<SellaRo.Assets.Scripts.Client.UI.Common.HeroAbilityPanel>().AbilityLevelText.Text.text);
        }

        [Fact]
        public void AnAbilityUpgradeTheServerRefusesShowsTheErrorPopupAndChangesNothing()
        {
            var main = LaunchToMainScreen();
            ButtonOf(main.GetSubPanel<CardSelectionPanel>(1).InventoryPanel.Slots[0], "ButtonInfo").onClick.Invoke();
            var details = WaitFor<HeroDetailsPopup>();
            var hero = (SellaRo.Assets.Scripts.Common.User.UserHeroData) details.HeroData;
            // Only the client gets mythril, so the client offers the upgrade but the server has
            // none and refuses it.
            ClientUserDataManager.Instance.UserData.InventoryData.Mythril = 5;
            ButtonOf(details.AbilityPanelParent.transform.Find("AbilityPanel0"), "EntirePanelButton").onClick.Invoke();
            WaitFor<UpgradeHeroAbilityPopup>().ButtonLevelUp.onClick.Invoke();
            // The popup shows the localized text under the ErrorMessage.UpgradeAbilityFailed key,
            // and the ability stays at level 1 on both copies.
            Assert.Equal(LanguageManager.Instance.GetTextValue("ErrorMessage.UpgradeAbilityFailed"), WaitFor<Popup>().ContentTextBox.text);
            Assert.Equal(1, hero.AbilityLevels[0]);
            Assert.Equal(1, _server.Users.Values.Single().InventoryHeroes[0].AbilityLevels[0]);
        }

        [Fact]
        public void FromTheDailyMapTheAreaSwitchOpensOnTheCampaignAreaAndEnterBringsItBack()
        {
            var main = LaunchToMainScreen();
            var panel = main.GetSubPanel<CampaignPanel>(0);
            panel.ButtonDailyCampaign.onClick.Invoke();
            WaitFor<DailyCampaignInfoScreen>().ButtonEnter.onClick.Invoke();
            EngineLoop.Step();
            Assert.Equal(ClientUserDataManager.Instance.UserData.DailyCampaign.Race, panel.CurrentArea);
            // Console output is captured while the switch screen opens and runs for a second, so
            // that any printed exception text fails the test. The original writer is restored
            // before asserting.
            var stdout = Console.Out;
            var output = new System.IO.StringWriter();
            Console.SetOut(output);
            panel.ButtonSwitchArea.onClick.Invoke();
            var screen = WaitFor<SwitchCampaignAreaScreen>();
            EngineLoop.Run(1);
            Console.SetOut(stdout);
            Assert.DoesNotContain("Exception", output.ToString());
            // Entering from the switch screen brings the panel back to Area1 with its 11 level
            // buttons.
            screen.ButtonEnter.onClick.Invoke();
            EngineLoop.Step();
            Assert.Equal(CampaignRace.Area1, panel.CurrentArea);
            Assert.Equal(11, panel.LevelButtonsParent.GetComponentsInChildren<Button>().Length);
        }

        [Fact]
        public void SwitchCampaignAreaEntersOnlyReachedAreas()
        {
            var main = LaunchToMainScreen();
            var panel = main.GetSubPanel<CampaignPanel>(0);
            // With the campaign at Area2, selecting the area at index 2 leaves Enter disabled.
            // Index 1 can be entered, and it turns out to be Area2.
            ClientUserDataManager.Instance.UserData.Campaign.Race = CampaignRace.Area2;
            panel.ButtonSwitchArea.onClick.Invoke();
            var screen = WaitFor<SwitchCampaignAreaScreen>();
            EngineLoop.Step();
            ButtonOf(screen.AreaParents[2], "ButtonSelect").onClick.Invoke();
            EngineLoop.Run(1);
            Assert.False(screen.ButtonEnter.interactable);
            ButtonOf(screen.AreaParents[1], "ButtonSelect").onClick.Invoke();
            EngineLoop.Run(1);
            screen.ButtonEnter.onClick.Invoke();
            Assert.Equal(CampaignRace.Area2, panel.CurrentArea);
        }
    }
}
