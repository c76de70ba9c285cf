/*
 * Exercises four battle pieces in the stub engine: weather scaling a particle system's emission, a
 * pooled shock wave resetting its waves, the combo pop-up's placement and camera shake, and the
 * quit popup's retreat path. Each test builds its GameObjects directly and sets the fields a scene
 * would hold. It then advances single frames with EngineLoop.Step, or game time with
 * EngineLoop.Run, before asserting. Statics such as GamePlayContext's current fight and
 * ScreenStack.Instance are shared between tests, and the Engine collection keeps these tests from
 * running in parallel with others in that collection.
 */
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.UI.Screens.InGameHUD;
using Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.ObjectPooling;
using SellaRo.Assets.Scripts.Client.GamePlay.Gems;
using Common.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using TMPro;
using UnityEngine.Analytics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class BattleTests : EngineTest
    {
        [Fact]
        public void WeatherScalesTheAuthoredEmissionByAWeightedStrength()
        {
            var rain = new GameObject("Rain").AddComponent<ParticleSystem>();
            var emission = rain.emission;
            emission.rateOverTime = 40;
            var weatherObj = new GameObject("Weather");
            // Deactivating first holds back the controller's activation callbacks until the lists
            // below are filled; SetActive(true) then runs them.
            weatherObj.SetActive(false);
            var weather = weatherObj.AddComponent<WeatherController>();
            weather.AvailableStrengths = new List<float> { 0.25f, 0.5f };
            // Weight 0 rules out 0.25, so 0.5 is the only strength that can be drawn: 40 × 0.5
            // gives the 20 asserted below.
            weather.StrengthWeigths = new List<int> { 0, 1 };
            weather.WeatherParticleSystems.Add(rain);

            weatherObj.SetActive(true);
            EngineLoop.Step();

            Assert.Equal(20f, rain.emission.rateOverTime.constant);
        }

        [Fact]
        public void ShockWaveResetsItsWavesWhenReturnedToThePool()
        {
            var prefab = new GameObject("ShockWave");
            var wave = new GameObject("Wave").AddComponent<MoveThis>();
            wave.transform.SetParent(prefab.transform, false);
            wave.Velocity = new Vector3(3, 0, 0);
            var shockWave = prefab.AddComponent<ShockWave>();
            // The wave list is private, so it is set through reflection to hold the one child
            // wave.
            typeof(ShockWave).GetField("_waves", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shockWave, new List<MoveThis> { wave });

            // A pool of one copy; GetObject hands out that copy, whose child wave is the one
            // checked below.
            var obj = ObjectPool.CreateObjectPool("shockwaves", prefab, 1).GetObject();
            var objWave = obj.GetComponentInChildren<MoveThis>();
            // At 3 units per second for one second the wave moves about 3 on x; the test only
            // requires more than 2.5.
            EngineLoop.Run(1);
            Assert.True(objWave.transform.localPosition.x > 2.5f);

            // Deactivating the copy is how it goes back to the pool, and that alone must bring the
            // wave back to the origin.
            obj.gameObject.SetActive(false);
            Assert.Equal(Vector3.zero, objWave.transform.localPosition);
        }

        [Fact]
        public void ComboPopUpShowsTheCountAtTheGemsPlaceAndShakesTheCamera()
        {
            var context = new GameObject("GamePlay").AddComponent<GamePlayContext>();
            context.GemBoard = new GameObject("GemBoard").AddComponent<GemBoard>();
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            context.GamePlayMainCamera = camera;
            var comboMessages = new GameObject("ComboMessages").AddComponent<ComboMessageManager>();
            EngineLoop.Step();

            // A combo count of 0 must add no message; the count of 3 below adds the first child.
            context.ComboCountChanged(new GemLocation(2, 1), 0);
            Assert.Equal(0, comboMessages.transform.childCount);
            context.ComboCountChanged(new GemLocation(2, 1), 3);

            // Cell (2,1) is at viewport (0.6125, 0.6) of the camera, on a 1920x1080 canvas.
            var message = (RectTransform)comboMessages.transform.GetChild(0);
            Assert.Equal("Combo X 3", message.GetComponentInChildren<TMP_Text>().text);
            // 0.6125 × 1920 = 1176 and 0.6 × 1080 = 648 on the canvas.
            Assert.Equal(1176f, message.anchoredPosition.x, 2);
            Assert.Equal(648f, message.anchoredPosition.y, 2);
            Assert.Equal(1.331f, message.localScale.x, 3);
            // One frame starts the shake, moving the camera off its origin; half a second later it
            // must be back at zero.
            EngineLoop.Step();
            Assert.NotEqual(Vector3.zero, camera.transform.localPosition);
            EngineLoop.Run(0.5f);
            Assert.Equal(Vector3.zero, camera.transform.localPosition);
        }

        [Fact]
        public void RetreatClosesTheQuitPopupReportsTheQuitAndShowsTheQueueAgain()
        {
            var context = new GameObject("GamePlay").AddComponent<GamePlayContext>();
            context.ActionProgressQueue = new GameObject("Queue").AddComponent<ActionProgressQueue>();
            // These statics feed the LevelQuit event checked at the end, where LevelOrder must be
            // 4.
            GamePlayContext.CurrentFightRace = GlobalCommon.CampaignRace.RandomStage1;
            GamePlayContext.CurrentFightLevelOrder = 4;
            int retreats = 0, closed = 0;
            // The push runs as a coroutine; its callback counts each retreat and each close so
            // both can be asserted once.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<QuitConfirmPopup>("QuitConfirmPopup/Screen", screen =>
            {
                screen.RetreatConfirmed = () => retreats++;
                screen.PopupClosed = () => closed++;
            }));
            var popup = ScreenStack.Instance.GetScreen<QuitConfirmPopup>();
            EngineLoop.Step();
            // Showing the quit popup hides the action queue until the popup closes.
            Assert.False(context.ActionProgressQueue.gameObject.activeSelf);

            popup.ButtonRetreat.onClick.Invoke();
            // One second of game time lets the popup finish closing before the counts and the
            // queue are checked.
            EngineLoop.Run(1);

            Assert.Equal(1, retreats);
            Assert.Equal(1, closed);
            Assert.True(context.ActionProgressQueue.gameObject.activeSelf);
            Assert.Contains(Analytics.Events, e => e.Key == "LevelQuit" && (int)e.Value["LevelOrder"] == 4 && (bool)e.Value["IsActiveStage"]);
        }
    }
}
