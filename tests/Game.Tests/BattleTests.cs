using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.ObjectPooling;
using SellaRo.Assets.Scripts.Client.GamePlay.Gems;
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
            weatherObj.SetActive(false);
            var weather = weatherObj.AddComponent<WeatherController>();
            weather.AvailableStrengths = new List<float> { 0.25f, 0.5f };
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
            typeof(ShockWave).GetField("_waves", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shockWave, new List<MoveThis> { wave });

            var obj = ObjectPool.CreateObjectPool("shockwaves", prefab, 1).GetObject();
            var objWave = obj.GetComponentInChildren<MoveThis>();
            EngineLoop.Run(1);
            Assert.True(objWave.transform.localPosition.x > 2.5f);

            obj.gameObject.SetActive(false);
            Assert.Equal(Vector3.zero, objWave.transform.localPosition);
        }

        [Fact]
        public void ValueToReachesItsEndValueOverFrames()
        {
            var values = new List<float>();
            var target = new GameObject("Faded");
            ITweenHelper.ValueTo(target, 0, 1, 0.5f, iTween.LoopType.none, iTween.EaseType.linear, values.Add);

            EngineLoop.Run(0.25f);
            Assert.InRange(values[values.Count - 1], 0.4f, 0.6f);
            EngineLoop.Run(0.5f);

            Assert.Equal(1f, values[values.Count - 1]);
            Assert.Equal(values.Count, values.IndexOf(1f) + 1);
        }
    }
}
