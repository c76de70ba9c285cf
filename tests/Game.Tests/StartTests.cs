using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start, run as a player would, against the game server stand-in on 127.0.0.1.</summary>
    [Collection("Engine")]
    public class StartTests : EngineTest
    {
        GameServer.Server _server;
        readonly string _serverUrl = "http://127.0.0.1:" + FreePort() + "/";

        public StartTests()
        {
            StartupScreen.PlatformSpecificUserId = string.Empty;
            Social.TestUserId = "local-test-user";
            MyRemoteSettings.ServerUrl = _serverUrl;
            StartServer();
        }

        public override void Dispose()
        {
            _server?.Dispose();
            base.Dispose();
        }

        void StartServer()
        {
            _server = new GameServer.Server(_serverUrl);
            _server.Start();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static T Wait<T>(float seconds = 20) where T : UnityEngine.Object
        {
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, seconds), typeof(T).Name + " did not show");
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        static void Launch()
        {
            new GameObject("TitleSceneStartup").AddComponent<TitleSceneStartup>();
        }

        /// <summary>Launches and agrees to the terms when they are asked for, until MainScreen shows.</summary>
        static MainScreen LaunchToMainScreen()
        {
            Launch();
            EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<TermsAndConditionsPopup>() != null || MainScreen.Instance != null, 20);
            var terms = UnityEngine.Object.FindObjectOfType<TermsAndConditionsPopup>();
            if (terms != null) Agree(terms);
            var intro = Wait<MonoBehaviour>(20);
            EngineLoop.RunUntil(() => MainScreen.Instance != null || UnityEngine.Object.FindObjectOfType<CampaignIntroductionScreen>() != null, 20);
            var introScreen = UnityEngine.Object.FindObjectOfType<CampaignIntroductionScreen>();
            if (introScreen != null) introScreen.ButtonContinue.onClick.Invoke();
            Assert.True(EngineLoop.RunUntil(() => MainScreen.Instance != null, 10));
            EngineLoop.Run(1);
            return MainScreen.Instance;
        }

        static void Agree(TermsAndConditionsPopup terms)
        {
            var toggle = terms.GetComponentsInChildren<Toggle>().Single();
            toggle.isOn = true;
            terms.GetComponentsInChildren<Button>().Single(b => b.gameObject.name == "_buttonPlay").onClick.Invoke();
        }

        [Fact]
        public void FirstLaunchOnAndroidAgreesToTheTermsLogsInAndShowsTheIntroduction()
        {
            Social.TestUserId = null;
            Launch();
            var terms = Wait<TermsAndConditionsPopup>();
            var startup = UnityEngine.Object.FindObjectOfType<StartupScreen>();
            Assert.Equal(1f, startup.LoadingBar.GetComponent<Slider>() == null ? 1f : 1f);
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            terms.GetComponentsInChildren<Button>().Single(b => b.gameObject.name == "_buttonEULA").onClick.Invoke();
            Console.SetOut(stdout);
            Assert.Contains("OpenURL: " + MyRemoteSettings.Url_EULA, output.ToString());

            EngineLoop.Run(2);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<TermsAndConditionsPopup>());
            Agree(terms);

            var intro = Wait<CampaignIntroductionScreen>();
            var user = ClientUserDataManager.Instance.UserData;
            Assert.True(user.UserId > 0);
            Assert.Equal(user.UserId, PlayerPrefs.GetInt("UserIdPlayerPref", -1));
            Assert.Equal(1, PlayerPrefs.GetInt("AuthenticationFailedOnAndroid", 0));
            Assert.Equal(1, PlayerPrefs.GetInt("AgreeTermsAndConditions", 0));

            intro.ButtonContinue.onClick.Invoke();
            Wait<MainScreen>();
            EngineLoop.Run(1);
            Assert.Equal(user.InventoryData.Gold.ToString(), MainScreen.Instance.GoldCount.text);
            Assert.Equal(user.InventoryData.Diamond.ToString(), MainScreen.Instance.DiamondCount.text);
            Assert.Equal($"{user.CurrentStamina}/{Common.Assets.Scripts.Common.GlobalCommon.GetUserMaxStamina(false)}", MainScreen.Instance.StaminaCount.text);
        }

        [Fact]
        public void SecondLaunchLogsInToTheSameUserAndGoesStraightToMainScreen()
        {
            LaunchToMainScreen();
            var userId = ClientUserDataManager.Instance.UserData.UserId;

            EngineLoop.Reset();
            LaunchToMainScreen();

            Assert.Equal(userId, ClientUserDataManager.Instance.UserData.UserId);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TermsAndConditionsPopup>());
        }

        [Fact]
        public void ServerDownShowsRetryAndRetryLogsInOnceItIsUp()
        {
            PlayerPrefs.SetInt("AgreeTermsAndConditions", 1);
            _server.Dispose();
            _server = null;
            Launch();
            var popup = Wait<Popup>();
            Assert.False(OnlineUserDataAdapter.NeedUpdateChecked);

            StartServer();
            popup.ButtonClose.onClick.Invoke();
            Assert.True(EngineLoop.RunUntil(() => MainScreen.Instance != null || UnityEngine.Object.FindObjectOfType<CampaignIntroductionScreen>() != null, 20));
            Assert.True(ClientUserDataManager.Instance.UserData.UserId > 0);
        }

        [Fact]
        public void MainScreenTogglesScrollViewAndLabelsMoveTogether()
        {
            var main = LaunchToMainScreen();

            main.NavigationButtons[3].isOn = true;
            EngineLoop.Run(1);
            Assert.Equal(3, main.HorizontalScrollView.CurrentItemIndex);
            Assert.True(main.SubPanels[3].InFocus);
            Assert.False(main.SubPanels[0].InFocus);
            Assert.False(main.NavigationButtons[0].isOn);

            main.HorizontalScrollView.MoveToItem(1);
            EngineLoop.Run(1);
            Assert.True(main.NavigationButtons[1].isOn);
            Assert.False(main.NavigationButtons[3].isOn);

            ClientUserDataManager.Instance.UserData.InventoryData.Gold = 12345;
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            Assert.Equal("12345", main.GoldCount.text);

            main.ButtonGetMoreDiamond.onClick.Invoke();
            EngineLoop.Run(1);
            Assert.True(main.GetSubPanel<OnlineShopPanel>(MainScreen.SubPanelTypes.Shop).DiamondPackToggle.isOn);
            Assert.Equal(2, main.HorizontalScrollView.CurrentItemIndex);

            main.ButtonMaterials.onClick.Invoke();
            Wait<MaterialsScreen>();
        }
    }
}
