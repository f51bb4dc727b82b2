// Stand-in for Unity's Application, Screen, Input, Resources, PlayerPrefs, Debug, QualitySettings,
// SystemInfo and Cursor: plain values that a host sets and the game reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Fixed answers stand in for device queries here, and Input turns the presses a host sets into
    /// per-frame down and up sets only when BeginFrame runs, so a press must be set before the
    /// frame that should see it.
    /// </summary>
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>Runs one frame of the player loop; the host calls it in place of the engine.</summary>
        public static void RunFrame(float deltaTime = 1f / 60f) { PlayerLoop.RunFrame(deltaTime); }

        /// <summary>
        /// The platform is always LinuxPlayer and the language always English in this stub, whereas
        /// Unity reports the machine the game runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string version { get { return "1.0"; } }
        public static string buildGUID { get { return "00000000000000000000000000000000"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// OpenURL and Quit only log in this stub; Unity opens the address in a browser and closes
        /// the player.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Debug.Log("Quit"); }
    }

    [Serializable]
    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// A fixed list of four modes, unlike Unity, which lists the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[] { new Resolution { width = 1024, height = 768, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }, new Resolution { width = 2560, height = 1440, refreshRate = 60 } };
            }
        }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310,
        Mouse0 = 323, Mouse1, Mouse2, JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }
    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>Input holds the values the host sets; Down and Up answer for the frame after a change.</summary>
    public static class Input
    {
        static readonly HashSet<object> held = new HashSet<object>(), before = new HashSet<object>(), down = new HashSet<object>(), up = new HashSet<object>();
        public static Vector3 mousePosition { get; set; }
        public static List<Touch> touches { get; } = new List<Touch>();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static string[] GetJoystickNames() { return new string[0]; }

        /// <summary>Presses or releases a key, a mouse button (its number) or a named button.</summary>
        public static void Set(object keyOrButton, bool pressed) { if (pressed) held.Add(keyOrButton); else held.Remove(keyOrButton); }

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (var k in held) if (!before.Contains(k)) down.Add(k);
            foreach (var k in before) if (!held.Contains(k)) up.Add(k);
            before.Clear(); before.UnionWith(held);
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKey(string name) { return held.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(button); }
        public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        /// <summary>Registers the asset that Load finds under path (the host's part; prefabs are not written).</summary>
        public static void Register(string path, Object asset) { registered[path] = asset; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            Object o;
            if (registered.TryGetValue(path, out o) && type.IsInstanceOfType(o)) return o;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return registered.Where(p => p.Key.StartsWith(path) && p.Value is T).Select(p => (T)p.Value).ToArray();
        }
    }

    /// <summary>
    /// Values live only in memory and Save does nothing, so unlike Unity they are gone when the
    /// process ends.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0f) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void Save() { }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;
        public static ShadowResolution shadowResolution { get; set; }
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int vSyncCount { get; set; } = 1;
    }
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }
    public static class Cursor { public static bool visible { get; set; } = true; }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed: " + message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { IsTrue(Equals(expected, actual), message); }
    }
}
