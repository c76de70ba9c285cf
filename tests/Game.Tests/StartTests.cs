/*
 * Drives the title scene through the buttons a player taps, against a local game server started
 * for each test, and checks the terms, login, daily bonus and MainScreen flows. GameTest's
 * constructor writes a temporary remote settings file that points at a free local port and
 * redirects RemoteSettings to it. It then resets the sign-in state and starts the server, and
 * Dispose puts those settings back. WaitFor pumps EngineLoop until a screen exists, and ButtonOf
 * presses a named button on it. LaunchToMainScreen chains these through a full first launch.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The start, run as a player runs it, against the game server stand-in on 127.0.0.1.</summary>
    public abstract class GameTest : EngineTest
    {
        /// <summary>
        /// A new GUID per instance keeps one test's settings file apart from another's.
        /// </summary>
        readonly string _settingsFile = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".json");
        /// <summary>
        /// Captured before the constructor overwrites RemoteSettings.FilePath, so Dispose can
        /// restore the earlier path.
        /// </summary>
        readonly string _oldSettingsFile = RemoteSettings.FilePath;
        protected readonly string _url;
        protected GameServer.Server _server;

        protected GameTest()
        {
            // The URL is fixed once per test and reused by StartServer, so a restarted server
            // listens where the client's settings already point.
            _url = LocalUrl(FreePort());
            // Gives the client its server URL and the terms address that the EULA test later looks
            // for in console output.
            File.WriteAllText(_settingsFile, "{\"ServerUrl\": \"" + _url + "\", \"Url_EULA\": \"https://eula.test/\"}");
            RemoteSettings.FilePath = _settingsFile;
            // Clears the stored platform user, sets the default test user, signs out and puts
            // MainScreen on panel 0, so each test begins as a first launch.
            StartupScreen.PlatformSpecificUserId = string.Empty;
            Social.TestUserId = "local-test-user";
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            MainScreen.StartupPanelIndex = 0;
            StartServer();
        }

        public override void Dispose()
        {
            // Only the server from the latest StartServer call is disposed here, so a test that
            // restarts the server disposes the old one itself first.
            _server?.Dispose();
            RemoteSettings.FilePath = _oldSettingsFile;
            File.Delete(_settingsFile);
            // Restores the default test user, since a test may set it to null to force a new
            // account.
            Social.TestUserId = "local-test-user";
            base.Dispose();
        }

        protected void StartServer()
        {
            // A new server object on each call, on the same URL.
            _server = new GameServer.Server(_url);
            _server.Start();
        }

        protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        protected static T WaitFor<T>() where T : Object
        {
            // Fails with the type's name if nothing of type T appears within the limit. The extra
            // Step gives the new object one more frame before it is returned.
            Assert.True(EngineLoop.RunUntil(() => Find<T>() != null, 20), typeof(T).Name + " did not show");
            EngineLoop.Step();
            return Find<T>();
        }

        protected static T Push<T>(string path, Action<T> setup = null) where T : ScreenLogic
        {
            // Starts the push coroutine without waiting on it, passing setup along, and WaitFor
            // then pumps the loop until the pushed screen exists.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew(path, setup));
            return WaitFor<T>();
        }

        protected static Button ButtonOf(Component screen, string name) =>
            screen.GetComponentsInChildren<Button>().Single(b => b.gameObject.name == name);

        /// <summary>
        /// Adding TitleSceneStartup to a new GameObject starts the game, and everything after it is
        /// driven by pumping EngineLoop.
        /// </summary>
        protected static void Launch() => new GameObject("TitleSceneStartup").AddComponent<TitleSceneStartup>();

        protected static void AgreeToTerms()
        {
            var terms = WaitFor<TermsAndConditionsPopup>();
            // The popup must hold exactly one Toggle, the agree box, and ticking it is what
            // enables the Play button.
            terms.GetComponentsInChildren<Toggle>().Single().isOn = true;
            ButtonOf(terms, "_buttonPlay").onClick.Invoke();
        }

        /// <summary>A first launch through the terms and the introduction, the daily bonus closed.</summary>
        protected static MainScreen LaunchToMainScreen()
        {
            Launch();
            AgreeToTerms();
            // Closed in the order of the first-launch flow: the bonus-received screen, then the
            // daily bonus, then the campaign introduction.
            ButtonOf(WaitFor<DailyBonusYouGotScreen>(), "ButtonOk").onClick.Invoke();
            ButtonOf(WaitFor<DailyBonusScreen>(), "ButtonClose").onClick.Invoke();
            ButtonOf(WaitFor<CampaignIntroductionScreen>(), "ButtonContinue").onClick.Invoke();
            var main = WaitFor<MainScreen>();
            // One second of engine time lets MainScreen settle before callers read its labels.
            EngineLoop.Run(1);
            return main;
        }
    }

    /// <summary>
    /// Shares the Engine collection with TutorialTests, so xUnit runs these tests one at a time
    /// over the shared engine singletons.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : GameTest
    {
        [Fact]
        public void FirstLaunchWaitsForTheTermsThenLogsInANewUserAndShowsTheIntroductionAndTheDailyBonus()
        {
            // With no test user id there is no platform account, so the client must register a new
            // user on the server.
            Social.TestUserId = null;
            Launch();
            var terms = WaitFor<TermsAndConditionsPopup>();
            // While the terms are open, the startup screen keeps its loading text but hides the
            // bar.
            Assert.Equal("UI.StartupScreen.Loading", Find<StartupScreen>().LoadingText.TextKey);
            Assert.False(Find<StartupScreen>().LoadingBar.gameObject.activeSelf);
            Assert.Contains(MusicTrackPlayer.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "MainUI");

            // Console output is captured around the EULA tap to see the address the client would
            // open, and stdout is restored before asserting.
            var stdout = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            ButtonOf(terms, "_buttonEULA").onClick.Invoke();
            Console.SetOut(stdout);
            Assert.Contains("https://eula.test/", output.ToString());
            EngineLoop.Run(2);
            // Two seconds on, the server still has no users: login waits for the terms.
            Assert.Empty(_server.Users);

            AgreeToTerms();
            var bonus = WaitFor<DailyBonusScreen>();
            var intro = WaitFor<CampaignIntroductionScreen>();
            var user = _server.Users.Values.Single();
            Assert.Equal(user.UserId, ClientUserDataManager.Instance.UserData.UserId);
            // With no test user id, the launch is expected to leave 1 in this key.
            Assert.Equal(1, PlayerPrefs.GetInt("AuthenticationFailedOnAndroid", 0));
            Assert.NotNull(bonus);

            ButtonOf(intro, "ButtonContinue").onClick.Invoke();
            var main = WaitFor<MainScreen>();
            EngineLoop.Run(1);
            Assert.Equal(user.InventoryData.Diamond.ToString(), main.DiamondCount.text);
            // Stamina reads as current over maximum, and the maximum comes from GetUserMaxStamina
            // with the user's DoubleStamina flag.
            Assert.Equal($"{user.CurrentStamina}/{GetUserMaxStamina(user.DoubleStamina)}", main.StaminaCount.text);
        }

        [Fact]
        public void PlayStaysDisabledUntilAgreeIsTicked()
        {
            Launch();
            Assert.False(ButtonOf(WaitFor<TermsAndConditionsPopup>(), "_buttonPlay").interactable);
            AgreeToTerms();
            EngineLoop.Run(1);
            Assert.Null(Find<TermsAndConditionsPopup>());
        }

        [Fact]
        public void SecondLaunchLogsInToTheStoredUserAndGoesStraightToMainScreen()
        {
            LaunchToMainScreen();
            var userId = ClientUserDataManager.Instance.UserData.UserId;

            // The test relies on PlayerPrefs outliving the reset, so the stored user and agreed
            // terms carry over to the second launch.
            EngineLoop.Reset();
            Launch();
            WaitFor<MainScreen>();

            Assert.Equal(userId, ClientUserDataManager.Instance.UserData.UserId);
            // Still one user on the server: the second launch logged in rather than registering
            // again.
            Assert.Single(_server.Users);
            Assert.Null(Find<CampaignIntroductionScreen>());
        }

        [Fact]
        public void ServerDownShowsRetryAndRetryGoesOnOnceItIsUp()
        {
            // Agreeing in advance skips the terms popup, so the only Popup that appears is the
            // connection error.
            PlayerPrefs.SetInt("AgreeTermsAndConditions", 1);
            _server.Dispose();
            Launch();
            var popup = WaitFor<Popup>();
            EngineLoop.Run(2);
            Assert.Null(Find<CampaignIntroductionScreen>());

            // The server is back on the same URL before Retry is pressed, so the retry reaches it
            // and a user is created.
            StartServer();
            popup.ButtonClose.onClick.Invoke();
            WaitFor<CampaignIntroductionScreen>();
            Assert.Single(_server.Users);
        }

        [Fact]
        public void MaintenanceShowsAPopupWithoutItsButtonAndStops()
        {
            PlayerPrefs.SetInt("AgreeTermsAndConditions", 1);
            _server.UnderMaintenance = true;
            Launch();
            var popup = WaitFor<Popup>();
            EngineLoop.Run(2);

            // A hidden close button leaves the player no way past the popup.
            Assert.False(popup.ButtonClose.gameObject.activeSelf);
            Assert.Null(Find<CampaignIntroductionScreen>());
            Assert.Null(Find<MainScreen>());
        }

        [Fact]
        public void MainScreenTogglesAndScrollViewMoveTogetherAndTheButtonsOpenTheirScreens()
        {
            var main = LaunchToMainScreen();

            // Turning toggle 3 on must scroll the view to item 3, focus sub-panel 3 and turn
            // toggle 0 off.
            main.NavigationButtons[3].isOn = true;
            EngineLoop.Run(1);
            Assert.Equal(3, main.HorizontalScrollView.CurrentItemIndex);
            Assert.True(main.SubPanels[3].InFocus);
            Assert.False(main.NavigationButtons[0].isOn);

            // The reverse direction: scrolling to item 1 turns toggle 1 on and takes the focus
            // from panel 3.
            main.HorizontalScrollView.MoveToItem(1);
            EngineLoop.Run(1);
            Assert.True(main.NavigationButtons[1].isOn);
            Assert.False(main.SubPanels[3].InFocus);

            ClientUserDataManager.Instance.UserData.InventoryData.Gold = 12345;
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            // The label is read right after the event fires, with no frame in between, so the
            // update has to happen inside the event's handlers.
            Assert.Equal("12345", main.GoldCount.text);

            main.ButtonGetMoreDiamond.onClick.Invoke();
            EngineLoop.Run(1);
            // The get-more-diamonds button opens panel 2, the shop, with its diamond pack toggle
            // on.
            Assert.True(main.GetSubPanel<OnlineShopPanel>(MainScreen.SubPanelTypes.Shop).DiamondPackToggle.isOn);
            Assert.True(main.NavigationButtons[2].isOn);

            main.ButtonMaterials.onClick.Invoke();
            WaitFor<MaterialsScreen>();
            main.ButtonSettings.onClick.Invoke();
            WaitFor<SettingsScreen>();
        }
    }
}
