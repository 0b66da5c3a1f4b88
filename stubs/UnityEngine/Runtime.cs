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
        public static float unscaledDeltaTime => Engine.unscaledDeltaTime;
        public static float smoothDeltaTime => Engine.deltaTime;
        public static float time => (float)Engine.time;
        public static float unscaledTime => (float)Engine.unscaledTime;
        public static float timeSinceLevelLoad => (float)Engine.time;
        // Simulated: the player's clock advances only with the host's frames.
        public static float realtimeSinceStartup => (float)Engine.unscaledTime;
        public static int frameCount => Engine.frameCount;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = Math.Max(0f, value); }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;
        public static float dpi { get; set; } = 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { English = 10, Unknown = 42 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static string temporaryCachePath { get { var p = Path.Combine(EngineHost.PersistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string identifier => Environment.GetEnvironmentVariable("UNITY_APPLICATION_IDENTIFIER") ?? "com.example.jigsaw";
        public static string bundleIdentifier => identifier;
        public static string version => "1.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }
        public static string loadedLevelName => Engine.activeScene;
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { EngineHost.QuitRequested = true; Debug.Log("Application.Quit"); }
        public static void LoadLevel(string name) => Engine.QueueScene(name);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.QueueScene(name);
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>(); public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>(); public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>(); }
        static Store store;
        static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json");
        internal static void Unload() => store = null;
        static Store S
        {
            get
            {
                if (store != null) return store;
                try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file, starting empty: " + e.Message); }
                return store = store ?? new Store();
            }
        }
        static void Write(string key)
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(S, new JsonSerializerOptions { WriteIndented = true }));
        }
        static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Write(key); }
        public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Write(key); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value ?? ""; Write(key); }
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Write(key); }
        public static void DeleteAll() { store = new Store(); Write(null); }
        public static void Save() => Write(null);
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;
        static string Ctx(Object context) => Object.IsNull(context) ? "" : " [" + context.name + "]";
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void Log(object message, Object context) => Console.WriteLine(message + Ctx(context));
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => Console.WriteLine("Warning: " + message + Ctx(context));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => Console.WriteLine("Error: " + message + Ctx(context));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception)
        {
            EngineHost.Exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
        public static void Break() { }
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
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => (T[])FindObjectsOfTypeAll(typeof(T));
        public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); var op = new AsyncOperation(); op.Finish(); return op; }
        public static void UnloadAsset(Object assetToUnload) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string sceneName;
        public string name => sceneName;
        public bool isLoaded => sceneName != null;
        public bool IsValid() => !string.IsNullOrEmpty(sceneName);
        public int buildIndex => -1;
        public GameObject[] GetRootGameObjects() => Engine.Roots().Where(g => !g.dontDestroyOnLoad).ToArray();
    }

    public static class SceneManager
    {
        public static event System.Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void FireLoaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        internal static void ClearHandlers() => sceneLoaded = null;
        public static Scene GetActiveScene() => new Scene { sceneName = Engine.activeScene };
        public static void LoadScene(string sceneName) => Engine.QueueScene(sceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.QueueScene(sceneName);
    }
}
