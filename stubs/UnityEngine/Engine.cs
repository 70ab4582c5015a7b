// The run loop of the engine stand-in (the Unity engine is not here): it keeps the objects, calls
// the MonoBehaviour messages in Unity's order on fixed 1/30 s frames, runs coroutines, destroys at
// frame end, builds scenes by name from registered builders, and takes typed commands as input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>(), started = new HashSet<Behaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int suspended, phase;
        static string pendingLevel;
        static AsyncOperation pendingOperation;

        /// <summary>Typed commands that other stand-ins (NGUI's UICamera) answer: verb, arguments; true if handled.</summary>
        public static readonly List<Func<string, string[], bool>> CommandHandlers = new List<Func<string, string[], bool>>();
        /// <summary>What a component shows on screen, for the `show` command (NGUI's widgets add theirs).</summary>
        public static readonly List<Func<Component, string>> Describers = new List<Func<Component, string>>();
        /// <summary>Every error or exception logged since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static TextWriter Out = Console.Out;
        public static string DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        public static string AssetsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "assets");
        public static bool Quitting { get; private set; }
        public static string LoadedLevel { get; private set; }
        public static int LoadedLevelIndex { get { return sceneOrder.IndexOf(LoadedLevel); } }

        internal static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }

        /// <summary>Forgets every object and starts the clock again, with data kept under dataPath.</summary>
        public static void Reset(string dataPath)
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); awoken.Clear(); started.Clear(); Errors.Clear();
            pendingLevel = null; pendingOperation = null; Quitting = false; LoadedLevel = null;
            DataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        /// <summary>Makes go a prefab, as a project asset is: an inactive template that no search finds, whose clones are active.</summary>
        public static void MakePrefab(GameObject go) { go.SetActive(false); go.isPrefab = true; }
        internal static bool InPrefab(GameObject go) { return go.transform.root.gameObject.isPrefab; }

        internal sealed class Suspension : IDisposable { public void Dispose() { suspended--; } }
        internal static IDisposable Suspend() { suspended++; return new Suspension(); }

        // ---- activation ----
        internal static bool IsLive(Behaviour b) { return awoken.Contains(b) && b.enabledFlag && !b.destroyed && b.go.activeInHierarchy; }

        internal static HashSet<Behaviour> ActiveBehaviours(GameObject go)
        {
            return new HashSet<Behaviour>(go.transform.SelfAndDescendants().SelectMany(t => t.gameObject.components).OfType<Behaviour>().Where(IsLive));
        }

        internal static void ActivationChanged(GameObject root, HashSet<Behaviour> before)
        {
            if (suspended > 0) return;
            foreach (var t in root.transform.SelfAndDescendants().ToList())
            {
                var go = t.gameObject;
                foreach (var b in go.components.OfType<Behaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (go.activeInHierarchy)
                    {
                        if (!awoken.Contains(b)) { awoken.Add(b); Call(b, "Awake", null); }
                        if (b.enabledFlag && !before.Contains(b) && IsLive(b)) Call(b, "OnEnable", null);
                    }
                    else if (before.Contains(b)) Call(b, "OnDisable", null);
                }
                if (!go.activeInHierarchy) coroutines.RemoveAll(c => c.owner.go == go);
            }
        }

        internal static void Activate(GameObject root) { ActivationChanged(root, new HashSet<Behaviour>()); }

        internal static void ComponentAdded(Component c)
        {
            var b = c as Behaviour;
            if (suspended > 0 || b == null || !c.go.activeInHierarchy) return;
            awoken.Add(b);
            Call(b, "Awake", null);
            if (IsLive(b)) Call(b, "OnEnable", null);
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (suspended > 0) return;
            bool now = IsLive(b);
            if (now && !was) Call(b, "OnEnable", null);
            if (was && !now) Call(b, "OnDisable", null);
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on a component as Unity does, logging what it throws; false if it has no such method.</summary>
        internal static bool Call(Component c, string name, object arg)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(c, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
                var routine = result as IEnumerator;
                // Any message that returns an enumerator runs here as a coroutine, Awake and
                // Update included, whereas Unity allows this only for some messages, such as
                // Start.
                if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        /// <summary>Sends a message to every live behaviour, as Unity does for OnLevelWasLoaded and OnApplicationQuit.</summary>
        public static void Broadcast(string name, object arg = null)
        {
            foreach (var b in LiveBehaviours()) Call(b, name, arg);
        }

        static List<Behaviour> LiveBehaviours()
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components).OfType<Behaviour>().Where(IsLive).ToList();
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (!owner.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); co.done = true; return co; }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (co.routine.MoveNext())
                {
                    co.wait = co.routine.Current;
                    co.yieldFrame = Time.frameCount; co.yieldPhase = phase;
                    var s = co.wait as WaitForSeconds;
                    co.resumeTime = Time.time + (s == null ? 0 : s.seconds);
                    var nested = co.wait as IEnumerator;
                    if (nested != null) co.wait = StartCoroutine(co.owner, nested);
                    return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
        }
        internal static bool HasCoroutine(MonoBehaviour owner, Func<Coroutine, bool> which) { return coroutines.Any(c => c.owner == owner && which(c)); }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            phase++;
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !coroutines.Contains(co)) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { coroutines.Remove(co); continue; }
                if (co.yieldPhase < phase && ready(co)) Advance(co);
            }
        }

        static bool ReadyInUpdate(Coroutine co)
        {
            var w = co.wait;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeTime;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is WWW) return ((WWW)w).isDone;
            return co.yieldFrame < Time.frameCount;
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            if (immediate) DestroyNow(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var b in go.components.OfType<Behaviour>().ToList()) Unwake(b);
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp == null) { obj.destroyed = true; return; }
            if (comp is Behaviour) Unwake((Behaviour)comp);
            comp.destroyed = true;
            if (!(comp is Transform)) comp.go.components.Remove(comp);
        }

        /// <summary>OnDisable and OnDestroy, while the object's other components and its children are still there.</summary>
        static void Unwake(Behaviour b)
        {
            if (IsLive(b)) Call(b, "OnDisable", null);
            if (awoken.Contains(b)) Call(b, "OnDestroy", null);
            awoken.Remove(b); started.Remove(b);
            coroutines.RemoveAll(c => c.owner == b);
        }

        // ---- scenes ----
        internal static void LoadLevel(string name) { pendingLevel = name; }
        /// <summary>
        /// The load and this operation finish at the end of the frame in which the load was asked
        /// for, with progress going straight from 0 to 1, unlike Unity, where an async load can run
        /// over several frames.
        /// </summary>
        internal static AsyncOperation LoadLevelAsync(string name) { pendingLevel = name; return pendingOperation = new AsyncOperation(); }

        /// <summary>Builds the scene at once: destroys what is not kept across loads, runs the builder, wakes the new objects.</summary>
        public static void LoadNow(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.dontDestroy).ToList()) DestroyNow(go);
            LoadedLevel = name;
            Time.levelLoaded = Time.time;
            int first = objects.Count;
            // While the builder runs, AddComponent holds back Awake and OnEnable for the objects
            // it makes. They run only when each new root is activated after the builder returns,
            // unlike Unity, where AddComponent on an active object wakes the component at once.
            using (Suspend()) build();
            foreach (var go in objects.Skip(first).Where(o => o.transform.parent == null).ToList()) Activate(go);
            Broadcast("OnLevelWasLoaded", LoadedLevelIndex);
        }

        // ---- the frame ----
        /// <summary>Runs one 1/30 s frame: Start, FixedUpdate and physics, Update, coroutines, LateUpdate, end of frame, destruction, level loading.</summary>
        public static void Step() { FixedPhase(); UpdatePhase(); }

        /// <summary>
        /// Each frame runs exactly one fixed step, unlike Unity, which runs as many fixed steps per
        /// frame as the elapsed time calls for, possibly none.
        /// </summary>
        static void FixedPhase()
        {
            Time.Advance();
            StartNew();
            foreach (var b in LiveBehaviours()) if (started.Contains(b) && IsLive(b)) Call(b, "FixedUpdate", null);
            Physics.Step(Time.fixedDeltaTime);
            RunCoroutines(co => co.wait is WaitForFixedUpdate);
        }

        static void StartNew()
        {
            foreach (var b in LiveBehaviours().Where(b => !started.Contains(b)))
            {
                if (!IsLive(b) || started.Contains(b)) continue;
                started.Add(b);
                Call(b, "Start", null);
            }
        }

        static void UpdatePhase()
        {
            foreach (var b in LiveBehaviours()) if (started.Contains(b) && IsLive(b)) Call(b, "Update", null);
            RunCoroutines(ReadyInUpdate);
            foreach (var b in LiveBehaviours()) if (started.Contains(b) && IsLive(b)) Call(b, "LateUpdate", null);
            RunCoroutines(co => co.wait is WaitForEndOfFrame);
            Input.EndFrame();
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList(); pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (pendingLevel != null)
            {
                var level = pendingLevel; var op = pendingOperation;
                pendingLevel = null; pendingOperation = null;
                LoadNow(level);
                if (op != null) { op.progress = 1; op.isDone = true; }
            }
        }

        public static void Wait(float seconds)
        {
            for (int i = 0, n = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)); i < n && !Quitting; i++) Step();
        }

        public static void Quit()
        {
            if (Quitting) return;
            Quitting = true;
            Broadcast("OnApplicationQuit");
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            PlayerPrefs.Save();
        }

        // ---- typed input ----
        /// <summary>Carries out one typed command (click, press, release, drag, key, keyup, touch, hold, type, wait, show, quit), then lets a frame pass.</summary>
        public static void Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return;
            var verb = parts[0].ToLowerInvariant();
            var args = parts.Skip(1).ToArray();
            switch (verb)
            {
                case "wait": Wait(args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 1); return;
                case "quit": Quit(); return;
                case "show": Show(); return;
                case "key": Input.Press(args[0]); break;
                case "keyup": Input.Release(args[0]); break;
                default:
                    // The UI's input comes during Update, after the frame's fixed step, as NGUI delivers it.
                    FixedPhase();
                    try { if (!CommandHandlers.Any(h => h(verb, args))) Out.WriteLine("Unknown command: " + line); }
                    finally { if (!Quitting) { StartNew(); UpdatePhase(); } }
                    return;
            }
            if (!Quitting) Step();
        }

        /// <summary>Loads the first scene and plays the typed commands until quit or the end of input.</summary>
        public static void Run(string firstScene, TextReader input)
        {
            LoadNow(firstScene);
            Step();
            string line;
            while (!Quitting && (line = input.ReadLine()) != null)
            {
                try { Execute(line); }
                catch (Exception e) { Out.WriteLine("Command failed: " + e.Message); }
            }
            Quit();
        }

        public static void Show()
        {
            foreach (var go in objects.Where(o => !o.destroyed && o.activeInHierarchy).ToList())
            {
                var text = string.Join(" ", go.components.SelectMany(c => Describers.Select(d => d(c))).Where(s => !string.IsNullOrEmpty(s)).ToArray());
                if (text.Length > 0) Out.WriteLine(PathOf(go) + ": " + text);
            }
        }

        public static string PathOf(GameObject go)
        {
            var p = go.transform.parent;
            return p == null ? go.name : PathOf(p.gameObject) + "/" + go.name;
        }

        /// <summary>Finds an active object by name or by a path a/b/c (its last parts), as typed commands name them.</summary>
        public static GameObject FindByName(string name)
        {
            var live = objects.Where(o => !o.destroyed && o.activeInHierarchy).ToList();
            return live.FirstOrDefault(o => o.name == name) ?? live.FirstOrDefault(o => ("/" + PathOf(o)).EndsWith("/" + name));
        }
    }
}
