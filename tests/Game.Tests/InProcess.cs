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
            Host.Program.SetNativeDataPath(dataPath);
            EngineHost.Reset();
        }
    }
}
