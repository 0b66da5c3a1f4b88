using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// For tests that drive the game's classes in this process: one data folder for the engine and
    /// the native library, set before the library's first call.
    /// </summary>
    public static class InProcess
    {
        static readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", "in-process-" + Guid.NewGuid().ToString("N"));

        public static void Begin()
        {
            Directory.CreateDirectory(dataPath);
            EngineHost.PersistentDataPath = dataPath;
            Environment.SetEnvironmentVariable("JALTEVIO_DATA", dataPath);
            EngineHost.Reset();
        }

        /// <summary>Runs frames until the condition holds or the frames run out.</summary>
        public static bool FramesUntil(Func<bool> condition, int frames = 300)
        {
            for (int i = 0; i < frames && !condition(); i++)
                EngineHost.Frame(Host.Program.FrameTime);
            return condition();
        }
    }
}
