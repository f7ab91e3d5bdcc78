// Stand-in for the Unity player loop: the static driver that the example and the tests use. It owns
// the objects, sends the messages (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable,
// OnDestroy), runs coroutines, tweens, input, scene loads and the log (see shared/DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StubEngine
{
    public static class Player
    {
        /// <summary>
        /// Run turns seconds into frames at this fixed rate, so 0.5 seconds gives Round(30) = 30
        /// Step calls, while Unity's frame length follows the real frame rate.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Builds a scene's root objects (the table in example/Scenes.cs). False: unknown scene.</summary>
        public static Func<string, bool> SceneBuilder;
        /// <summary>Builds a prefab's root object under the given parent. Null: unknown path.</summary>
        public static Func<string, GameObject> PrefabBuilder;
        public static bool EchoLog = true;
        public static readonly List<(LogType type, string message)> Logs = new List<(LogType, string)>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        public static string PendingGuiLabel;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> allComponents = new List<Component>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly Dictionary<Component, int> createdFrame = new Dictionary<Component, int>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
        static int building;
        static readonly List<Component> pendingWake = new List<Component>();
        internal static string pendingScene;
        internal static string activeScene = "";
        public static int Frame { get; private set; }

        // ---------- reset ----------
        public static void Reset(string dataPath, int seed)
        {
            foreach (var go in gameObjects.ToArray()) go.destroyed = true;
            foreach (var c in allComponents) c.destroyed = true;
            gameObjects.Clear(); allComponents.Clear(); awoken.Clear(); started.Clear(); createdFrame.Clear();
            destroyQueue.Clear(); coroutines.Clear(); prefabCache.Clear(); pendingWake.Clear();
            building = 0; pendingScene = null; activeScene = ""; Frame = 0;
            Logs.Clear(); OpenedUrls.Clear(); QuitRequested = false; PendingGuiLabel = null;
            Time.Reset();
            Input.Reset();
            UnityEngine.Random.Reset(seed);
            DG.Tweening.DOTween.ResetAll();
            Application.persistentDataPathValue = dataPath;
            SceneManager.ClearSceneLoaded();
            Steamworks.SteamUserStats.Achievements.Clear();
            SteamManager.Initialized = false;
            PlayerPrefs.Reload();
            ResetStatics();
        }

        /// <summary>The game's assemblies: their static fields start fresh at each Reset, as after a domain reload.</summary>
        public static readonly List<Assembly> GameAssemblies = new List<Assembly>();
        static Dictionary<FieldInfo, object> staticSnapshot;
        static void ResetStatics()
        {
            if (staticSnapshot == null)
            {
                // the first reset runs before any game code: the values now are the initial ones
                staticSnapshot = new Dictionary<FieldInfo, object>();
                var fields = GameAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<"))
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly);
                foreach (var f in fields) staticSnapshot[f] = DeepCopy(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                return;
            }
            foreach (var kv in staticSnapshot) kv.Key.SetValue(null, DeepCopy(kv.Value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
        }
        static object DeepCopy(object v, Dictionary<object, object> seen)
        {
            if (v == null || v is string || v is Delegate || v is Object || v is Type || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (seen.TryGetValue(v, out var done)) return done;
            var type = v.GetType();
            if (v is Array arr)
            {
                var a = (Array)arr.Clone();
                seen[v] = a;
                for (int i = 0; i < a.Length; i++) a.SetValue(DeepCopy(arr.GetValue(i), seen), i);
                return a;
            }
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            seen[v] = copy;
            for (var t = type; t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive) f.SetValue(copy, DeepCopy(f.GetValue(v), seen));
            return copy;
        }

        /// <summary>Runs every [RuntimeInitializeOnLoadMethod] of the assembly, then loads the first scene.</summary>
        public static void Boot(Assembly game, string firstScene)
        {
            var methods = game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null).ToList();
            foreach (var m in methods.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType != RuntimeInitializeLoadType.AfterSceneLoad))
                Call(() => m.Invoke(null, null));
            LoadSceneNow(firstScene);
            foreach (var m in methods.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType == RuntimeInitializeLoadType.AfterSceneLoad))
                Call(() => m.Invoke(null, null));
        }

        // ---------- objects ----------
        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
            if (building > 0) go.isPrefab = buildingPrefab;
        }
        internal static void RegisterComponent(Component c)
        {
            allComponents.Add(c);
            createdFrame[c] = Frame;
        }
        internal static void Created(Component c)
        {
            if (building > 0) { pendingWake.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Wake(c);
        }
        static void Wake(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (awoken.Add(c)) Send(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }
        internal static void ActiveChanged(GameObject go, bool now)
        {
            if (go.isPrefab) return;
            var comps = go.transform.GetComponentsInChildren<Component>(true)
                .Where(c => c.gameObject.activeInHierarchy == now).ToList();
            foreach (var c in comps)
            {
                if (now) Wake(c);
                else if (awoken.Contains(c))
                {
                    if (c is Behaviour b && b.enabled) Send(c, "OnDisable");
                    if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                }
            }
        }
        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (building > 0 || b.gameObject.isPrefab) return;
            if (value) Wake(b);
            else if (awoken.Contains(b)) Send(b, "OnDisable");
        }

        public static IEnumerable<GameObject> AllGameObjects() => gameObjects.Where(g => !g.destroyed && !g.isPrefab).ToList();
        public static IEnumerable<Component> AllComponents() => allComponents.Where(c => !c.destroyed && !c.gameObject.isPrefab).ToList();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>();
            return AllComponents().Where(c => type.IsInstanceOfType(c) && (includeInactive || (c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)))).Cast<Object>();
        }
        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                return AllGameObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy)
                    .Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
            }
            return AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        internal static Transform TransformOf(Object o) => o is GameObject g ? g.transform : ((Component)o).transform;

        // ---------- destroy ----------
        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            obj.destroyRequested = true;
            destroyQueue.Add((obj, Time.time + t));
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var comps = go.transform.GetComponentsInChildren<Component>(true).ToList();
                foreach (var c in comps.Where(c => c.gameObject.activeInHierarchy && c is Behaviour b && b.enabled && awoken.Contains(c))) Send(c, "OnDisable");
                foreach (var c in comps.Where(c => awoken.Contains(c))) Send(c, "OnDestroy");
                go.transform.parentValue?.children.Remove(go.transform);
                foreach (var t in go.transform.GetComponentsInChildren<Transform>(true)) t.gameObject.destroyed = true;
                foreach (var c in comps) Forget(c);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c.gameObject.activeInHierarchy && c is Behaviour b && b.enabled && awoken.Contains(c)) Send(c, "OnDisable");
                if (awoken.Contains(c)) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }
        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) StopAllCoroutines(mb);
        }
        static void Sweep()
        {
            gameObjects.RemoveAll(g => g.destroyed);
            allComponents.RemoveAll(c => c.destroyed);
            awoken.RemoveWhere(c => c.destroyed);
            started.RemoveWhere(c => c.destroyed);
            foreach (var k in createdFrame.Keys.Where(c => c.destroyed).ToList()) createdFrame.Remove(k);
        }

        // ---------- messages ----------
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m != null) break;
            }
            messageCache[(type, name)] = m;
            return m;
        }
        static void Send(Component c, string name)
        {
            var m = FindMessage(c.GetType(), name);
            if (m == null) return;
            Call(() =>
            {
                var r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[m.GetParameters().Length]);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            });
        }
        /// <summary>Runs engine-called code as Unity does: an exception is logged and the frame goes on.</summary>
        public static void Call(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------- coroutines ----------
        class CoroutineState
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public IEnumerator root;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waiting;
            public float waitLeft;
            public int yieldedFrame;
        }
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var cs = new CoroutineState { owner = owner, root = routine, handle = new Coroutine() };
            cs.stack.Push(routine);
            coroutines.Add(cs);
            Advance(cs);
            return cs.handle;
        }
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c)
        {
            foreach (var cs in coroutines.Where(x => x.handle == c && x.handle != null).ToList()) Finish(cs);
        }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            foreach (var cs in coroutines.Where(x => x.owner == (object)owner && x.root == e).ToList()) Finish(cs);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var cs in coroutines.Where(x => ReferenceEquals(x.owner, owner)).ToList()) Finish(cs);
        }
        static void Finish(CoroutineState cs)
        {
            coroutines.Remove(cs);
            cs.handle.done = true;
        }
        static bool Ready(CoroutineState cs)
        {
            switch (cs.waiting)
            {
                case null: return true;
                case WaitForSeconds w: cs.waitLeft -= Time.deltaTime; return cs.waitLeft <= 0;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                // Any other yield value, such as a WaitForEndOfFrame or WaitForFixedUpdate,
                // resumes on the next frame here; in Unity these resume at the end of the same
                // frame or after the next physics step.
                default: return true;
            }
        }
        static void Advance(CoroutineState cs)
        {
            while (true)
            {
                if (cs.stack.Count == 0) { Finish(cs); return; }
                var top = cs.stack.Peek();
                bool moved = false;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(cs); return; }
                if (!moved) { cs.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { cs.stack.Push(nested); continue; }
                cs.waiting = y;
                cs.yieldedFrame = Frame;
                if (y is WaitForSeconds w) cs.waitLeft = w.seconds;
                return;
            }
        }
        static void RunCoroutines()
        {
            foreach (var cs in coroutines.ToList())
            {
                if (!coroutines.Contains(cs)) continue;
                if (cs.owner == null || !cs.owner.gameObject.activeInHierarchy) { Finish(cs); continue; }
                // what yielded during this frame's updates waits for the next frame, as in Unity
                if (cs.yieldedFrame < Frame && Ready(cs)) Advance(cs);
            }
        }

        // ---------- building (scenes, prefabs, clones) ----------
        static bool buildingPrefab;
        /// <summary>Builds objects without messages; the messages run when the outermost build ends.</summary>
        public static T Build<T>(Func<T> build, bool prefab = false)
        {
            var wasPrefab = buildingPrefab;
            building++;
            buildingPrefab = prefab;
            T result;
            try { result = build(); }
            finally { building--; buildingPrefab = wasPrefab; }
            if (building == 0)
            {
                var wake = pendingWake.ToList();
                pendingWake.Clear();
                if (!prefab) foreach (var c in wake) if (c.gameObject.activeInHierarchy) Wake(c);
            }
            return result;
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabCache.TryGetValue(path, out var p) && p != null) return p;
            if (PrefabBuilder == null) return null;
            var wake = pendingWake.ToList();
            pendingWake.Clear();
            building++;
            var was = buildingPrefab;
            buildingPrefab = true;
            try { p = PrefabBuilder(path); }
            finally { building--; buildingPrefab = was; pendingWake.Clear(); pendingWake.AddRange(wake); }
            if (p != null) prefabCache[path] = p;
            return p;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            // An Object that is neither a GameObject nor a Component, such as a ScriptableObject,
            // comes back as the same instance here, whereas Unity's Instantiate returns a new copy
            // of it.
            if (srcRoot == null) return original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Build(() =>
            {
                var copy = CloneTree(srcRoot, map);
                copy.name = srcRoot.name + "(Clone)";
                copy.isPrefab = false;
                foreach (var t in copy.transform.GetComponentsInChildren<Transform>(true)) t.gameObject.isPrefab = false;
                foreach (var kv in map) CopyFields(kv.Key, kv.Value, map);
                copy.dontDestroy = false;
                if (parent != null) copy.transform.SetParent(parent, worldSpace);
                return copy;
            });
            return original is GameObject ? clone : map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1).Where(c => !c.destroyed))
            {
                var nc = go.AddComponentInternal(c.GetType());
                map[c] = nc;
                pendingWake.Add(nc);
            }
            foreach (var child in src.transform.children.Where(t => !t.destroyed))
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }
        static readonly HashSet<string> engineOnlyFields = new HashSet<string> { "id", "destroyed", "destroyRequested", "gameObjectValue", "parentValue", "children", "components", "dontDestroy", "isPrefab", "activeSelfValue", "nameValue" };
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            if (src is GameObject) return;
            for (var t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Player).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineOnlyFields.Contains(f.Name) || f.IsInitOnly && !engine) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array arr && !arr.GetType().GetElementType().IsValueType)
            {
                var a = (Array)arr.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in list) n.Add(Remap(x, map));
                return n;
            }
            if (v is Array va) return va.Clone();
            // Any other reference, such as a Dictionary or an instance of a [Serializable] class,
            // ends up shared by the original and the clone here, whereas Unity's serialization
            // gives the clone its own copy of a serializable class and leaves an unserializable
            // field at the clone's initial value.
            return v;
        }

        // ---------- scenes ----------
        internal static void LoadSceneNow(string name)
        {
            foreach (var go in AllGameObjects().Where(g => g.transform.parent == null && !g.dontDestroy).ToList()) DestroyNow(go);
            Sweep();
            activeScene = name;
            Time.timeSinceLevelLoadValue = 0;
            if (SceneBuilder == null || !Build(() => SceneBuilder(name)))
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            SceneManager.RaiseSceneLoaded(name);
        }

        // ---------- the frame ----------
        public static void Step()
        {
            Frame++;
            Time.Advance();
            // Physics runs once per frame with the frame's deltaTime, and no FixedUpdate message
            // is ever sent, unlike Unity, which steps physics on a fixed timestep and sends
            // FixedUpdate before each step.
            foreach (var rb in allComponents.OfType<Rigidbody2D>().Where(r => !r.destroyed && r.gameObject.activeInHierarchy && !r.gameObject.isPrefab).ToList())
                rb.Simulate(Time.deltaTime);
            var list = allComponents.Where(c => c is MonoBehaviour && createdFrame[c] < Frame).ToList();
            foreach (var c in list)
                if (Alive(c) && !started.Contains(c) && awoken.Contains(c)) { started.Add(c); Send(c, "Start"); }
            foreach (var c in list)
                if (Alive(c) && started.Contains(c)) Send(c, "Update");
            RunCoroutines();
            foreach (var c in list)
                if (Alive(c) && started.Contains(c)) Send(c, "LateUpdate");
            // OnGUI is sent once per frame here, while Unity sends it at least twice a frame, for
            // layout and repaint, and again for each input event.
            foreach (var c in list)
                if (Alive(c) && started.Contains(c)) Send(c, "OnGUI");
            PendingGuiLabel = null;
            // Tweens advance only after OnGUI, so the values they set reach Update and LateUpdate
            // in the next frame, whereas DOTween's default update type runs tweens during the
            // Update phase.
            DG.Tweening.DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            Sweep();
            Input.EndFrame();
            if (pendingScene != null)
            {
                var s = pendingScene; pendingScene = null;
                LoadSceneNow(s);
            }
        }
        static bool Alive(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && ((Behaviour)c).enabled;

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>The player quits: every active behaviour gets OnApplicationQuit, then PlayerPrefs are saved, as Unity does.</summary>
        public static void Quit()
        {
            foreach (var c in AllComponents().Where(c => c is MonoBehaviour && Alive(c)).ToList()) Send(c, "OnApplicationQuit");
            // Nothing is torn down afterwards: unlike Unity, which goes on to disable and destroy
            // every object with OnDisable and OnDestroy, the objects here stay alive.
            PlayerPrefs.Save();
        }

    }
}
