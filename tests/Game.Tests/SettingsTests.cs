using System;
using System.Linq;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common.User;
using Facebook.Unity;
using SellaRo.Assets.Scripts.Client.Profile;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    /// <summary>The settings screen and its popups, opened from MainScreen against the game server stand-in.</summary>
    [Collection("Engine")]
    public class SettingsTests : IDisposable
    {
        readonly StartTests _game = new StartTests();

        public void Dispose()
        {
            FB.LogOut();
            _game.Dispose();
        }

        static UserData Me => ClientUserDataManager.Instance.UserData;

        static SettingsScreen OpenSettings()
        {
            ScreenStack.Instance.GetScreen<MainScreen>().ButtonSettings.onClick.Invoke();
            return WaitFor<SettingsScreen>();
        }

        static void Tap(Component c) => c.GetComponent<Button>().onClick.Invoke();

        static void Closes<T>() where T : UnityEngine.Object => Assert.True(EngineLoop.RunUntil(() => Find<T>() == null, 10), typeof(T).Name + " stayed");

        [Fact]
        public void SettingsShowsTheUserAndKeepsTheMusicSwitchAcrossStarts()
        {
            LaunchToMainScreen();
            var settings = OpenSettings();
            Assert.Equal($"UserId {Me.UserId}, Client Version 1.0.1(1)", settings.ClientVersionText.text);
            Assert.Equal("english", settings.Flag.sprite.name);
            Assert.Equal("Odin", settings.UserPortrait.overrideSprite.name, true);

            Tap(settings.MusicSwitch);
            Assert.All(MusicTrackPlayer.Instance.GetComponents<AudioSource>(), s => Assert.True(s.mute));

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
            foreach (var name in new[] { "Bob", "" })
            {
                Tap(settings.ButtonSetNickname);
                var popup = WaitFor<UserNicknamePopup>();
                popup.InputField.text = name;
                popup.ButtonOk.onClick.Invoke();
                Closes<UserNicknamePopup>();
            }

            Assert.Equal("Bob", _game._server.Users[Me.UserId].PlayerNickname);
            Assert.Equal("Bob", Me.PlayerNickname);
            Assert.Equal("Bob", settings.PlayerNickname.text);
        }

        [Fact]
        public void OnlyUnlockedPortraitsCanBePickedAndConfirmStoresTheServersId()
        {
            LaunchToMainScreen();
            _game._server.Users[Me.UserId].Campaign.Race = CampaignRace.Area1;
            Me.Campaign.Race = CampaignRace.Area1;
            var settings = OpenSettings();
            Tap(settings.ButtonSetPortrait);
            var popup = WaitFor<SetUserPortraitPopup>();
            EngineLoop.Step();
            var controls = popup.GetComponentsInChildren<UserPortraitControl>();

            Tap(controls.Single(c => c.UserPortraitId == 102).ClickButton);
            Assert.Equal("Odin", popup.UserPortrait.overrideSprite.name, true);
            Tap(controls.Single(c => c.UserPortraitId == 101).ClickButton);
            Assert.Equal("Goblin", popup.UserPortrait.overrideSprite.name, true);
            popup.ButtonConfirm.onClick.Invoke();
            Closes<SetUserPortraitPopup>();

            Assert.Equal(101, _game._server.Users[Me.UserId].PortraitId);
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
            Assert.Equal("german", settings.Flag.sprite.name);
            Assert.Equal("Lade Freunde ein und erhalte Diamanten!", settings.AppInviteText.Text.text);

            EngineLoop.Reset();
            Launch();
            WaitFor<MainScreen>();
            Assert.Equal("de-DE", LanguageManager.Instance.CurrentLanguage);
        }

        [Fact]
        public void FacebookConnectsInvitesForDiamondsOnceAndDisconnects()
        {
            LaunchToMainScreen();
            var settings = OpenSettings();
            Tap(settings.ButtonFacebook);
            Assert.True(EngineLoop.RunUntil(() => settings.ButtonFacebookText.TextKey == "UI.Common.Connected", 10));

            var diamonds = Me.InventoryData.Diamond;
            Tap(settings.ButtonAppInvite);
            WaitFor<FacebookInviteRewardScreen>();
            var reward = Me.InventoryData.Diamond - diamonds;
            Assert.True(reward > 0);
            Assert.Equal(Me.InventoryData.Diamond, _game._server.Users[Me.UserId].InventoryData.Diamond);
            Tap(settings.ButtonAppInvite);
            EngineLoop.Run(2);
            Assert.Equal(diamonds + reward, Me.InventoryData.Diamond);

            Tap(settings.ButtonFacebook);
            Assert.False(FB.IsLoggedIn);
            Assert.Equal("UI.Common.Disconnected", settings.ButtonFacebookText.TextKey);
        }

        [Fact]
        public void RestorePurchasesShowsTheStoresResult()
        {
            LaunchToMainScreen();
            Tap(OpenSettings().ButtonRestorePurchases);
            Assert.Equal("Your purchases have been restored.", WaitFor<Popup>().ContentTextBox.text);
        }

        [Fact]
        public void FeedbackIsSentAndThanked()
        {
            LaunchToMainScreen();
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<FeedbackScreen>("Screens/FeedbackScreen/Screen"));
            var feedback = WaitFor<FeedbackScreen>();
            feedback.TextInput.text = "Nice game";
            feedback.ButtonSubmit.onClick.Invoke();
            WaitFor<Popup>().ButtonClose.onClick.Invoke();
            Closes<FeedbackScreen>();
            Assert.Equal(new[] { "Nice game" }, _game._server.Feedback);
        }

        [Fact]
        public void TheProfilePanelSwitchesItsModules()
        {
            var module = new InGameProfileModule("Battle");
            InGameProfileManager.Instance.ProfileModules.Add(module);
            try
            {
                Placeholders.Create("Profile").AddComponent<InGameProfilePanel>();
                EngineLoop.Step();
                var row = Find<InGameProfilePanel>().GetComponentsInChildren<InGameProfileModulePanel>().Last();
                Assert.Equal("Battle", row.NameText.text);
                row.Toggle.isOn = true;
                Assert.True(module.SwitchedOn);
            }
            finally
            {
                InGameProfileManager.Instance.ProfileModules.Remove(module);
            }
        }
    }
}
