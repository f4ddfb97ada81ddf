// Stands in for the Unity player loop: the frame (Start, Update, invokes, coroutines, LateUpdate, destruction,
// OnGUI, end of frame) run inside a single-thread TaskScheduler, the life-cycle calls (Awake, OnEnable, OnDisable,
// OnDestroy, OnApplicationFocus/Pause) as objects come and go, scene building, and Time. The static class Engine is
// what the player, the tests and the other stand-ins drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();      // roots of every scene
        internal static readonly List<Transform> prefabs = new List<Transform>();    // roots kept out of scenes
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> unfilled = new List<Component>();
        static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<LoadedScene> loaded = new List<LoadedScene>();
        static readonly LoadedScene keep = new LoadedScene("DontDestroyOnLoad");
        static readonly List<PendingLoad> loads = new List<PendingLoad>();
        static LoadedScene active, building;
        static readonly FrameScheduler scheduler = new FrameScheduler();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool endOfFrame;   // true while end-of-frame coroutines run

        /// <summary>Every exception and Debug.LogError seen.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested { get; internal set; }

        // ---------------------------------------------------------------- driving

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        /// <summary>A root object kept out of every scene; objects parented under it are prefab parts.</summary>
        public static GameObject Prefab(string name)
        {
            var g = new GameObject(name, false);
            g.isPrefabRoot = true;
            prefabs.Add(g.transform);
            return g;
        }

        public static void Frame() { Do(FrameBody); }

        public static void Run(float seconds)
        {
            int n = Mathf.CeilToInt(seconds * 60 - 1e-4f); // a float's rounding error adds no frame
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs the action now on the game's thread, inside the engine's scheduler; exceptions are logged.</summary>
        public static void Do(Action action)
        {
            if (TaskScheduler.Current == scheduler) { Guard(action); return; }
            scheduler.RunNow(new Task(() => Guard(action)));
        }

        /// <summary>Runs the action at the start of the next frame.</summary>
        public static void Post(Action action) { new Task(() => Guard(action)).Start(scheduler); }

        public static T Find<T>() where T : Component
        {
            return (T)FindFirst(c => c is T);
        }

        public static Component Find(string typeName)
        {
            return FindFirst(c => c.GetType().Name == typeName || c.GetType().FullName == typeName);
        }

        public static void Key(KeyCode key) { Input.pending.Add(key); }
        public static void Tap(string label) { GUI.pending.Add(label); }
        public static void TypeGui(string text) { GUI.typed = text; }
        public static IReadOnlyList<string> GuiLabels { get { return GUI.drawn; } }
        public static void Serve(string url, string reply) { Networking.Backend.replies[url] = reply; }

        // As on a device, the change is seen in a frame and its calls come at that frame's end.
        public static void Focus(bool focused)
        {
            Frame();
            Do(() =>
            {
                var live = behaviours.Where(b => Live(b.go)).ToList();
                foreach (var b in live) Send(b, "OnApplicationFocus", focused);
                foreach (var b in live) Send(b, "OnApplicationPause", !focused);
            });
        }

        // ---------------------------------------------------------------- the frame

        static void FrameBody()
        {
            Time.Advance();
            scheduler.RunQueued();
            StepLoads();
            Input.Step();

            RunStarts();
            foreach (var b in behaviours.ToArray())
            {
                if (!Runs(b)) continue;
                if (!b.started) Start(b);
                if (Runs(b)) Send(b, "Update");
            }
            RunInvokes();
            RunRoutines();
            foreach (var b in behaviours.ToArray()) if (Runs(b) && b.started) Send(b, "LateUpdate");
            DestroyDoomed();

            GUI.BeginFrame();
            foreach (var b in behaviours.ToArray()) if (Runs(b) && b.started) Send(b, "OnGUI");
            GUI.EndFrame();

            endOfFrame = true;
            RunRoutines();
            endOfFrame = false;
            DestroyDoomed();
            PlayerPrefs.EndFrame();
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.onEnable; }

        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var b in behaviours.ToArray())
                    if (Runs(b) && !b.started) { Start(b); again = true; }
            }
        }

        static void Start(MonoBehaviour b) { b.started = true; Send(b, "Start"); }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || !Time.Reached(inv.due, false)) continue;
                if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
                var m = Message(inv.owner.GetType(), inv.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.owner, m, null);
            }
        }

        static void RunRoutines()
        {
            foreach (var r in routines.ToArray())
                if (!r.done && r.Ready()) r.Step();
            routines.RemoveAll(r => r.done);
        }

        // ---------------------------------------------------------------- life cycle

        // An object runs when it is in a loaded scene, active in its hierarchy and no scene is being built.
        internal static bool Live(GameObject g)
        {
            if (building != null || !Object.Alive(g) || !g.activeInHierarchy) return false;
            var s = g.Root.scene;
            return s != null && s.loaded;
        }

        internal static void Refresh(GameObject g)
        {
            if (building != null || !Object.Alive(g)) return;
            foreach (var c in g.components.ToArray()) Refresh(c);
            foreach (var child in g.transform.children.ToArray()) Refresh(child.go);
        }

        // Brings one component's Awake/OnEnable/OnDisable state in line with its object's and its own flags.
        internal static void Refresh(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed || building != null) return;
            bool live = Live(b.go);
            if (live && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
                live = Live(b.go);
            }
            bool want = live && b.enabled;
            if (want && !b.onEnable) { b.onEnable = true; Send(b, "OnEnable"); }
            else if (!want && b.onEnable) { b.onEnable = false; Send(b, "OnDisable"); }
            if (!live) StopRoutines(b);
        }

        internal static void StopRoutines(MonoBehaviour b)
        {
            foreach (var r in routines) if (r.owner == b) r.done = true;
        }

        internal static void Created(GameObject g) { AddRoot(g, null); }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
            if (building != null || c.go.Root.isPrefabRoot) { unfilled.Add(c); return; }
            Serialization.Fill(c);
            Refresh(c);
        }

        internal static void AddRoot(GameObject g, LoadedScene scene)
        {
            g.scene = scene ?? building ?? ActiveScene;
            roots.Add(g.transform);
        }

        internal static void RemoveRoot(GameObject g)
        {
            roots.Remove(g.transform);
            if (g.isPrefabRoot) { prefabs.Remove(g.transform); g.isPrefabRoot = false; }
        }

        internal static List<Transform> RootTransforms(GameObject g) { return g.isPrefabRoot ? prefabs : roots; }

        static LoadedScene ActiveScene
        {
            get
            {
                if (active == null || !active.loaded) { active = new LoadedScene("Untitled"); loaded.Add(active); }
                return active;
            }
        }

        internal static void KeepOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (Object.Alive(g)) g.Root.scene = keep;
        }

        // ---------------------------------------------------------------- destruction

        internal static void DestroyLater(Object obj)
        {
            if (Object.Alive(obj) && !doomed.Contains(obj)) doomed.Add(obj);
        }

        static void DestroyDoomed()
        {
            while (doomed.Count > 0)
            {
                var batch = doomed.ToArray();
                doomed.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject g) DestroyObject(g);
            else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
            else if (obj is Component c) DestroyComponents(new List<Component> { c });
            else obj.destroyed = true;
        }

        static void DestroyObject(GameObject g)
        {
            var all = new List<Component>();
            var objects = new List<GameObject>();
            Collect(g, objects, all);
            DestroyComponents(all);
            if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
            else RemoveRoot(g);
            foreach (var o in objects) { o.destroyed = true; o.transform.destroyed = true; }
        }

        static void Collect(GameObject g, List<GameObject> objects, List<Component> all)
        {
            objects.Add(g);
            all.AddRange(g.components.Where(c => !(c is Transform)));
            foreach (var child in g.transform.children) Collect(child.go, objects, all);
        }

        static void DestroyComponents(List<Component> all)
        {
            var monos = all.OfType<MonoBehaviour>().ToList();
            foreach (var b in monos)
                if (b.onEnable && !b.destroyed) { b.onEnable = false; Send(b, "OnDisable"); }
            foreach (var b in monos)
                if (b.awoken && !b.destroyed) { b.awoken = false; Send(b, "OnDestroy"); }
            foreach (var c in all)
            {
                c.destroyed = true;
                c.go.components.Remove(c);
                if (c is MonoBehaviour b)
                {
                    behaviours.Remove(b);
                    StopRoutines(b);
                    invokes.RemoveAll(i => i.owner == b);
                }
            }
        }

        // ---------------------------------------------------------------- scenes

        internal static AsyncOperation Load(string name, LoadSceneMode mode, bool async)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var p = new PendingLoad { name = name, mode = mode, op = async ? new AsyncOperation() : null };
            loads.Add(p);
            return p.op;
        }

        // Loads start at the start of a frame: a plain load builds then; an asynchronous one reports progress
        // first and builds (and raises completed) a frame later.
        static void StepLoads()
        {
            foreach (var p in loads.ToArray())
            {
                if (p.op != null && p.op.progress < 0.9f) { p.op.progress = 0.9f; continue; }
                loads.Remove(p);
                Build(p.name, p.mode);
                if (p.op != null) Guard(p.op.Finish);
            }
        }

        static void Build(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var t in roots.ToArray())
                    if (t.go.scene != keep) DestroyObject(t.go);
                foreach (var s in loaded) s.loaded = false;
                loaded.Clear();
                Time.LevelLoaded();
            }
            var scene = new LoadedScene(name);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null || !active.loaded) active = scene;
            building = scene;
            try
            {
                builders[name]();
                FillUnfilled(null);
            }
            catch (Exception e) { LogException(e); }
            finally { building = null; }
            foreach (var t in roots.ToArray()) Refresh(t.go);
        }

        // Fills the serialized fields of components made while building, or of prefab parts (only those under
        // `prefab` when it is given), as a scene or prefab asset would have them.
        internal static void FillUnfilled(GameObject prefab)
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var batch = unfilled.Where(c => prefab == null || c.go.Root == prefab).ToList();
                if (batch.Count == 0) return;
                foreach (var c in batch) unfilled.Remove(c);
                foreach (var c in batch) if (Object.Alive(c)) Serialization.Fill(c);
            }
        }

        /// <summary>Every object of the loaded scenes (or of one prefab's hierarchy), parents before children.</summary>
        /// <summary>Every object of the loaded scenes (or under within), parents before children.</summary>
        public static IEnumerable<GameObject> SceneObjects(GameObject within = null)
        {
            var tops = within != null ? new[] { within.transform }
                                      : roots.Where(t => t.go.scene != null && t.go.scene.loaded).ToArray();
            foreach (var t in tops)
                foreach (var g in Walk(t)) yield return g;
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            yield return t.go;
            foreach (var c in t.children.ToArray())
                foreach (var g in Walk(c)) yield return g;
        }

        // The first matching component, on an active object if there is one.
        internal static Component FindFirst(Func<Component, bool> match, GameObject within = null)
        {
            Component inactive = null;
            foreach (var g in SceneObjects(within))
                foreach (var c in g.components)
                {
                    if (c.destroyed || !match(c)) continue;
                    if (g.activeInHierarchy) return c;
                    if (inactive == null) inactive = c;
                }
            return inactive;
        }

        // ---------------------------------------------------------------- messages

        /// <summary>The method of that name and parameter count the object declares (private too), or null.</summary>
        internal static MethodInfo Message(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (messages.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters);
            messages[key] = found;
            return found;
        }

        internal static void Send(Object target, string name, params object[] args)
        {
            var m = Message(target.GetType(), name, args.Length);
            if (m != null) Call(target, m, args.Length == 0 ? null : args);
        }

        // Calls a message method as the engine does: a returned IEnumerator runs as a coroutine, and an exception
        // is logged, not thrown.
        internal static void Call(Object target, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);
            }
            catch (Exception e) { LogException(e); }
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { LogException(e); }
        }

        // Logged as Unity logs it: the exception and the game's stack (without the reflection calls that reached it).
        internal static void LogException(Exception e)
        {
            var stack = (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" InvokeStub_"));
            string text = e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", stack);
            Console.Error.WriteLine(text);
            Errors.Add(text);
        }

        internal sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        // The single game thread's scheduler: tasks queued on it (continuations, Post) run at the start of the next
        // frame; only the Engine.Do task itself runs inline.
        sealed class FrameScheduler : TaskScheduler
        {
            readonly List<Task> queue = new List<Task>();
            Task inline;

            protected override void QueueTask(Task task) { queue.Add(task); }
            protected override bool TryDequeue(Task task) { return queue.Remove(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { return queue.ToArray(); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return task == inline && TryExecuteTask(task);
            }

            public void RunNow(Task task)
            {
                inline = task;
                try { task.RunSynchronously(this); }
                finally { inline = null; }
            }

            // A continuation that throws is logged like any other exception of the game's thread.
            public void RunQueued()
            {
                var batch = queue.ToArray();
                queue.Clear();
                foreach (var t in batch)
                    if (TryExecuteTask(t) && t.IsFaulted) LogException(t.Exception.InnerException ?? t.Exception);
            }
        }
    }

    internal sealed class LoadedScene
    {
        public readonly string name;
        public bool loaded = true;
        public LoadedScene(string name) { this.name = name; }
    }

    /// <summary>Game time: a fixed step of 1/60 s times timeScale per frame.</summary>
    public static class Time
    {
        const float step = 1f / 60f;
        static double now, unscaledNow, levelStart;   // kept in double so that 60 steps make a second
        static int frames;

        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get { return step * timeScale; } }
        public static float unscaledDeltaTime { get { return step; } }
        public static float time { get { return (float)now; } }
        public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
        public static int frameCount { get { return frames; } }

        // Times to wait for: reached when within a microsecond.
        internal static double Now { get { return now; } }
        internal static double UnscaledNow { get { return unscaledNow; } }
        internal static bool Reached(double at, bool unscaled) { return (unscaled ? unscaledNow : now) >= at - 1e-6; }

        internal static void Advance() { frames++; now += (double)step * timeScale; unscaledNow += step; }
        internal static void LevelLoaded() { levelStart = now; }
    }
}
