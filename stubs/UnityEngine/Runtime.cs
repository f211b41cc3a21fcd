// Part of the plain stand-in for the Unity engine (UnityEngine), used because Unity cannot run here.
// Engine services: Time (a fixed step per frame), Application (the host stands in for an Android
// phone), Screen, QualitySettings, Input (keys fed by EngineHost.PressKey), Debug (stderr; Log and
// LogWarning only when the env var GAME_LOG is set), PlayerPrefs (typed, saved as prefs.json under
// persistentDataPath), Resources (files under the Resources folder next to the program), Profiler,
// GUI and Gizmos (draw nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        static int s_Frame;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        public static float deltaTime => EngineHost.FrameTime * s_TimeScale;
        /// <summary>
        /// This is read-only here and follows the frame step; in Unity, fixedDeltaTime is a
        /// separate step that can be set.
        /// </summary>
        public static float fixedDeltaTime => EngineHost.FrameTime;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value; }
        public static int frameCount => s_Frame;

        internal static void Advance()
        {
            s_Frame++;
            s_Time += 0.02 * s_TimeScale;
        }
    }

    public enum RuntimePlatform { Android = 11 }

    public static class Application
    {
        static string s_DataPath = DefaultDataPath();

        static string DefaultDataPath() => Environment.GetEnvironmentVariable("GAME_DATA_PATH") is string p && p.Length > 0 ? p
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "garage-game");
        internal static void SetDataPath(string path) => s_DataPath = path ?? DefaultDataPath();

        public static string persistentDataPath => s_DataPath;
        public static string loadedLevelName { get; internal set; } = "";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The URL is only recorded in EngineHost.OpenedUrls; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);
        public static AsyncOperation LoadLevelAsync(string name) => EngineHost.QueueLoad(name);
    }

    public static class Screen
    {
        static int s_Width = 1280, s_Height = 720;
        public static int width => s_Width;
        public static int height => s_Height;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// The size changes at once and fullscreen is ignored; Unity applies the switch only after
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);
    }

    public static class Debug
    {
        static bool s_Verbose = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOG"));

        public static void Log(object message) { if (s_Verbose) Console.Error.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { if (s_Verbose) Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    // A Get of another type than the one stored returns the default, as in Unity.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Store;

        sealed class PrefsFile
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static Dictionary<string, object> Store
        {
            get
            {
                if (s_Store != null) return s_Store;
                s_Store = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        var f = JsonSerializer.Deserialize<PrefsFile>(File.ReadAllText(FilePath));
                        foreach (var p in f.ints) s_Store[p.Key] = p.Value;
                        foreach (var p in f.floats) s_Store[p.Key] = p.Value;
                        foreach (var p in f.strings) s_Store[p.Key] = p.Value;
                    }
                }
                catch (Exception e) { Debug.LogWarning("prefs.json unreadable, starting empty: " + e.Message); }
                return s_Store;
            }
        }

        public static void SetInt(string key, int value) => Store[key] = value;
        public static void SetFloat(string key, float value) => Store[key] = value;
        public static void SetString(string key, string value) => Store[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Store.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Store.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Store.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static void DeleteAll() => Store.Clear();

        public static void Save()
        {
            var f = new PrefsFile();
            foreach (var p in Store)
            {
                if (p.Value is int i) f.ints[p.Key] = i;
                else if (p.Value is float x) f.floats[p.Key] = x;
                else f.strings[p.Key] = (string)p.Value;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(f, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    // Reads Path.Combine(AppContext.BaseDirectory, "Resources", path + ext): .json gives a TextAsset,
    // .png a Texture2D.
    public static class Resources
    {
        static Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path), name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(basePath + ".json"))
                return Cached(path + ".json", () => new TextAsset(File.ReadAllBytes(basePath + ".json")) { name = name });
            if (type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(basePath + ".png"))
                return Cached(path + ".png", () => { var t = Texture2D.FromBytes(File.ReadAllBytes(basePath + ".png")); t.name = name; return t; });
            return null;
        }

        // The same object for the same file, as long as it is not destroyed.
        static Object Cached(string key, Func<Object> load)
        {
            if (!s_Loaded.TryGetValue(key, out var o) || o == null) s_Loaded[key] = o = load();
            return o;
        }

        /// <summary>
        /// This completes at once and unloads nothing, since the s_Loaded cache keeps its objects;
        /// Unity frees unreferenced assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public sealed class Profiler
    {
        public static uint usedHeapSize => (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
    }

    public class GUI
    {
        /// <summary>
        /// This draws nothing and always returns false; in Unity it draws a button and returns true
        /// on the frame it is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
