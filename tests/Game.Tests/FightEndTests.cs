/*
 * Drives the screens around a fight: the victory and defeat popups, the fight-end rewards screen,
 * the in-game HUD with its quit popup, and the online waiting and won screens. Helpers from
 * GameTest start a local game server and push, find and wait for screens. EnterFight brings the
 * user to MainScreen, loads the GamePlay scene, sets the static fight race, level and id on
 * GamePlayContext and builds a context with its own queue. Going back from a fight loads
 * TitleScene, and the sceneLoaded handler relaunches from there, which is how tests reach
 * MainScreen again. The handler is added per instance and removed in Dispose.
 */
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs;
using Scripts.Client.GamePlay;
using Scripts.Client.GamePlay.Battle;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.Screens.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using Assets.SmartLocalization.Scripts.uGUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The screens around a fight; each test sets the fight state as the battle leaves it.</summary>
    [Collection("Engine")]
    public class FightEndTests : GameTest
    {
        /// <summary>
        /// Kept in a field so the same delegate can be removed in Dispose; otherwise a later test
        /// would relaunch on every TitleScene load.
        /// </summary>
        readonly UnityAction<Scene, LoadSceneMode> _onSceneLoaded = (scene, mode) =>
        {
            if (scene.name == "TitleScene") Launch();
        };

        public FightEndTests()
        {
            SceneManager.sceneLoaded += _onSceneLoaded;
        }

        public override void Dispose()
        {
            SceneManager.sceneLoaded -= _onSceneLoaded;
            base.Dispose();
        }

        /// <summary>
        /// Counts ForceDestroyTurn calls so a test can check that retreating ended the current turn
        /// exactly once.
        /// </summary>
        class Turn : IBattleUnitTurn
        {
            public int Destroyed;
            public void ForceDestroyTurn() => Destroyed++;
        }

        /// <summary>From MainScreen into a fight of the user's current level (or the given one).</summary>
        static GamePlayContext EnterFight(int levelOffset = 0)
        {
            // The scene is loaded before the static fight state is set, and the user's own
            // campaign gives the default race and level.
            LaunchToMainScreen();
            var campaign = ClientUserDataManager.Instance.UserData.Campaign;
            SceneManager.LoadScene("GamePlay");
            GamePlayContext.CurrentFightRace = campaign.Race;
            // An offset of 1 names a level one past the user's progress, which the server refuses
            // in the refused-report test.
            GamePlayContext.CurrentFightLevelOrder = campaign.LevelOrder + levelOffset;
            GamePlayContext.CurrentFightId = 7;
            var context = new GameObject("GamePlay").AddComponent<GamePlayContext>();
            context.ActionProgressQueue = new GameObject("Queue").AddComponent<ActionProgressQueue>();
            return context;
        }

        [Fact]
        public void VictoryReportsTheFightShowsTheRewardsAndGoesBackThroughTheTitleSceneToMainScreen()
        {
            EnterFight();
            var user = _server.Users.Values.Single();
            var level = user.Campaign.LevelOrder;
            var mythril = user.InventoryData.Mythril;
            // Both flags are set as a won fight that moved the campaign forward would leave them,
            // so the victory popup reports the win.
            GamePlayContext.WonPreviousFight = GamePlayContext.CampaignProgressChangedAfterPreviousFight = true;

            Push<VictoryPopup>("VictoryPopup/Screen");
            var end = WaitFor<CampaignFightEndScreen>();
            EngineLoop.Run(1);

            Assert.Null(Find<VictoryPopup>());
            // The server's record and the client's copy of the user must both move one level ahead
            // after the report.
            Assert.Equal(level + 1, user.Campaign.LevelOrder);
            Assert.Equal(level + 1, ClientUserDataManager.Instance.UserData.Campaign.LevelOrder);
            // The rewards label shows the mythril the server added: if the server's total went
            // from 50 to 80 the label reads "x 30".
            Assert.Equal("x " + (user.InventoryData.Mythril - mythril), end.GetComponentInChildren<CampaignFightEndRewardMythril>().Quantity.text);

            ButtonOf(end, "ButtonContinue").onClick.Invoke();
            WaitFor<MainScreen>();
            Assert.Equal("TitleScene", SceneManager.GetActiveScene().name);
            // Going back does not change the fight's level order; it still holds the level that
            // was fought.
            Assert.Equal(level, GamePlayContext.CurrentFightLevelOrder);
        }

        [Fact]
        public void ARefusedVictoryReportShowsTheServersMessageThenGoesBack()
        {
            // Reporting a win one level past the user's progress makes the server refuse; its
            // message is shown and no rewards screen appears.
            EnterFight(levelOffset: 1);

            Push<VictoryPopup>("VictoryPopup/Screen");
            var popup = WaitFor<Popup>();
            EngineLoop.Run(1);
            Assert.Equal("The level is not open", popup.ContentTextBox.text);
            Assert.Null(Find<CampaignFightEndScreen>());

            popup.ButtonClose.onClick.Invoke();
            WaitFor<MainScreen>();
        }

        [Fact]
        public void AVictoryReportThatTimesOutOffersRetryWhichSendsItAgain()
        {
            EnterFight();
            var user = _server.Users.Values.Single();
            // The real server is shut down and a listener that accepts but never answers takes its
            // port, so the victory report times out.
            _server.Dispose();
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, new System.Uri(_url).Port);
            silent.Start();
            Push<VictoryPopup>("VictoryPopup/Screen");
            var popup = WaitFor<Popup>();
            // A timed-out report shows the network error with a Retry button instead of a plain
            // close.
            Assert.Equal(("Network error. Please check your connection.", "Retry"), (popup.ContentTextBox.text, popup.ButtonCloseText.text));
            silent.Stop();
            StartServer();
            // The new server is given the same user record so the resent report finds the user it
            // was sent for.
            _server.Users.Add(user.UserId, user);
            // Pressing Retry sends the report again, and this time the rewards screen follows.
            popup.ButtonClose.onClick.Invoke();
            WaitFor<CampaignFightEndScreen>();
        }

        /// <summary>
        /// ButtonOk returns to panel 0 of MainScreen, ButtonGoToShop to panel 2.
        /// </summary>
        [Theory]
        [InlineData("ButtonOk", 0)]
        [InlineData("ButtonGoToShop", 2)]
        public void DefeatGoesBackToTheChosenPanelAndSendsTheGameStats(string button, int panel)
        {
            EnterFight();
            // Game stats are set so the defeat popup has something to send to the server.
            PlayerStatsManager.Instance.LastGameStats = new GameStats();
            var defeat = Push<DefeatPopup>("DefeatPopup/Screen");
            // The info panel starts hidden; two seconds are run before a button is pressed.
            Assert.False(defeat.InfoPanel.activeSelf);
            EngineLoop.Run(2);

            ButtonOf(defeat, button).onClick.Invoke();
            var main = WaitFor<MainScreen>();
            EngineLoop.Run(1);

            Assert.Equal(panel, main.HorizontalScrollView.CurrentItemIndex);
            // The server stores the received stats keyed by the user's id.
            Assert.True(_server.GamePlayStats.ContainsKey(ClientUserDataManager.Instance.UserData.UserId));
        }

        [Fact]
        public void TheHudOpensOneQuitPopupAndRetreatEndsTheTurnAndGoesBack()
        {
            var context = EnterFight();
            var turn = new Turn();
            context.TurnManager.CurrentTurn = turn;
            var hud = Push<InGameHUD>("InGameHUD/Screen");

            // Before any turn has started, Escape opens no quit popup.
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(1);
            Assert.Null(Find<QuitConfirmPopup>());

            // After the turn starts with its first flag true, Escape is accepted; the key press
            // and a direct Escape call in the same span still give only one popup.
            context.TurnStarted(turn, true, false);
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Step();
            hud.Escape();
            var popup = WaitFor<QuitConfirmPopup>();
            EngineLoop.Run(1);
            // Answering No closes the popup, leaves the HUD as the escapable screen on top and
            // clears its shown flag.
            popup.ButtonNo.onClick.Invoke();
            EngineLoop.Run(1);
            Assert.Same(hud, ScreenStack.Instance.GetEscapableScreenOnTop());
            Assert.False(hud.QuitConfirmPopupShown);

            // The exit button opens the same popup, and Retreat ends the current turn and goes
            // back to MainScreen.
            hud.ButtonExit.onClick.Invoke();
            WaitFor<QuitConfirmPopup>().ButtonRetreat.onClick.Invoke();
            WaitFor<MainScreen>();
            Assert.Equal(1, turn.Destroyed);
        }

        [Fact]
        public void TheHudFollowsTheWaveTheComboCountAndTheFormationBuffs()
        {
            var context = EnterFight();
            var hud = Push<InGameHUD>("InGameHUD/Screen");
            // The wave count decides which banner text key the HUD shows when the player's turn
            // starts.
            var waves = GamePlayConfigManager.Instance.GetWaveCount(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder);
            context.CurrentWave = 1;

            context.TurnStarted(new Turn(), false, false);
            context.TurnStarted(new Turn(), true, false);
            EngineLoop.Run(1);
            var banner = GameObject.Find("ingamehud.wavenotification(Clone)").GetComponentInChildren<LocalizedTmpText>();
            Assert.Equal(waves == 1 ? "Battle.Notification.OneWaveOnly" : "Battle.Notification.Wave", banner.TextKey);

            // The number of combos needed for the next formation phase is read from the buff table
            // at key 2.
            var required = BattleFormationBuff.BuffRequiredComboCountMap[2];
            context.PlayerComboCountAccumulated(true, false, 1, 1);
            // One combo fills 1/required of the bar: with 4 required the bar would be 0.25.
            Assert.Equal(1f / required, hud.ComboCountBar.Value);
            Assert.Equal("Lvl 1", hud.FormationBuffPhaseText.text);
            // A call with false flags and zero counts leaves the phase text at "Lvl 1".
            context.PlayerComboCountAccumulated(false, false, 0, 0);
            Assert.Equal("Lvl 1", hud.FormationBuffPhaseText.text);
            // Reaching the required count fills the bar for one step; a second later it empties
            // and the phase text moves to "Lvl 2".
            context.PlayerComboCountAccumulated(true, true, 1, required);
            EngineLoop.Step();
            Assert.Equal(1f, hud.ComboCountBar.Value);
            EngineLoop.Run(1);
            Assert.Equal(0f, hud.ComboCountBar.Value);
            Assert.Equal("Lvl 2", hud.FormationBuffPhaseText.text);

            // After this formation buff activation the player's formation label stays hidden.
            context.BattleFormationBuffActivated(true, default(BattleFormationBuff.BattleFormationType), 2);
            Assert.False(hud.MyBattleFormationLabel.gameObject.activeSelf);
        }

        [Fact]
        public void TheOnlineWaitingScreenAnimatesAndTheWonPopupGoesBack()
        {
            EnterFight();
            var waiting = Push<OnlineFightWaitingScreen>("OnlineFightWaitingScreen/Screen");
            // After 1.2 seconds the waiting text has settled into its animated "Looking for an
            // opponent .." form.
            EngineLoop.Run(1.2f);
            Assert.Equal("Looking for an opponent ..", waiting.LoadingTextBox.text);
            waiting.SetConnectionConstructed();
            // Once the connection is marked as made, the next step switches the text to the
            // loading message.
            EngineLoop.Step();
            Assert.StartsWith("Connection Constructed. Loading ", waiting.LoadingTextBox.text);
            ScreenStack.Instance.RemoveScreen(waiting);

            var won = Push<OnlineModeWonPopup>("OnlineModeWonPopup/Screen");
            // The won popup's close button starts hidden, but invoking its click still takes the
            // user back to MainScreen.
            Assert.False(won.ButtonClose.gameObject.activeSelf);
            won.ButtonClose.onClick.Invoke();
            WaitFor<MainScreen>();
        }
    }
}
