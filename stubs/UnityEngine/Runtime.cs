// Stand-in for the Unity engine's Time, Screen, Application, PlayerPrefs, Debug, Resources and SceneManager (not the engine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        /// <summary>
        /// In this stub this gives the same value as deltaTime, whereas Unity's unscaledDeltaTime
        /// is independent of Time.timeScale.
        /// </summary>
        public static float unscaledDeltaTime => Engine.deltaTime;
        public static float time => (float)Engine.time;
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;
        /// <summary>
        /// Fixed at 420 in this stub, whereas Unity reports the device's own dpi.
        /// </summary>
        public static float dpi => 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum RuntimePlatform { Android = 11 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static string identifier => "com.example.jigsaw";
        /// <summary>
        /// Only logs the URL in this stub, whereas Unity hands it to the platform to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() { EngineHost.QuitRequested = true; Debug.Log("Application.Quit"); }
        public static void LoadLevel(string name) => Engine.QueueScene(name);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.QueueScene(name);
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> store;
        static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json");
        internal static void Unload() => store = null;
        static Dictionary<string, string> S
        {
            get
            {
                if (store != null) return store;
                try { if (File.Exists(FilePath)) store = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file, starting empty: " + e.Message); }
                return store = store ?? new Dictionary<string, string>();
            }
        }
        public static void SetString(string key, string value)
        {
            S[key] = value ?? "";
            File.WriteAllText(FilePath, JsonSerializer.Serialize(S, new JsonSerializerOptions { WriteIndented = true }));
        }
        public static string GetString(string key, string defaultValue = "") => S.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => Console.WriteLine("Error: " + message + (Object.IsNull(context) ? "" : " [" + context.name + "]"));
        public static void LogException(Exception exception)
        {
            EngineHost.Exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            foreach (var p in Engine.providers)
            {
                Object o = p(path, type);
                if (!Object.IsNull(o) && type.IsInstanceOfType(o)) return o;
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var l = Object.AllLive().Where(type.IsInstanceOfType).ToList();
            Array arr = Array.CreateInstance(type, l.Count);
            for (int i = 0; i < l.Count; i++) arr.SetValue(l[i], i);
            return (Object[])arr;
        }
        /// <summary>
        /// Runs a collection and returns an operation that is already done, whereas Unity's unload
        /// runs asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation { isDone = true }; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.QueueScene(sceneName);
    }
}
