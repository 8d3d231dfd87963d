using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: a reset engine, the game's singletons cleared and a fresh save folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            Host.Reset();
            foreach (Type type in new[] { typeof(GameInstance), typeof(PersistentData), typeof(Inventory), typeof(LocalizationManager), typeof(ChangeFont) })
            {
                type.GetField("_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            typeof(ScreenFadeManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Host.Reset();
            Directory.Delete(Host.PersistentDataPath, true);
        }
    }
}
