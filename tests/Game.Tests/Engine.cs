using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>A fresh player for each test: no objects, time at zero, empty PlayerPrefs.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineLoop.Reset();
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            File.Delete(PlayerPrefs.FilePath);
        }
    }
}
