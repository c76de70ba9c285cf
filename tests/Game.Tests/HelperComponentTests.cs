/*
 * These tests drive single game components one engine frame at a time through EngineLoop and check
 * what they show or play. Each test builds its objects on new GameObjects, sets static or
 * serialized private state through reflection where nothing public exposes it, then steps or runs
 * the loop before asserting. The back-key test depends on order: the popup refuses the key, a
 * running dialogue holds it back, and only then does the key close the tooltip and the screen.
 * OfferWallTests launches the whole game instead and waits for the offer wall to report its
 * content ready.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.Common.Helpers.ParticleSystemHelpers;
using SellaRo.Assets.Scripts.Client.Common.Helpers.UI;
using SellaRo.Assets.Scripts.Client.Common.TutorialModules;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common;
using Assets.Scripts.Client.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, which these need because they
    /// share engine singletons and static fields.
    /// </summary>
    [Collection("Engine")]
    public class HelperComponentTests : EngineTest
    {
        /// <summary>
        /// Presses Escape and then steps two frames, so the assertions that follow see what the
        /// back-key handler did.
        /// </summary>
        static void PressBack()
        {
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Step();
            EngineLoop.Step();
        }

        /// <summary>Sets a serialized private field, as the prefab's Inspector values would.</summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void BackKeyWaitsOutADialogueThenClosesTheTooltipAndTheTopScreen()
        {
            // The handler has to exist before the first key press, or no press would reach the
            // screens.
            new GameObject("HandleBackButtonOnAndroid").AddComponent<HandleBackButtonOnAndroid>();
            // Counts onClose calls so the end of the test can check the popup closes exactly once.
            var closed = 0;
            ScreenStack.Instance.PopupNoCloseButton("Contents", onClose: () => closed++);
            // A popup opened without a close button reports CanEscape false, so the first back
            // press must leave it on top.
            Assert.False(ScreenStack.Instance.GetEscapableScreenOnTop().CanEscape);
            PressBack();
            EngineLoop.Run(0.5f);
            Assert.NotNull(ScreenStack.Instance.TopScreen);
            var tooltip = new GameObject("ToolTip").AddComponent<ToolTipPopup>();

            // One step lets the new DialogueManager start before BeginDialogue is called.
            var dialogue = Placeholders.Create("DialogueManager").AddComponent<DialogueManager>();
            EngineLoop.Step();
            var assets = Application.dataPath;
            // Builds a temporary root holding Resources/Dialogues/Talk.json, a one-node dialogue
            // with a single comment.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "assets-" + Guid.NewGuid(), "Resources", "Dialogues"));
            File.WriteAllText(Path.Combine(folder.FullName, "Talk.json"), "{\"nodes\":[{\"tag\":\"Odin\",\"extraData\":\"Odin\",\"npcComment\":[\"Hello\"]}]}");
            // CreateSubdirectory makes root/GameResources and its Parent is the root again, so
            // dataPath points at the root that also holds Resources.
            Application.dataPath = folder.Parent.Parent.CreateSubdirectory("GameResources").Parent.FullName;
            dialogue.BeginDialogue("Talk");
            // dataPath is restored and the folder deleted right after BeginDialogue, so the
            // dialogue must be read during that call.
            Application.dataPath = assets;
            folder.Parent.Parent.Delete(true);
            // While the dialogue shows, the back key must neither end it nor remove the tooltip.
            PressBack();
            Assert.True(dialogue.ShowingDialogue && tooltip != null);
            // The dialogue has a single node, so one NextStep ends it.
            dialogue.NextStep();
            Assert.False(dialogue.ShowingDialogue);


            PressBack();
            // Unity's overloaded == makes a destroyed object equal null, so this checks that the
            // tooltip was destroyed.
            Assert.True(tooltip == null);
            // Half a second lets the screen finish closing; onClose must have run once and the
            // stack must be empty.
            EngineLoop.Run(0.5f);
            Assert.Equal(1, closed);
            Assert.Null(ScreenStack.Instance.TopScreen);
        }

        [Fact]
        public void SystemMessageBarShowsTheMessageOfTheLanguageHoldsItHidesItAndShowsItAgainAfterItsInterval()
        {
            // The remote settings path is swapped for a temporary file and put back in finally so
            // later tests read their own settings.
            var settings = RemoteSettings.FilePath;
            RemoteSettings.FilePath = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid() + ".json");
            // An interval of 1 and messages for en and de-DE; with the language set to de-DE the
            // bar must pick "Hallo".
            File.WriteAllText(RemoteSettings.FilePath, "{\"SystemMessageBarShowInterval\": 1, \"SystemMessageMap\": {\"en\": \"Hello\", \"de-DE\": \"Hallo\"}}");
            PlayerPrefs.SetString("CurrentLanguage", "de-DE");
            // The schedule is static and shared with the bars of earlier tests.
            typeof(SystemMessageBar).GetField("_lastShowTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, DateTime.MinValue);
            try
            {
                var bar = Placeholders.Create("SystemMessageBar").AddComponent<SystemMessageBar>();
                var group = bar.GetComponent<CanvasGroup>();
                // Five seconds is enough for the bar to show; visible means alpha 1 with raycasts
                // blocked.
                EngineLoop.Run(5);
                Assert.Equal("Hallo", bar.GetComponentInChildren<Text>().text);
                Assert.True(group.alpha == 1 && group.blocksRaycasts);

                // After another 6.5 seconds the bar must be hidden again and let clicks through.
                EngineLoop.Run(6.5f);
                Assert.True(group.alpha == 0 && !group.blocksRaycasts);

                // The schedule field is a DateTime, so the interval is measured in wall-clock time
                // and the test sleeps a real second before one more frame.
                Thread.Sleep(1000);
                EngineLoop.Step();
                Assert.True(group.blocksRaycasts);
            }
            finally
            {
                File.Delete(RemoteSettings.FilePath);
                RemoteSettings.FilePath = settings;
            }
        }

        [Fact]
        public void LogPanelShowsTheDebugMessagesAsTheyComeAndClearsThem()
        {
            // A message appended before the panel exists must appear once the panel starts, so the
            // panel reads the stored messages and not only new ones.
            InGameDebugManager.Instance.Append("Before the panel");
            var panel = Placeholders.Create("LogPanel").AddComponent<LogPanel>();
            EngineLoop.Step();
            Assert.Contains("Before the panel", panel.LogTextBox.text);

            InGameDebugManager.Instance.Append("Tapjoy handle content ready.");
            // Later messages reach the text box without a frame step, each followed by a newline.
            Assert.EndsWith("Tapjoy handle content ready." + Environment.NewLine, panel.LogTextBox.text);

            // Clearing empties both the panel and the messages stored in InGameDebugManager.
            panel.ButtonClearAllLogs.onClick.Invoke();
            Assert.Equal("", panel.LogTextBox.text);
            Assert.Equal("", InGameDebugManager.Instance.GetMessages());
        }

        [Fact]
        public void SoundHelpersPlayOnToggleOnOnEnableAndOnParticlesBornAndDeadNoMoreOftenThanTheirInterval()
        {
            // OneShots records each clip the SFX source plays, in order, which the final assertion
            // compares.
            SFXPlayer.Instance.Initialize();
            Assert.True(EngineLoop.RunUntil(() => SFXPlayer.Instance.Ready, 2));
            var shots = SFXPlayer.Instance.GetComponent<AudioSource>().OneShots;

            var toggle = new GameObject("Toggle", typeof(Toggle), typeof(PlaySfxOnToggleOn)).GetComponent<Toggle>();
            // Turning the toggle on and then off adds a single ButtonClick to the list, so only
            // turning it on plays.
            toggle.isOn = true;
            toggle.isOn = false;

            var panel = new GameObject("Panel");
            // AddComponent on an inactive object does not call OnEnable, so the clip name is set
            // before activation triggers the sound.
            panel.SetActive(false);
            panel.AddComponent<PlaySfxOnEnable>().ClipName = "PopUpOpen";
            panel.SetActive(true);

            var fx = new GameObject("Fx").AddComponent<PlaySfxOnParticleEvents>();
            Set(fx, "clipNameOnBorn", "Clock");
            Set(fx, "clipNameOnDead", "PopUpOpen");
            Set(fx, "playSfxOnBornMinInterval", 1f);
            Set(fx, "volumeScale", 1f);
            var particles = fx.GetComponent<ParticleSystem>();
            // A lifetime of 0.5 seconds lets both particles be born and die within the one second
            // run below.
            particles.startLifetime = 0.5f;
            EngineLoop.Step();
            // Two particles come at once, yet the list holds one Clock and one dead-particle
            // PopUpOpen, so each clip plays no more than once within its interval.
            particles.Emit(2);
            EngineLoop.Run(1);

            Assert.Equal(new[] { "ButtonClick", "PopUpOpen", "Clock", "PopUpOpen" }, shots.Select(s => s.clip.name));
        }
    }

    [Collection("Engine")]
    public class OfferWallTests : GameTest
    {
        [Fact]
        public void OfferWallConnectsAfterLoginAndHasItsContentReady()
        {
            // Agreeing to the terms in advance lets Launch go on past that point on its own.
            PlayerPrefs.SetInt("AgreeTermsAndConditions", 1);
            // A fresh process: no login has finished yet (earlier tests logged in).
            typeof(OnlineUserDataAdapter).GetProperty("LoginFinished").SetValue(null, false);
            Launch();
            // Waits up to 20 seconds, first for the manager to exist and then for its content to
            // be ready.
            Assert.True(EngineLoop.RunUntil(() => TapjoyOfferWallManager.Instance != null && TapjoyOfferWallManager.Instance.IsContentReady, 20));
            Assert.True(Tapjoy.IsConnected && TapjoyOfferWallManager.Instance.Initialized);
            // The same message that the LogPanel test appends by hand must here be written by the
            // offer wall itself.
            Assert.Contains("Tapjoy handle content ready.", InGameDebugManager.Instance.GetMessages());
        }
    }
}
