/*
 * Exercises the client framework pieces under the screens: the ScreenStack with its fading pushes
 * and popup variants, the PendingAction queue, ResourceManager caching and bundle loading, the
 * localized loading screen, sound switches, scene transitions, the loading circle and
 * remote-settings setup. Each test starts from a reset engine loop and drives time only through
 * EngineLoop.Step, Run and RunUntil, so timings are checked at exact points. Screens and actions
 * found right after creation are checked again after the loop has run their fades or waits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Audio;
using Assets.SmartLocalization.Scripts.uGUI;
using AssetBundles;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common.Helpers.UI;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class FrameworkTests : EngineTest
    {
        [Fact]
        public void PushedScreenComesFromItsBundleFadesInAndLeavesTheStackWhenRemoved()
        {
            // PushScreenNew is a coroutine started on the stack, and the screen is registered at
            // once, before its fade-in.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<AllLevelsFinishedPopup>("Screens/AllLevelsFinishedPopup/Screen"));
            var popup = ScreenStack.Instance.GetScreen<AllLevelsFinishedPopup>();
            // The instance name is the bundle and path in lower case joined by dots, starting
            // "menu.screens.alllevelsfinishedpopup.screen".
            Assert.StartsWith("menu.screens.alllevelsfinishedpopup.screen", popup.name);
            // A screen cannot be escaped while it fades in; after ClassicPopupSeconds plus a
            // margin it is opaque and escapable.
            Assert.False(popup.CanEscape);

            EngineLoop.Run(ScreenFade.ClassicPopupSeconds + 0.05f);
            Assert.True(popup.CanEscape);
            Assert.Equal(1, popup.GetComponent<CanvasGroup>().alpha);

            // OK removes the popup from the stack at once, but the object is destroyed only after
            // its fade-out.
            popup.ButtonOk.onClick.Invoke();
            Assert.Null(ScreenStack.Instance.GetScreen<AllLevelsFinishedPopup>());
            EngineLoop.Run(ScreenFade.ClassicPopupSeconds + 0.05f);
            // Unity's overloaded equality makes a destroyed object compare equal to null.
            Assert.True(popup == null);
        }

        [Fact]
        public void PopupShowsLocalizedOrRawTextAndFiresCloseAfterItsFadeout()
        {
            var closed = 0;
            // The content and button arguments are localization keys; the returned handle becomes
            // done when the popup closes.
            var waiting = ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError", "UI.Common.Retry", () => closed++);
            EngineLoop.Run(0.5f);
            var popup = ScreenStack.Instance.GetScreen<Popup>();
            Assert.StartsWith("uicommon.", popup.name);
            Assert.Equal(LanguageManager.Instance.GetTextValue("ErrorMessage.NetworkError"), popup.ContentTextBox.text);
            Assert.Equal("Retry", popup.ButtonCloseText.text);
            // No title key is given, so the title box is hidden.
            Assert.False(popup.TitleTextBox.gameObject.activeSelf);

            // A second click during the fade-out must not run the close callback again; it fires
            // once after the fade.
            popup.ButtonClose.onClick.Invoke();
            popup.ButtonClose.onClick.Invoke();
            EngineLoop.Run(0.2f);
            Assert.Equal(1, closed);
            Assert.True(waiting.IsDone);

            // Text that is not a localization key is shown as given.
            ScreenStack.Instance.PopupNoCloseButton("No such key here");
            EngineLoop.Run(0.5f);
            Assert.Equal("No such key here", ScreenStack.Instance.GetScreen<Popup>().ContentTextBox.text);
        }

        [Fact]
        public void PopupExtraButtonRaisesOnlyTheExtraButtonCallback()
        {
            var calls = new List<string>();
            ScreenStack.Instance.PopupExtraButton("ErrorMessage.ReplaceCurrentAccountWarning", "UI.Common.Cancel", "UI.Common.OK", () => calls.Add("close"), () => calls.Add("extra"));
            EngineLoop.Run(0.5f);
            var popup = (PopupOneExtraButton)ScreenStack.Instance.GetScreen<Popup>();
            Assert.Equal("OK", popup.TheButtonTextBox.text);

            // The extra button runs only its own callback; the close callback is not called.
            popup.ExtraButton.onClick.Invoke();
            EngineLoop.Run(0.2f);
            Assert.Equal(new[] { "extra" }, calls);
        }

        [Fact]
        public void PendingActionsRunOneAfterAnotherAndReportCompletion()
        {
            var log = new List<string>();
            // Actions run one after another: the 1-second wait finishes between 0.9 and 1.1
            // seconds, and the empty action then runs in the same span.
            var wait = PendingAction.CreateNew<WaitForSecondsAction>("wait", a => log.Add("wait"));
            wait.Seconds = 1;
            PendingAction.CreateEmpty(a => log.Add("empty"));

            EngineLoop.Run(0.9f);
            Assert.Empty(log);
            EngineLoop.Run(0.2f);
            Assert.Equal(new[] { "wait", "empty" }, log);
            // A finished action's object is destroyed, which Unity's equality reports as null.
            Assert.True(wait == null);
        }

        [Fact]
        public void AnActionCreatedInsideARunningActionRunsAtOnceAndCanBeWaitedFor()
        {
            var log = new List<string>();
            // Outer creates an action while it runs; that inner action runs at once instead of
            // queuing behind "next", and Outer waits for it.
            PendingAction.CreateNew("outer", () => Outer(log));
            PendingAction.CreateEmpty(a => log.Add("next"));

            // Four entries are expected: "inner" and "outer" first, then "next" and "last", whose
            // order is not checked.
            Assert.True(EngineLoop.RunUntil(() => log.Count == 4, 5));
            Assert.Equal(new[] { "inner", "outer" }, log.Take(2));
            Assert.Contains("last", log);
        }

        private static IEnumerator Outer(List<string> log)
        {
            var inner = PendingAction.CreateNew<WaitForSecondsAction>("inner", a => log.Add("inner"));
            inner.Seconds = 0.5f;
            // Yielding the inner action's coroutine holds Outer until the 0.5-second wait is over.
            yield return inner.Coroutine;
            log.Add("outer");
            PendingAction.CreateEmpty(a => log.Add("last"));
        }

        [Fact]
        public void StoppedActionLetsTheQueueGoOnWithoutReportingCompletion()
        {
            var log = new List<string>();
            var wait = PendingAction.CreateNew<WaitForSecondsAction>("wait", a => log.Add("wait"));
            PendingAction.CreateEmpty(a => log.Add("empty"));
            // One step starts the wait action, so it is stopped while running.
            EngineLoop.Step();

            // Stop(false) ends the action without its completion callback, and the queue goes on
            // to the empty action.
            wait.Stop(false);
            EngineLoop.Run(0.2f);
            Assert.Equal(new[] { "empty" }, log);
        }

        [Fact]
        public void ResourceManagerLoadsAnAssetOnceAndAnswersFromItsCache()
        {
            var first = ResourceManager.LoadAsset<TextAsset>(ResourceManager.ResourcesFolder, "Localization/en");
            Assert.Contains("UI.Common.OK", first.text);
            // A second synchronous load of the same path returns the cached object.
            Assert.Same(first, ResourceManager.LoadAsset<TextAsset>(ResourceManager.ResourcesFolder, "Localization/en"));

            var loaded = new List<GameObject>();
            // Two async loads of one path both receive the same object, and a synchronous load
            // with the bundle name in lower case returns it too.
            ResourceManager.LoadAssetAsync<GameObject>("Menu", "Screens/Async/Screen", loaded.Add);
            ResourceManager.LoadAssetAsync<GameObject>("Menu", "Screens/Async/Screen", loaded.Add);
            Assert.True(EngineLoop.RunUntil(() => loaded.Count == 2, 2));
            Assert.Same(loaded[0], loaded[1]);
            Assert.Same(loaded[0], ResourceManager.LoadAsset<GameObject>("menu", "Screens/Async/Screen"));
        }

        [Fact]
        public void ResourceManagerKeepsAnAssetLoadedTwoWaysApart()
        {
            var loaded = new List<GameObject>();
            // An async load still finishes when the same asset is loaded synchronously before it
            // completes.
            ResourceManager.LoadAssetAsync<GameObject>("Menu", "Screens/Both/Screen", loaded.Add);
            Assert.NotNull(ResourceManager.LoadAsset<GameObject>("Menu", "Screens/Both/Screen"));
            Assert.True(EngineLoop.RunUntil(() => loaded.Count == 1, 2));

            // A sprite sheet can be read as one asset or as its sub-assets, in either order.
            Assert.NotNull(ResourceManager.LoadAsset<Sprite>("Menu", "Common/Textures/Sheet"));
            Assert.NotNull(ResourceManager.LoadSubAssets<Sprite>("Menu", "Common/Textures/Sheet"));
            Assert.NotNull(ResourceManager.LoadSubAssets<Sprite>("Menu", "Common/Textures/Sheet2"));
            Assert.NotNull(ResourceManager.LoadAsset<Sprite>("Menu", "Common/Textures/Sheet2"));
        }

        [Fact]
        public void LoadingScreenShowsATipInTheCurrentLanguageAndFollowsLanguageChanges()
        {
            var screen = Placeholders.Create("LoadingScreen").GetComponent<LoadingScreen>();
            // After one step the loading screen has chosen a tip key and shows its text in the
            // current language.
            EngineLoop.Step();
            var key = screen.TipsTextBox.TextKey;
            Assert.StartsWith("Tips.", key);
            Assert.Equal(LanguageManager.Instance.GetTextValue(key), screen.TipsTextBox.Text.text);

            // Changing the language rewrites the tip to the new language's text for the same key.
            LanguageManager.Instance.ChangeLanguage("de-DE");
            Assert.NotEqual("", screen.TipsTextBox.Text.text);
            Assert.Equal(LanguageManager.Instance.GetTextValue(key), screen.TipsTextBox.Text.text);
        }

        [Fact]
        public void SfxAndMusicPlayAndGoSilentWhenSwitchedOff()
        {
            SFXPlayer.Instance.Initialize();
            MusicTrackPlayer.Instance.Initialize();
            // Both players get ready asynchronously, so the loop runs until both report Ready.
            Assert.True(EngineLoop.RunUntil(() => SFXPlayer.Instance.Ready && MusicTrackPlayer.Instance.Ready, 2));

            var button = new GameObject("Button", typeof(Button));
            button.AddComponent<PlaySfxOnButtonClick>();
            // A button carrying PlaySfxOnButtonClick plays the "ButtonClick" clip as a one-shot on
            // the SFX player's source.
            button.GetComponent<Button>().onClick.Invoke();
            var shots = SFXPlayer.Instance.GetComponent<AudioSource>().OneShots;
            Assert.Equal("ButtonClick", shots.Single().clip.name);

            // Switched off, a click adds no shot, and the SFX volume is stored as 0; the default
            // of 1 tells a stored 0 from a missing value.
            SFXPlayer.Instance.Switch(false);
            button.GetComponent<Button>().onClick.Invoke();
            Assert.Single(shots);
            Assert.Equal(0, PlayerPrefs.GetFloat("SfxVolume", 1));

            MusicTrackPlayer.Instance.FadeinMusic(MusicTrackPlayer.MusicGroup.Menu, "MainUI");
            // The menu track fades in for about a second up to volume 1; switching music off mutes
            // the source and sets Volume to 0.
            EngineLoop.Run(1.1f);
            var track = MusicTrackPlayer.Instance.GetComponent<AudioSource>();
            Assert.True(track.isPlaying && track.volume == 1 && !track.mute);
            MusicTrackPlayer.Instance.Switch(false);
            Assert.True(track.mute);
            Assert.Equal(0, MusicTrackPlayer.Instance.Volume);
        }

        [Fact]
        public void LevelTransitionGoesThroughTheLoadingSceneAndSwapsTheBundles()
        {
            var scenes = new List<string>();
            // Each loaded scene is recorded with whether a transition was running, to check the
            // order of scenes.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (s, m) => scenes.Add(s.name + (LevelTransition.InTransition ? " in transition" : ""));
            SceneManager.sceneLoaded += onLoaded;
            var sceneObject = new GameObject("In the old scene");
            // The GamePlay bundle is loaded first so the transition has a bundle to unload.
            ResourceManager.LoadAssetBundle("GamePlay", null);
            EngineLoop.Run(0.2f);
            Assert.True(AssetBundleManager.IsBundleLoaded("GamePlay"));

            // GamePlay is unloaded and Menu loaded, and the loading scene comes before TitleScene,
            // both while in transition.
            LevelTransition.LoadLevel("TitleScene", "LoadingScene", new List<string> { "GamePlay" }, new List<string> { "Menu" });
            Assert.True(EngineLoop.RunUntil(() => !LevelTransition.InTransition, 2));
            SceneManager.sceneLoaded -= onLoaded;

            Assert.Equal(new[] { "LoadingScene in transition", "TitleScene in transition" }, scenes);
            // The object from the old scene is destroyed by the scene change.
            Assert.True(sceneObject == null);
            Assert.False(AssetBundleManager.IsBundleLoaded("GamePlay"));
            Assert.True(AssetBundleManager.IsBundleLoaded("Menu"));
        }

        [Fact]
        public void LoadingCircleStaysWhileItsActionRuns()
        {
            var wait = PendingAction.CreateNew<WaitForSecondsAction>("wait");
            wait.Seconds = 0.5f;
            // The circle is placed under the ScreenStack and lives as long as its 0.5-second
            // action: still there at 0.4 seconds, gone by 0.7.
            var circle = LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", wait);
            Assert.Same(ScreenStack.Instance.transform, circle.transform.parent);

            EngineLoop.Run(0.4f);
            Assert.True(circle != null);
            EngineLoop.Run(0.3f);
            Assert.True(circle == null);
        }

        [Fact]
        public void LoadingAMissingBundleFailsWithoutCallingBack()
        {
            var called = false;
            // A bundle that cannot be found ends with Success false and an error naming it, and
            // the callback is never run.
            var action = (LoadAssetBundle)ResourceManager.LoadAssetBundle("NoSuchBundle", () => called = true);
            EngineLoop.Run(0.2f);
            Assert.False(action.Success);
            Assert.Contains("NoSuchBundle", action.ErrorMsg);
            Assert.False(called);
        }

        [Fact]
        public void ResourceManagerSetsUpTheBundlesOnceRemoteSettingsArrive()
        {
            // Remote settings are forced to update before Initialize, which uses them to set the
            // bundle server URL and the list of server bundles.
            RemoteSettings.ForceUpdate();
            var done = ResourceManager.Initialize();
            Assert.True(EngineLoop.RunUntil(() => done.IsDone, 1));
            Assert.Equal(SellaRo.Assets.Scripts.Client.Common.MyRemoteSettings.AssetBundlesUrl, AssetBundleManager.ServerBundleUrl);
            Assert.StartsWith("http://127.0.0.1", AssetBundleManager.ServerBundleUrl);
            Assert.Contains("ConfigFiles", AssetBundleManager.ServerBundles);
        }
    }
}
