// Stand-in for UnityEngine's services: attributes, Debug, Time, Input, Application, Resources,
// PlayerPrefs, Screen, GUI, JsonUtility, coroutine yield types. Frame-driven parts are run by
// StubEngine.Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StubEngine;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { loadType = t; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
    public interface ILogger { bool logEnabled { get; set; } LogType filterLogType { get; set; } }
    class Logger : ILogger { public bool logEnabled { get; set; } = true; public LogType filterLogType { get; set; } = LogType.Log; }
    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        static void Write(LogType t, object m)
        {
            var s = m?.ToString() ?? "Null";
            Player.Logs.Add((t, s));
            // Errors, exceptions and failed assertions always go to standard error here, even when
            // unityLogger.logEnabled is false, which in Unity turns off all logging; other
            // messages print only when Player.EchoLog is set.
            if (t == LogType.Error || t == LogType.Exception || t == LogType.Assert)
                Console.Error.WriteLine("[" + t + "] " + s);
            else if (Player.EchoLog && unityLogger.logEnabled && t <= unityLogger.filterLogType) Console.WriteLine("[" + t + "] " + s);
        }
        public static void Log(object m) => Write(LogType.Log, m);
        public static void LogError(object m) => Write(LogType.Error, m);
        public static void LogException(Exception e) => Write(LogType.Exception, e.ToString());
        public static void Assert(bool c) { if (!c) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool c, object m) { if (!c) Write(LogType.Assert, m); }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => Player.FrameTime * timeScale;
        public static float unscaledDeltaTime => Player.FrameTime;
        public static float time { get; private set; }
        internal static float timeSinceLevelLoadValue;
        public static float timeSinceLevelLoad => timeSinceLevelLoadValue;
        internal static void Advance()
        {
            time += deltaTime; timeSinceLevelLoadValue += deltaTime;
        }
        internal static void Reset() { timeScale = 1; time = 0; timeSinceLevelLoadValue = 0; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3];
        public static Vector3 mousePosition { get; set; }
        /// <summary>The characters typed this frame.</summary>
        public static string inputString { get; private set; } = "";
        /// <summary>Driver: characters typed in the next frame.</summary>
        public static void TypeText(string text) => inputString = text;
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetMouseButton(int b) => mouseHeld[b];
        public static bool GetMouseButtonDown(int b) => mouseDown[b];
        static Vector3 lastMousePosition;
        /// <summary>"Mouse X" / "Mouse Y": how far the mouse moved this frame (a tenth of a pixel a unit).</summary>
        public static float GetAxis(string axis) => axis == "Mouse X" ? (mousePosition.x - lastMousePosition.x) * 0.1f
            : axis == "Mouse Y" ? (mousePosition.y - lastMousePosition.y) * 0.1f : 0;

        /// <summary>Driver: the key goes down in the next frame and stays held until released.</summary>
        public static void PressKey(KeyCode k) { if (held.Add(k)) down.Add(k); }
        public static void ReleaseKey(KeyCode k) => held.Remove(k);
        public static void PressMouse(int b) { if (!mouseHeld[b]) mouseDown[b] = true; mouseHeld[b] = true; }
        public static void ReleaseMouse(int b) => mouseHeld[b] = false;
        internal static void EndFrame()
        {
            down.Clear();
            inputString = "";
            for (int i = 0; i < 3; i++) mouseDown[i] = false;
            lastMousePosition = mousePosition;
        }
        internal static void Reset()
        {
            held.Clear(); EndFrame();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            mousePosition = lastMousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
        }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        A = 97, B = 98, D = 100, E = 101, L = 108, O = 111, P = 112, R = 114, S = 115, W = 119, X = 120, Z = 122,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift
    }

    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// A folder named ProgramData under the system temp folder, where Unity gives a
        /// per-platform user data folder.
        /// </summary>
        internal static string persistentDataPathValue = Path.Combine(Path.GetTempPath(), "ProgramData");
        public static string persistentDataPath => persistentDataPathValue;
        /// <summary>
        /// Fixed here, where Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0.0";
        public static int targetFrameRate { get; set; } = 60;
        /// <summary>
        /// Always Japanese in this stub, unlike Unity, which reports the operating system's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
        /// <summary>
        /// Always a local network here, whatever the real connection is.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Records and prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Player.OpenedUrls.Add(url); Console.WriteLine("[OpenURL] " + url); }
        /// <summary>
        /// Only sets Player.QuitRequested and prints; the process keeps running.
        /// </summary>
        public static void Quit() { Player.QuitRequested = true; Console.WriteLine("[Quit]"); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                var p = Player.LoadPrefab(path);
                if (p != null || type == typeof(GameObject)) return p;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                var found = new[] { ".csv", ".txt", ".json", "" }.Select(e => file + e).FirstOrDefault(File.Exists);
                if (found != null) return new TextAsset(File.ReadAllText(found)) { name = Path.GetFileName(path) };
                if (type == typeof(TextAsset)) return null;
            }
            var key = type.Name + ":" + path;
            if (!assets.TryGetValue(key, out var a) || a == null)
            {
                // Where Unity returns null for a path with no asset, this stub makes a placeholder
                // of the asked type (a Texture2D when the type is Object) and caches it by type
                // name and path, so repeated loads give the same object; only GameObject and
                // TextAsset loads can come back null.
                a = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(Texture2D) : type, true);
                a.name = path.Substring(path.LastIndexOf('/') + 1);
                assets[key] = a;
            }
            return a;
        }
        /// <summary>A folder's assets: the placeholders of type T handed out so far under that folder.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
            => assets.Where(a => a.Key.StartsWith(typeof(T).Name + ":" + path.TrimEnd('/') + "/")).Select(a => a.Value).OfType<T>().ToArray();
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        internal static void Reload()
        {
            values = new Dictionary<string, string>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var i = line.IndexOf('\t');
                if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
            }
        }
        /// <summary>
        /// Only this writes the file here, while Unity also saves PlayerPrefs on its own when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }
        public static void SetInt(string k, int v) => values[k] = "i" + v;
        public static void SetFloat(string k, float v) => values[k] = "f" + v.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        public static void SetString(string k, string v) => values[k] = "s" + v;
        public static int GetInt(string k, int d = 0) => values.TryGetValue(k, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : d;
        public static float GetFloat(string k, float d = 0) => values.TryGetValue(k, out var v) && v[0] == 'f' ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : d;
        public static string GetString(string k, string d = "") => values.TryGetValue(k, out var v) && v[0] == 's' ? v.Substring(1) : d;
        public static bool HasKey(string k) => values.ContainsKey(k);
        public static void DeleteKey(string k) => values.Remove(k);
        public static void DeleteAll() => values.Clear();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920x1080 with a private setter, unlike Unity's, which reports the real window
        /// size.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
    }


    public static class JsonUtility
    {
        static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
        };
        class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type t)
                => t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0).Cast<System.Reflection.MemberInfo>().ToList();
            // as Unity's, a Dictionary is written as a plain object of its serialized fields: none
            protected override Newtonsoft.Json.Serialization.JsonContract CreateContract(Type t)
                => typeof(IDictionary).IsAssignableFrom(t) ? CreateObjectContract(t) : base.CreateContract(t);
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo m, Newtonsoft.Json.MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms); p.Readable = true; p.Writable = true; return p;
            }
        }
        public static string ToJson(object o) => Newtonsoft.Json.JsonConvert.SerializeObject(o, settings);
        public static T FromJson<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings);
    }

    // ---------- coroutine types ----------
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal bool done; }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal void Complete() => isDone = true;
    }

    // ---------- GUI (debug menus) ----------
    public static class GUI
    {
        public static bool Button(Rect r, string label)
        {
            // Draws nothing and ignores the rectangle: it returns true once, when the driver's
            // Player.PendingGuiLabel equals this label, and clears that label, where Unity returns
            // true when the user clicks the drawn button.
            if (Player.PendingGuiLabel != label) return false;
            Player.PendingGuiLabel = null;
            return true;
        }
    }
}
