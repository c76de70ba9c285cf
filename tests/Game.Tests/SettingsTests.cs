/*
 * Tests for the settings screen and its popups, each launching to MainScreen and working through
 * the settings buttons. Results are checked on the client's UserData (Me), on the server record in
 * _server, and on the screen itself. Several tests reset the engine and launch again to show that
 * a choice persists across starts. The Google Play test hooks sceneLoaded so the title scene is
 * rebuilt during an account switch. The leaderboard tests write scores directly through the App42
 * user and scoreboard services.
 */
using System;
using System.Linq;
using System.Text;
using Assets.App42;
using Assets.Scripts.Client.Common.App42Cloud;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using App42User = com.shephertz.app42.paas.sdk.csharp.user.User;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Facebook.Unity;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.TutorialModules;
using SellaRo.Assets.Scripts.Client.Profile;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Game.Tests
{
    /// <summary>The settings screen and its popups, opened from MainScreen against the game server stand-in.</summary>
    [Collection("Engine")]
    public class SettingsTests : GameTest
    {

        /// <summary>
        /// Logs out of Facebook so a session connected in one test does not carry into the next.
        /// </summary>
        public override void Dispose()
        {
            FB.LogOut();
            base.Dispose();
        }

        static UserData Me => ClientUserDataManager.Instance.UserData;

        static SettingsScreen OpenSettings()
        {
            ScreenStack.Instance.GetScreen<MainScreen>().ButtonSettings.onClick.Invoke();
            return WaitFor<SettingsScreen>();
        }

        /// <summary>
        /// Invokes the Button on the same GameObject as the given component.
        /// </summary>
        static void Tap(Component c) => c.GetComponent<Button>().onClick.Invoke();

        /// <summary>
        /// Waits up to 10 seconds for every T to be gone, and names the type in the failure
        /// message.
        /// </summary>
        static void Closes<T>() where T : UnityEngine.Object => Assert.True(EngineLoop.RunUntil(() => Find<T>() == null, 10), typeof(T).Name + " stayed");

        [Fact]
        public void SettingsShowsTheUserAndKeepsTheMusicSwitchAcrossStarts()
        {
            LaunchToMainScreen();
            var settings = OpenSettings();
            // The version line carries the current user id.
            Assert.Equal($"UserId {Me.UserId}, Client Version 1.0.1(1)", settings.ClientVersionText.text);
            Assert.Equal("english", settings.Flag.sprite.name);
            // Both names are compared ignoring case; English and Odin are the defaults after a
            // first launch.
            Assert.Equal("Odin", settings.UserPortrait.overrideSprite.name, true);

            Tap(settings.MusicSwitch);
            // Turning music off mutes every AudioSource on the music player.
            Assert.All(MusicTrackPlayer.Instance.GetComponents<AudioSource>(), s => Assert.True(s.mute));

            // After a restart the switch stays off and the music plays muted, so the choice was
            // saved.
            EngineLoop.Reset();
            Launch();
            WaitFor<MainScreen>();
            settings = OpenSettings();
            Assert.False(settings.MusicSwitch.IsOn);
            Assert.True(settings.SfxSwitch.IsOn);
            Assert.Contains(MusicTrackPlayer.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.mute);
        }

        [Fact]
        public void NicknameIsStoredWhenTheServerTakesItAndThePopupClosesEitherWay()
        {
            LaunchToMainScreen();
            var settings = OpenSettings();
            // Tries "Bob" and then an empty name; the popup must close both times.
            foreach (var name in new[] { "Bob", "" })
            {
                Tap(settings.ButtonSetNickname);
                var popup = WaitFor<UserNicknamePopup>();
                popup.InputField.text = name;
                popup.ButtonOk.onClick.Invoke();
                Closes<UserNicknamePopup>();
            }

            // The empty second try leaves the first nickname in place on the server, in the client
            // and on screen.
            Assert.Equal("Bob", _server.Users[Me.UserId].PlayerNickname);
            Assert.Equal("Bob", Me.PlayerNickname);
            Assert.Equal("Bob", settings.PlayerNickname.text);
        }

        [Fact]
        public void OnlyUnlockedPortraitsCanBePickedAndConfirmStoresTheServersId()
        {
            LaunchToMainScreen();
            // Setting the campaign race to Area1 on both sides changes which portraits are
            // unlocked.
            _server.Users[Me.UserId].Campaign.Race = CampaignRace.Area1;
            Me.Campaign.Race = CampaignRace.Area1;
            var settings = OpenSettings();
            Tap(settings.ButtonSetPortrait);
            var popup = WaitFor<SetUserPortraitPopup>();
            // One step lets the popup build its portrait controls.
            EngineLoop.Step();
            var controls = popup.GetComponentsInChildren<UserPortraitControl>();

            Tap(controls.Single(c => c.UserPortraitId == 102).ClickButton);
            // After portrait 102 is tapped the preview still shows Odin, the portrait the user
            // started with.
            Assert.Equal("Odin", popup.UserPortrait.overrideSprite.name, true);
            Tap(controls.Single(c => c.UserPortraitId == 101).ClickButton);
            Assert.Equal("Goblin", popup.UserPortrait.overrideSprite.name, true);
            popup.ButtonConfirm.onClick.Invoke();
            Closes<SetUserPortraitPopup>();

            // Confirming stores 101 on the server and in the client, and the settings screen shows
            // the new portrait.
            Assert.Equal(101, _server.Users[Me.UserId].PortraitId);
            Assert.Equal(101, Me.PortraitId);
            Assert.Equal("Goblin", settings.UserPortrait.overrideSprite.name, true);
        }

        [Fact]
        public void TheChosenLanguageChangesTheFlagAndIsKeptAcrossStarts()
        {
            LaunchToMainScreen();
            var settings = OpenSettings();
            Tap(settings.ButtonChangeLanguage);
            WaitFor<LanguageScreen>().transform.Find("_toggleGermany").GetComponent<Toggle>().isOn = true;
            // The flag and the invite text change as soon as the German toggle is set.
            Assert.Equal("german", settings.Flag.sprite.name);
            Assert.Equal("Lade Freunde ein und erhalte Diamanten!", settings.AppInviteText.Text.text);

            EngineLoop.Reset();
            Launch();
            WaitFor<MainScreen>();
            // A fresh launch keeps de-DE, so the choice was saved.
            Assert.Equal("de-DE", LanguageManager.Instance.CurrentLanguage);
        }

        [Fact]
        public void FacebookConnectsInvitesForDiamondsOnceAndDisconnects()
        {
            LaunchToMainScreen();
            var settings = OpenSettings();
            Tap(settings.ButtonFacebook);
            // Connecting is asynchronous, so the test waits for the button text to read connected.
            Assert.True(EngineLoop.RunUntil(() => settings.ButtonFacebookText.TextKey == "UI.Common.Connected", 10));

            var diamonds = Me.InventoryData.Diamond;
            Tap(settings.ButtonAppInvite);
            WaitFor<FacebookInviteRewardScreen>();
            var reward = Me.InventoryData.Diamond - diamonds;
            // The first invite pays a positive reward, and the server balance matches the
            // client's.
            Assert.True(reward > 0);
            Assert.Equal(Me.InventoryData.Diamond, _server.Users[Me.UserId].InventoryData.Diamond);
            Tap(settings.ButtonAppInvite);
            EngineLoop.Run(2);
            // A second invite pays nothing more, even after two seconds.
            Assert.Equal(diamonds + reward, Me.InventoryData.Diamond);

            Tap(settings.ButtonFacebook);
            // A second tap on the Facebook button logs out.
            Assert.False(FB.IsLoggedIn);
            Assert.Equal("UI.Common.Disconnected", settings.ButtonFacebookText.TextKey);
        }

        [Fact]
        public void AFacebookAccountLinkedToAnotherPlayerShowsThePopupAndSignsOut()
        {
            LaunchToMainScreen();
            var first = OpenSettings();
            Tap(first.ButtonFacebook);
            Assert.True(EngineLoop.RunUntil(() => first.ButtonFacebookText.TextKey == "UI.Common.Connected", 10));
            // Clears the session, the preferences, the engine, and the social and Google sign-ins
            // so the next launch creates a new user.
            FB.LogOut();
            PlayerPrefs.DeleteAll();
            EngineLoop.Reset();
            Social.TestUserId = null;
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            StartupScreen.PlatformSpecificUserId = string.Empty;
            LaunchToMainScreen();

            var settings = OpenSettings();
            Tap(settings.ButtonFacebook);
            // The Facebook account already belongs to the first user, so connecting fails, stays
            // disconnected and leaves two users on the server.
            Assert.Equal("ErrorMessage.ConnectToFacebookFailed", WaitFor<Popup>().Contents);
            Assert.False(FB.IsLoggedIn);
            Assert.Equal("UI.Common.Disconnected", settings.ButtonFacebookText.TextKey);
            Assert.Equal(2, _server.Users.Count);
        }

        /// <summary>
        /// Runs on every scene load while hooked, and rebuilds only the title scene by calling
        /// Launch.
        /// </summary>
        static void BuildTitleScene(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            if (scene.name == "TitleScene") Launch();
        }

        /// <summary>
        /// The first tap signs out, as the disconnected text shows; the second signs in with the
        /// given account.
        /// </summary>
        static void SignInToGooglePlay(SettingsScreen settings, string account)
        {
            Tap(settings.ButtonGooglePlayGames);
            Assert.Equal("UI.Common.Disconnected", settings.ButtonGooglePlayGamesText.TextKey);
            Social.TestUserId = account;
            Tap(settings.ButtonGooglePlayGames);
        }

        [Fact]
        public void GooglePlayLinksANewAccountAndSwitchesBackToAnExistingOneThroughTheTitleScene()
        {
            LaunchToMainScreen();
            var first = Me.UserId;
            // sceneLoaded is a static event, so the handler is removed in finally.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += BuildTitleScene;
            try
            {
                SignInToGooglePlay(OpenSettings(), "second-account");
                // Signing in with a new account moves the client to a new user bound to that
                // account.
                Assert.True(EngineLoop.RunUntil(() => Me.UserId != first, 20));
                Assert.Equal("second-account", _server.Users[Me.UserId].PlatformSpecificUserId);

                // The settings screen is pushed by its path, since the account switch has replaced
                // the screens.
                SignInToGooglePlay(Push<SettingsScreen>("Screens/SettingsScreen/Screen"), "local-test-user");
                var popup = WaitFor<Popup>();
                Assert.Equal("ErrorMessage.YouCanSwitchAccountLater", popup.Contents);
                popup.ButtonClose.onClick.Invoke();
                // Closing the popup switches back to the first user without creating a third one.
                Assert.True(EngineLoop.RunUntil(() => Me.UserId == first, 20));
                Assert.Equal(2, _server.Users.Count);
            }
            finally
            {
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= BuildTitleScene;
            }
        }

        /// <summary>
        /// Creates an App42 user with its profile first name set to the Base64 of the nickname's
        /// UTF-8 bytes, "Me" giving "TWU=", then saves the score to the board's leaderboard name.
        /// </summary>
        static void SaveScore(LeaderboardType board, string userName, string nickname, double score)
        {
            var users = new UserService();
            users.CreateUser(userName, userName, userName + "@test", new App42CallbackItemBase(null, null));
            var user = new App42User { userName = userName };
            user.GetProfile().SetFirstName(Convert.ToBase64String(Encoding.UTF8.GetBytes(nickname)));
            users.CreateOrUpdateProfile(user, new App42CallbackItemBase(null, null));
            new ScoreBoardService().SaveUserScore(App42ClientManager.GetLeaderboardName(board), userName, score, new App42CallbackItemBase(null, null));
        }

        [Fact]
        public void SocialPanelCyclesTheLeaderboardsShowsTheirScoresAtMostOnceAMinuteAndPaysPendingRewards()
        {
            var main = LaunchToMainScreen();
            // A pending reward of 100 diamonds is added on both sides.
            var reward = new UserPendingRewardData { Id = 1, RewardSource = ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight, RewardSourceExtra = "1", RewardType = ClientRewardBase.RewardType.Diamond, Quantity = 100 };
            _server.Users[Me.UserId].UserPendingRewards.Add(reward);
            Me.UserPendingRewards.Add(reward);
            SaveScore(LeaderboardType.ThreeDaysTotalComboCount, "rival", "Rival", 50);
            // The rival's 50 is saved under its own name and the player's 10 under the name
            // App42Common gives the player's id.
            SaveScore(LeaderboardType.ThreeDaysTotalComboCount, App42Common.GetUserName(Me.UserId), "Me", 10);
            var diamonds = Me.InventoryData.Diamond;

            // Navigation button 3 opens the social tab, which first shows the pending reward
            // screen; collecting it pays 100 and empties the server's list.
            main.NavigationButtons[3].isOn = true;
            var pending = WaitFor<PendingRewardScreen>();
            pending.ButtonCollect.onClick.Invoke();
            Closes<PendingRewardScreen>();
            Assert.Equal(diamonds + 100, Me.InventoryData.Diamond);
            Assert.Empty(_server.Users[Me.UserId].UserPendingRewards);

            var social = main.GetSubPanel<SocialPanel>(MainScreen.SubPanelTypes.Social);
            LeaderboardScorePanel[] Rows()
            {
                // Presses Next up to three times, running one second each, until the total combo
                // board shows.
                for (var i = 0; i < 3 && social.LeaderboardName.TextKey != "UI.Leaderboard.TotalCombo"; i++)
                {
                    social.ButtonNext.onClick.Invoke();
                    EngineLoop.Run(1);
                }
                Assert.Equal("UI.Leaderboard.TotalCombo", social.LeaderboardName.TextKey);
                return social.LeaderboardParent.GetComponentsInChildren<LeaderboardScorePanel>();
            }
            var rows = Rows();
            // Rows are sorted by score, so the rival comes first and the player second, marked as
            // themselves with the second-rank badge.
            Assert.Equal(new[] { "Rival", "Me" }, rows.Select(r => r.UserName.text));
            Assert.Equal(new[] { "50", "10" }, rows.Select(r => r.UserScore.text));
            Assert.True(rows[1].IsMe && rows[1].Rank2nd.gameObject.activeSelf);

            SaveScore(LeaderboardType.ThreeDaysTotalComboCount, "newcomer", "Newcomer", 30);
            social.ButtonNext.onClick.Invoke();
            EngineLoop.Run(1);
            // A third score is saved, yet the board still shows two rows after it comes round
            // again.
            Assert.Equal(2, Rows().Length);

            social.ButtonRewards.onClick.Invoke();
            WaitFor<LeaderboardRewardsScreen>();
        }

        [Fact]
        public void EachWonFightAddsOneToThePlayersVictoriesOnTheLeaderboard()
        {
            LaunchToMainScreen();
            for (var fight = 1; fight <= 2; fight++)
            {
                var reported = false;
                // Reports two won fights, each waiting for its success callback; any other
                // callback fails the test.
                OnlineUserDataAdapter.ReportCampaignFightEnd(fight, CampaignRace.Area1, 1, true, true, r => reported = true, r => Assert.Fail(r.ErrorMessage), (e, d) => Assert.Fail(e), () => Assert.Fail("timeout"));
                Assert.True(EngineLoop.RunUntil(() => reported, 10));
            }
            com.shephertz.app42.paas.sdk.csharp.game.Game mine = null;
            // The result is read right after the call, so the callback must run before it returns;
            // two wins give a score of 2.
            App42ClientManager.Instance.GetMyScoreAndRanking(LeaderboardType.ThreeDaysWinFight, g => mine = g, ex => Assert.Fail(ex.Message));
            Assert.Equal(2, mine.scoreList.Single().GetValue());
        }

        [Fact]
        public void RestorePurchasesShowsTheStoresResult()
        {
            LaunchToMainScreen();
            Tap(OpenSettings().ButtonRestorePurchases);
            Assert.Equal("Your purchases have been restored.", WaitFor<Popup>().ContentTextBox.text);
        }

        [Fact]
        public void TheTutorialListReplaysTheChosenTutorial()
        {
            LaunchToMainScreen();
            Tap(OpenSettings().ButtonViewTutorials);
            var list = WaitFor<TutorialListScreen>();
            // The second button of the list opens Tutorial_1_2, whose name is compared ignoring
            // case.
            list.TutorialsParent.GetComponentsInChildren<Button>()[1].onClick.Invoke();
            var tutorial = WaitFor<TutorialMultipleScreens>();
            Assert.Equal("tutorials.Tutorial_1_2(Clone)", tutorial.gameObject.name, true);
            // Replaying the tutorial also marks it as viewed.
            Assert.True(TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_1_2));
        }

        [Fact]
        public void FeedbackIsSentAndThanked()
        {
            LaunchToMainScreen();
            var feedback = Push<FeedbackScreen>("Screens/FeedbackScreen/Screen");
            feedback.TextInput.text = "Nice game";
            feedback.ButtonSubmit.onClick.Invoke();
            WaitFor<Popup>().ButtonClose.onClick.Invoke();
            Closes<FeedbackScreen>();
            // The server must have received exactly the one text submitted.
            Assert.Equal(new[] { "Nice game" }, _server.Feedback);
        }

        [Fact]
        public void TheProfilePanelSwitchesItsModules()
        {
            var module = new InGameProfileModule("Battle");
            // The module is added to the shared singleton's list and removed in finally so it does
            // not appear in later tests.
            InGameProfileManager.Instance.ProfileModules.Add(module);
            try
            {
                Placeholders.Create("Profile").AddComponent<InGameProfilePanel>();
                EngineLoop.Step();
                // The added module is last, so its row is the panel's last one.
                var row = Find<InGameProfilePanel>().GetComponentsInChildren<InGameProfileModulePanel>().Last();
                Assert.Equal("Battle", row.NameText.text);
                row.Toggle.isOn = true;
                // Setting the row's toggle switches the module on at once.
                Assert.True(module.SwitchedOn);
            }
            finally
            {
                InGameProfileManager.Instance.ProfileModules.Remove(module);
            }
        }
    }
}
