using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class GameServerTests : EngineTest
    {
        readonly GameServer.Server _server;
        readonly string _settingsFile = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".json");
        readonly string _oldSettingsFile = RemoteSettings.FilePath;
        readonly string _oldDataPath = Application.dataPath;

        public GameServerTests()
        {
            Application.dataPath = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "src", "Assets");
            _server = new GameServer.Server(LocalUrl(FreePort()));
            _server.Start();
            PointServerUrlAt(_server.Url);
        }

        public override void Dispose()
        {
            _server.Dispose();
            RemoteSettings.FilePath = _oldSettingsFile;
            Application.dataPath = _oldDataPath;
            File.Delete(_settingsFile);
            base.Dispose();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string LocalUrl(int port) => "http://127.0.0.1:" + port + "/Handlers/";

        void PointServerUrlAt(string url)
        {
            File.WriteAllText(_settingsFile, "{\"ServerUrl\": \"" + url + "\"}");
            RemoteSettings.FilePath = _settingsFile;
        }

        static LoginMessage.LoginMessageResponseData Login(int userId)
        {
            LoginMessage.LoginMessageResponseData response = null;
            OnlineUserDataAdapter.Login(new LoginMessage.LoginMessageRequestData {UserId = userId, Platform = Application.platform, PlatformSpecificUserId = ""},
                r => response = r, (error, details) => Assert.Fail(error + " " + details));
            Assert.True(EngineLoop.RunUntil(() => OnlineUserDataAdapter.LoginFinished));
            return response;
        }

        static TResponse Send<TRequest, TResponse>(HttpMessage<TRequest, TResponse> message)
        {
            var done = false;
            var response = default(TResponse);
            HttpMessageManager.SendHttpMessage(message, r => { response = r; done = true; }, (error, details) => Assert.Fail(error + " " + details));
            Assert.True(EngineLoop.RunUntil(() => done));
            return response;
        }

        [Fact]
        public void NewUserLoginCreatesTheUserWithTheFirstDayBonusAndStoresItsId()
        {
            var response = Login(-1);

            Assert.True(OnlineUserDataAdapter.LoginSuccess);
            Assert.Equal(1, PlayerPrefs.GetInt("UserIdPlayerPref", -1));
            Assert.Equal(GlobalCommon.CampaignRace.Area1, response.UserData.Campaign.Race);
            Assert.Equal(1, response.UserData.Campaign.LevelOrder);
            Assert.Equal(12, response.UserData.CurrentStamina);
            Assert.Equal(1, response.UserData.ConsequtiveLoginDayCount);
            Assert.Equal(new[] {"Player Hero Odin", "Player Hero Freya"}, response.UserData.InventoryHeroes.ConvertAll(h => h.OccupationName));
            Assert.Equal(1000, Assert.IsType<ClientRewardGold>(Assert.Single(response.DailyBonus)).Quantity);
            Assert.Equal(0, response.UserData.InventoryData.Gold);
            Assert.Equal(1000, _server.Users[1].InventoryData.Gold);
        }

        [Fact]
        public void KnownUserLoginReturnsTheStoredUserAndMovesTheStreakOnTheNextDay()
        {
            var day = new DateTime(2026, 3, 2, 12, 0, 0, DateTimeKind.Utc);
            _server.UtcNow = () => day;
            var userId = Login(-1).UserData.UserId;
            _server.Users[userId].PlayerNickname = "Ann";

            var sameDay = Login(userId);
            Assert.Equal("Ann", sameDay.UserData.PlayerNickname);
            Assert.Empty(sameDay.DailyBonus);

            day = day.AddDays(1);
            var nextDay = Login(userId);
            Assert.Equal(2, nextDay.UserData.ConsequtiveLoginDayCount);
            Assert.Equal(5, Assert.IsType<ClientRewardDiamond>(Assert.Single(nextDay.DailyBonus)).Quantity);
            Assert.Single(_server.Users);
        }

        [Fact]
        public void UnknownUserIdIsRefused()
        {
            Assert.Null(Login(42));
            Assert.False(OnlineUserDataAdapter.LoginSuccess);
            Assert.Equal(LoginMessage.LoginFailReason.InvalidUserId, OnlineUserDataAdapter.LoginFailedReason);
        }

        [Fact]
        public void ServerThatDoesNotAnswerGivesTheErrorAndTheLoginIsNotFinished()
        {
            PointServerUrlAt(LocalUrl(FreePort()));
            string error = null;
            OnlineUserDataAdapter.Login(new LoginMessage.LoginMessageRequestData {UserId = -1, PlatformSpecificUserId = ""},
                r => Assert.Fail("answered"), (e, details) => error = e);

            Assert.True(EngineLoop.RunUntil(() => error != null));
            Assert.False(OnlineUserDataAdapter.LoginFinished);
        }

        [Fact]
        public void ServerThatHangsGivesTheTimeout()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                PointServerUrlAt(LocalUrl(((IPEndPoint) silent.LocalEndpoint).Port));
                var timedOut = false;
                HttpMessageManager.SendHttpMessage(new RefreshUserInventoryMessage(new RefreshUserInventoryMessage.RequestData {UserId = 1}),
                    r => Assert.Fail("answered"), (e, d) => Assert.Fail(e), 1f, () => timedOut = true);
                Assert.True(EngineLoop.RunUntil(() => timedOut, 10));
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void ExchangeTakesThePriceAndIsRefusedWithoutEnoughDiamonds()
        {
            var userId = Login(-1).UserData.UserId;
            string refusal = null;
            var exchange = new ExchangeDiamondForProductMessage(new ExchangeDiamondForProductMessage.RequestData {UserId = userId, ProductType = PurchaseCommon.ExchangeProductType.GoldPackMedium});
            HttpMessageManager.SendHttpMessage(exchange, r => Assert.Fail("granted"), (e, details) => refusal = details);
            Assert.True(EngineLoop.RunUntil(() => refusal != null));
            Assert.Equal("Not enough diamonds", refusal);

            _server.Users[userId].InventoryData.Diamond = 120;
            var reward = Assert.IsType<ClientRewardGold>(Send(exchange).Reward);
            Assert.Equal(5500, reward.Quantity);
            Assert.Equal(20, _server.Users[userId].InventoryData.Diamond);
            Assert.Equal(6500, _server.Users[userId].InventoryData.Gold);
        }

        [Fact]
        public void AbilityUpgradeChecksHeroLevelAndMythril()
        {
            var userId = Login(-1).UserData.UserId;
            var user = _server.Users[userId];
            var hero = user.InventoryHeroes[0];
            var upgrade = new UpgradeHeroAbilityMessage(new UpgradeHeroAbilityMessage.RequestData {UserId = userId, HeroId = hero.HeroId, AbilityIndex = 1});

            Assert.Equal("The hero level is too low", Send(upgrade).ErrorMessage);
            hero.HeroLevel = 3;
            Assert.Equal("Not enough Mythril", Send(upgrade).ErrorMessage);
            user.InventoryData.Mythril = 7;
            Assert.True(Send(upgrade).Result);
            Assert.Equal(2, hero.AbilityLevels[1]);
            Assert.Equal(2, user.InventoryData.Mythril);
        }

        [Fact]
        public void FightReportOfTheCurrentLevelMovesTheCampaignOnAndAFurtherLevelIsRefused()
        {
            var login = Login(-1);
            new GameObject("User").AddComponent<ClientUserDataManager>().UserData = login.UserData;
            ReportCampaignFightEndMessage.ResponseData won = null, refused = null;

            OnlineUserDataAdapter.ReportCampaignFightEnd(1, GlobalCommon.CampaignRace.Area1, 1, true, true, r => won = r, r => Assert.Fail(r.ErrorMessage), (e, d) => Assert.Fail(e), () => Assert.Fail("timeout"));
            Assert.True(EngineLoop.RunUntil(() => won != null));
            Assert.Equal(2, ClientUserDataManager.Instance.UserData.Campaign.LevelOrder);
            Assert.Equal(2, _server.Users[login.UserData.UserId].Campaign.LevelOrder);

            OnlineUserDataAdapter.ReportCampaignFightEnd(2, GlobalCommon.CampaignRace.Area1, 3, true, true, r => Assert.Fail("won"), r => refused = r, (e, d) => Assert.Fail(e), () => Assert.Fail("timeout"));
            Assert.True(EngineLoop.RunUntil(() => refused != null));
            Assert.Equal("The level is not open", refused.ErrorMessage);
        }
    }
}
