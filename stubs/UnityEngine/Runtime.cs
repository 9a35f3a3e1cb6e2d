// Stand-in for the Unity engine's runtime services: Time, Input, Application, Screen, Debug, PlayerPrefs, GUI, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// In this stub this is always the same as time, because no level load resets it. In Unity
        /// it counts from the last loaded level.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }

        internal static void Advance(float realStep)
        {
            frameCount++;
            realtimeSinceStartup += realStep;
            deltaTime = realStep * scale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            scale = 1f;
            deltaTime = time = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    // The host sets what is held this frame; GetKeyDown is true on the first frame a key is held.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        static bool mouse, mouseBefore;

        public static Vector3 mousePosition { get; set; }

        public static void Press(KeyCode key) { held.Add(key); }
        public static void Release(KeyCode key) { held.Remove(key); }
        public static void SetMouseButton(bool down) { mouse = down; }
        /// <summary>
        /// Each call replaces every touch, and fingerId is the point's array index. A touch is
        /// Began only at an index past the previous count, so one point followed by two points
        /// gives Stationary then Began. No touch here ever becomes Moved, Ended or Canceled, unlike
        /// in Unity.
        /// </summary>
        public static void SetTouches(params Vector2[] points)
        {
            var before = touchList.ToList();
            touchList.Clear();
            for (int i = 0; i < points.Length; i++)
                touchList.Add(new Touch { fingerId = i, position = points[i], phase = i < before.Count ? TouchPhase.Stationary : TouchPhase.Began });
        }

        internal static void EndFrame()
        {
            heldBefore.Clear();
            heldBefore.UnionWith(held);
            mouseBefore = mouse;
            for (int i = 0; i < touchList.Count; i++) { var t = touchList[i]; t.phase = TouchPhase.Stationary; touchList[i] = t; }
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldBefore.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked here, so any other button reads false. Unity reports the right
        /// and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !mouseBefore; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Menu = 319,
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// This is always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string loadedLevelName { get; set; } = "Main";
        public static int targetFrameRate { get; set; } = -1;

        // Settings: GAME_DATA_DIR (where saved data lives) and GAME_OFFLINE=1 (no connection).
        public static string persistentDataPath
        {
            // Unity builds this path from the company and product names. Here it comes from
            // GAME_DATA_DIR or a folder in the user profile, and the directory is created on every
            // read.
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }

        public static void Quit() { PlayerLoop.QuitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable here with fixed defaults, while Unity's screen size is read-only and
        /// comes from the display.
        /// </summary>
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 640;
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
        public static void LogException(Exception e)
        {
            string where = (e.StackTrace ?? "").Split('\n').FirstOrDefault(l => l.Contains(".cs:line")) ?? "";
            Console.WriteLine("[Exception] " + e.GetType().Name + ": " + e.Message + " " + where.Trim());
        }
    }

    // Kept in a JSON file under persistentDataPath, so values last between runs.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        /// <summary>
        /// Every value is stored as a string, so text set with SetString that parses as a number
        /// also reads back through GetInt. Unity keeps the types apart and returns the default
        /// instead.
        /// </summary>
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// The file is written only by this call, whereas Unity also writes preferences when the
        /// application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(Values)); }
    }

    // Immediate-mode GUI: what the scripts' OnGUI drew this frame is kept as text; the host can move the slider.
    public static class GUI
    {
        public static readonly List<string> Drawn = new List<string>();

        // Set by the host: the value the next slider drawn is dragged to.
        public static float? SliderValue;

        public static void Label(Rect position, string text) { Drawn.Add("label \"" + text + "\""); }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            if (SliderValue.HasValue) { value = Mathf.Clamp(SliderValue.Value, leftValue, rightValue); SliderValue = null; }
            Drawn.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "slider {0:0.##} ({1:0.##} to {2:0.##})", value, leftValue, rightValue));
            return value;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
