// The start: plays the Unity player's part. It boots the game on the stand-in engine, reads
// commands from stdin (one a line) and prints what the screen shows. See shared/DESIGN.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StubEngine;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    public static class Game
    {
        /// <summary>The local stand-in for Imgur's API, started with the first game.</summary>
        public static ImgurServer Imgur;

        /// <summary>Fresh engine, save folder and table, then the boot and the first scene; debug: a developer build;
        /// seed: the random draws' (none: from the clock, as each run of a Unity player differs).</summary>
        public static void Start(string dataDir, string scene = "InitScene", bool debug = false, int? seed = null)
        {
            if (Player.GameAssemblies.Count == 0) Player.GameAssemblies.Add(typeof(StartupInitializer).Assembly);
            Player.Reset(dataDir, seed ?? Environment.TickCount);
            Define.DEBUG_MODE = Define.SHOW_DEBUG_GUI = Define.SHOW_DEBUG_TITLE_SPECIAL_GUI = debug;
            Scenes.Install();
            // image uploads go to the local Imgur stand-in unless a setting names another server
            var imgur = Environment.GetEnvironmentVariable("IMGUR_API_URL");
            ImgurUploader.apiUrl = string.IsNullOrEmpty(imgur) ? (Imgur ??= new ImgurServer()).UploadUrl : imgur;
            Player.Boot(typeof(StartupInitializer).Assembly, scene);
        }

        static KeyCode Key(string name) => Enum.TryParse(name, true, out KeyCode k) ? k : throw new ArgumentException("unknown key: " + name);

        /// <summary>Presses or releases a key, or the mouse button Mouse0 / Mouse1, until the opposite command.</summary>
        static void Hold(string name, bool down)
        {
            if (name.Equals("Mouse0", StringComparison.OrdinalIgnoreCase) || name.Equals("Mouse1", StringComparison.OrdinalIgnoreCase))
            {
                int button = name[5] - '0';
                if (down) Input.PressMouse(button); else Input.ReleaseMouse(button);
            }
            else if (down) Input.PressKey(Key(name));
            else Input.ReleaseKey(Key(name));
            Player.Step();
        }

        /// <summary>Runs one command line; returns false on quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            var arg = parts.Length > 1 ? parts[1] : "";
            try
            {
                switch (parts[0])
                {
                    case "key":
                        Input.PressKey(Key(arg)); Player.Step(); Input.ReleaseKey(Key(arg)); Player.Step();
                        break;
                    case "hold":
                        {
                            var a = arg.Split(' ');
                            Input.PressKey(Key(a[0])); Player.Run(float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture)); Input.ReleaseKey(Key(a[0])); Player.Step();
                            break;
                        }
                    case "press": Hold(arg, true); break;
                    case "release": Hold(arg, false); break;
                    case "mouse":
                        {
                            var a = arg.Split(' ').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                            Input.mousePosition = new Vector3(a[0], a[1]); Player.Step();
                            break;
                        }
                    case "click": Click(arg, output); break;
                    case "type": Input.TypeText(arg); Player.Step(); break;
                    case "wait": Player.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "gui": Player.PendingGuiLabel = arg; Player.Step(); break;
                    case "screen": foreach (var s in ScreenLines()) output.WriteLine(s); break;
                    case "log": foreach (var l in Player.Logs) output.WriteLine("[" + l.type + "] " + l.message); break;
                    case "quit": Player.Quit(); return false;
                    default: output.WriteLine("unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                output.WriteLine(e.Message);
            }
            return true;
        }

        /// <summary>Left click at a named object: the mouse moves there, then its pointer handlers get enter, down, up and click.</summary>
        static void Click(string name, TextWriter output)
        {
            var go = Find(name);
            if (go == null) { output.WriteLine("no object: " + name); return; }
            // UI is seen through its canvas's camera (the UI camera), the rest through the main camera
            var canvas = go.GetComponentInParent<Canvas>();
            var cam = canvas != null ? canvas.worldCamera ?? GameObject.FindWithTag("UICamera")?.GetComponent<Camera>() : Camera.main;
            Input.mousePosition = cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
            Player.Step();
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            Input.PressMouse(0);
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Player.Step();
            Input.ReleaseMouse(0);
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            Player.Step();
        }

        /// <summary>An active object by name ("NAME#N" for the Nth of that name), else the text object showing NAME.</summary>
        public static GameObject Find(string name)
        {
            int n = 0, hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            var active = Player.AllGameObjects().Where(g => g.activeInHierarchy).ToList();
            var byName = active.Where(g => g.name == name).ToList();
            if (byName.Count > n) return byName[n];
            return active.Where(g => g.GetComponent<TMPro.TMP_Text>()?.text == name || g.GetComponent<UnityEngine.UI.Text>()?.text == name).Skip(n).FirstOrDefault();
        }

        /// <summary>Sends to the handlers on the object, or on its nearest parent that has one.</summary>
        static void Send<T>(GameObject go, Action<T> send) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) Player.Call(() => send(h));
                return;
            }
        }

        /// <summary>The scene name, the BGM playing and its volume, then every visible text (none under a zero scale) in hierarchy order.</summary>
        public static List<string> ScreenLines()
        {
            var lines = new List<string> { "scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name };
            var bgm = UnityEngine.Object.FindObjectOfType<AudioManager>()?.CurrentAudioSource;
            lines.Add(bgm != null && bgm.isPlaying ? "bgm: " + bgm.clip.name + " volume " + bgm.volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : "bgm: none");
            foreach (var root in Player.AllGameObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
                foreach (var c in root.GetComponentsInChildren<UnityEngine.UI.Graphic>())
                {
                    string text = c is TMPro.TMP_Text t ? t.GetParsedText() : c is UnityEngine.UI.Text u ? u.text : null;
                    // a TMP text is seen when any of its characters is (their colours are animated one by one)
                    bool seen = c is TMPro.TMP_Text tmp && tmp.textInfo.characterCount > 0 ? tmp.textInfo.meshInfo[0].colors32.Any(k => k.a > 0) : c.color.a > 0;
                    var scale = c.transform.lossyScale;
                    if (string.IsNullOrWhiteSpace(text) || !c.enabled || !seen || scale.x == 0 || scale.y == 0) continue;
                    var parent = c.transform.parent;
                    lines.Add((parent != null ? parent.name + "/" : "") + c.gameObject.name + ": " + text.Replace("\n", "\\n"));
                }
            return lines;
        }

        public static void Main(string[] args)
        {
            string scene = "InitScene", data = Path.Combine(Path.GetTempPath(), "ProgramSave");
            bool debug = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--debug") debug = true;
                else if (i + 1 < args.Length && args[i] == "--scene") scene = args[++i];
                else if (i + 1 < args.Length && args[i] == "--data") data = args[++i];
            }
            Directory.CreateDirectory(data);
            Start(data, scene, debug);
            Player.Run(0.1f);
            string line;
            // the end of input quits as quit does
            while ((line = Console.ReadLine()) != null && Execute(line, Console.Out) && !Player.QuitRequested) { }
            if (line == null || Player.QuitRequested) Player.Quit();
        }
    }
}
