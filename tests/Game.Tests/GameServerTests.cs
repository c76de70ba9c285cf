/*
 * Runs the game server on a free loopback port and checks the client's login and HTTP messages
 * against it. The constructor points Application.dataPath at the project's src/Assets folder,
 * starts the server and writes a remote-settings file naming its URL. Dispose stops the server,
 * restores the saved settings path and data path and deletes that file. The error tests repoint
 * the settings at a port nothing listens on or at a listener that never answers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Assets.Scripts.Client.Common;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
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
            // Five parent steps from the test binaries' folder lead to the folder holding
            // src/Assets.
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

        void PointServerUrlAt(string url)
        {
            // The settings file holds only ServerUrl; pointing RemoteSettings at it sends every
            // later request to that URL.
            File.WriteAllText(_settingsFile, "{\"ServerUrl\": \"" + url + "\"}");
            RemoteSettings.FilePath = _settingsFile;
        }

        /// <summary>
        /// Sends a login, fails the test on any error callback and waits until the adapter reports
        /// the login finished; the result is null when the server refuses.
        /// </summary>
        static LoginMessage.LoginMessageResponseData Login(int userId)
        {
            LoginMessage.LoginMessageResponseData response = null;
            OnlineUserDataAdapter.Login(new LoginMessage.LoginMessageRequestData {UserId = userId, Platform = Application.platform, PlatformSpecificUserId = ""},
                r => response = r, (error, details) => Assert.Fail(error + " " + details));
            Assert.True(EngineLoop.RunUntil(() => OnlineUserDataAdapter.LoginFinished));
            return response;
        }

        [Fact]
        public void NewUserLoginCreatesTheUserWithTheFirstDayBonusAndStoresItsId()
        {
            // User id -1 asks for a new user; the server gives id 1, which is stored in
            // PlayerPrefs.
            var response = Login(-1);

            Assert.True(OnlineUserDataAdapter.LoginSuccess);
            Assert.Equal(1, PlayerPrefs.GetInt("UserIdPlayerPref", -1));
            Assert.Equal(GlobalCommon.CampaignRace.Area1, response.UserData.Campaign.Race);
            Assert.Equal(1, response.UserData.Campaign.LevelOrder);
            Assert.Equal(12, response.UserData.CurrentStamina);
            Assert.Equal(1, response.UserData.ConsequtiveLoginDayCount);
            Assert.Equal(new[] {"Player Hero Odin", "Player Hero Freya"}, response.UserData.InventoryHeroes.ConvertAll(h => h.OccupationName));
            // The first-day bonus is 1000 gold: the response still shows 0 gold while the server's
            // record already holds 1000.
            Assert.Equal(1000, Assert.IsType<ClientRewardGold>(Assert.Single(response.DailyBonus)).Quantity);
            Assert.Equal(0, response.UserData.InventoryData.Gold);
            Assert.Equal(1000, _server.Users[1].InventoryData.Gold);
        }

        [Fact]
        public void UnknownUserIdIsRefused()
        {
            // Id 42 was never created, so no response arrives and the reason is InvalidUserId.
            Assert.Null(Login(42));
            Assert.False(OnlineUserDataAdapter.LoginSuccess);
            Assert.Equal(LoginMessage.LoginFailReason.InvalidUserId, OnlineUserDataAdapter.LoginFailedReason);
        }

        [Fact]
        public void ServerThatDoesNotAnswerGivesTheErrorAndTheLoginIsNotFinished()
        {
            // Nothing listens on the fresh port, so the error callback fires and the login is not
            // reported finished.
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
            // The listener accepts connections but never answers, so only the 1-second timeout can
            // end the request.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                PointServerUrlAt(LocalUrl(((IPEndPoint) silent.LocalEndpoint).Port));
                var timedOut = false;
                HttpMessageManager.SendHttpMessage(new RefreshUserInventoryMessage(new RefreshUserInventoryMessage.RequestData {UserId = 1}),
                    r => Assert.Fail("answered"), (e, d) => Assert.Fail(e), 1f, () => timedOut = true);
                // The timeout callback must fire within 10 seconds; the listener is stopped in
                // finally even when this fails.
                Assert.True(EngineLoop.RunUntil(() => timedOut, 10));
            }
            finally
            {
                silent.Stop();
            }
        }
    }
}
