// Part of the plain stand-in for the Unity engine (UnityEngine), used because Unity cannot run here.
// EngineHost plays Unity's part for the host (example/) and the tests: scene builders and loads,
// the frame loop, the MonoBehaviour lifecycle (Awake, OnEnable, Start, Update..., OnGUI, OnDisable,
// OnDestroy), Destroy at the end of the frame, key presses, and resetting all static state.
// Exceptions thrown by scripts are logged to stderr and kept in Errors; the loop goes on.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 0.02f;

        internal static List<GameObject> objects = new List<GameObject>();      // creation order
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<(Object obj, double time)> s_DestroyQueue = new List<(Object, double)>();
        static List<MonoBehaviour> s_AwakeQueue = new List<MonoBehaviour>();
        static List<(string name, AsyncOperation op)> s_LoadQueue = new List<(string, AsyncOperation)>();
        static int s_Deferring;
        static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static Action<string> s_DefaultScene;
        static List<Exception> s_Errors = new List<Exception>();
        static List<string> s_OpenedUrls = new List<string>();

        public static Action<string> DefaultScene { get => s_DefaultScene; set => s_DefaultScene = value; }
        public static List<Exception> Errors => s_Errors;
        public static List<string> OpenedUrls => s_OpenedUrls;

        public static void RegisterScene(string name, Action build) => s_Scenes[name] = build;

        // Destroys every object not marked DontDestroyOnLoad, then runs the builder with Awake and
        // OnEnable deferred until it returns (then they run in creation order).
        public static void LoadScene(string name)
        {
            Action build = s_Scenes.TryGetValue(name, out var b) ? b
                : s_DefaultScene != null ? () => s_DefaultScene(name) : null;
            if (build == null) throw new InvalidOperationException("No scene builder for '" + name + "'");
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.m_Parent is null && !go.dontDestroy) DestroyNow(go);
            Application.loadedLevelName = name;
            s_Deferring++;
            try { build(); }
            finally { s_Deferring--; }
            if (s_Deferring > 0) return;
            var queue = s_AwakeQueue.ToArray();
            s_AwakeQueue.Clear();
            foreach (var mb in queue)
            {
                mb.m_Queued = false;
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) AwakeAndEnable(mb);
            }
        }

        internal static AsyncOperation QueueLoad(string name)
        {
            var op = new AsyncOperation();
            s_LoadQueue.Add((name, op));
            return op;
        }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / 0.02 - 1e-4));
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        static void Frame()
        {
            // Scenes queued by QueueLoad are built whole at the start of the next frame, and their
            // operation completes at once, unlike Unity's asynchronous loads, which may take
            // several frames.
            if (s_LoadQueue.Count > 0)
            {
                var loads = s_LoadQueue.ToArray();
                s_LoadQueue.Clear();
                foreach (var (name, op) in loads)
                {
                    try { LoadScene(name); }
                    catch (Exception e) { ReportException(e); }
                    op.Complete();
                }
            }
            Time.Advance();
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.m_OnEnabled && !b.m_Started)
                {
                    b.m_Started = true;
                    Messages.Call(b, "Start");
                }
            // FixedUpdate runs exactly once per frame here, unlike Unity, which runs it as many
            // times (possibly zero) as the fixed timestep fits into the elapsed time.
            Each("FixedUpdate");
            // The only physics is this rotation step: nothing falls under gravity, moves by
            // velocity or collides, unlike Unity's physics simulation.
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is Rigidbody rb && !rb.destroyed) rb.Step(Time.deltaTime);
            Coroutines.ResumeFixed();
            Each("Update");
            Coroutines.ResumeAfterUpdate();
            Each("LateUpdate");
            // OnGUI is sent once per frame with no GUI event, unlike Unity, which calls it at
            // least twice per frame (layout and repaint) and again for each input event.
            Each("OnGUI");
            for (int i = 0; i < s_DestroyQueue.Count;)
            {
                var (obj, time) = s_DestroyQueue[i];
                if (time > Time.s_Time + 1e-5) { i++; continue; }
                s_DestroyQueue.RemoveAt(i);
                DestroyNow(obj);
            }
            Input.s_Keys.Clear();
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.m_OnEnabled && b.m_Started) Messages.Call(b, message);
        }

        public static void PressKey(KeyCode key) => Input.s_Keys.Add(key);

        /// <summary>The app gains or loses focus: OnApplicationFocus(focus) on every awake behaviour.</summary>
        public static void ApplicationFocus(bool focus)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.m_Awoken && b.gameObject.activeInHierarchy) Messages.Call(b, "OnApplicationFocus", focus);
        }

        public static void Reset(string persistentDataPath)
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            ResetStatics(typeof(EngineHost).Assembly);
            Application.SetDataPath(persistentDataPath);
        }

        // Sets every static field that is neither const nor readonly to its default, then runs
        // each type's static initializer again.
        public static void ResetStatics(Assembly asm)
        {
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var t in types)
            {
                if (t.ContainsGenericParameters) continue;
                foreach (var f in t.GetFields(flags))
                {
                    if (f.IsLiteral || f.IsInitOnly || (f.Attributes & FieldAttributes.HasFieldRVA) != 0) continue;
                    try { f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null); }
                    catch (Exception) { }
                }
            }
            foreach (var t in types)
            {
                if (t.ContainsGenericParameters || t.TypeInitializer == null) continue;
                try { RerunInitializer(t); }
                catch (Exception e)
                {
                    if (!t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
                        Console.Error.WriteLine("ResetStatics: " + t.FullName + ": " + e.Message);
                }
            }
        }

        // Reflection's TypeInitializer.Invoke does nothing once the type is initialized, so the
        // static constructor is called from a small dynamic method instead.
        static void RerunInitializer(Type t)
        {
            var dm = new DynamicMethod("Rerun" + t.Name, null, Type.EmptyTypes, t.Module, true);
            var il = dm.GetILGenerator();
            il.Emit(OpCodes.Call, t.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)dm.CreateDelegate(typeof(Action)))();
        }

        // Like GameObject.Find("a/b/c") but also finds inactive objects (root name first).
        public static GameObject FindPath(string path)
        {
            string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !(go.transform.m_Parent is null) || go.name != parts[0]) continue;
                if (parts.Length == 1) return go;
                var t = go.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public static IEnumerable<GameObject> AllObjects() => objects.FindAll(go => !go.destroyed);

        internal static void ReportException(Exception e)
        {
            s_Errors.Add(e);
            Debug.LogException(e);
        }

        // ---- lifecycle ----

        internal static void Added(MonoBehaviour b)
        {
            if (s_Deferring > 0) Queue(b);
            else if (b.gameObject.activeInHierarchy) AwakeAndEnable(b);
        }

        static void Queue(MonoBehaviour b)
        {
            if (b.m_Queued) return;
            b.m_Queued = true;
            s_AwakeQueue.Add(b);
        }

        static void AwakeAndEnable(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Messages.Call(b, "Awake");
            }
            if (!b.destroyed && b.enabled && !b.m_OnEnabled && b.gameObject.activeInHierarchy)
            {
                b.m_OnEnabled = true;
                Messages.Call(b, "OnEnable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (b.enabled && !b.m_OnEnabled && b.m_Awoken && b.gameObject.activeInHierarchy)
            {
                b.m_OnEnabled = true;
                Messages.Call(b, "OnEnable");
            }
            else if (!b.enabled && b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                Messages.Call(b, "OnDisable");
            }
        }

        // go has just become active in the hierarchy: Awake (once) and OnEnable, parent first.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (!b.m_Awoken && s_Deferring > 0) Queue(b);
                else if (go.activeInHierarchy) AwakeAndEnable(b);
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_Active) Activate(child.gameObject);
        }

        // go has just become inactive in the hierarchy: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b)) continue;
                if (b.m_OnEnabled)
                {
                    b.m_OnEnabled = false;
                    Messages.Call(b, "OnDisable");
                }
                Coroutines.StopAll(b);
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_Active) Deactivate(child.gameObject);
        }

        internal static void QueueDestroy(Object obj, float delay) => s_DestroyQueue.Add((obj, Time.s_Time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b) Dispose(b);
                c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroying) return;
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all) g.m_Destroying = true;
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour b && b.m_OnEnabled && !b.destroyed)
                    {
                        b.m_OnEnabled = false;
                        Messages.Call(b, "OnDisable");
                    }
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed) Dispose(b);
            go.transform.AttachRaw(null);
            foreach (var g in all)
            {
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
                objects.RemoveAll(x => ReferenceEquals(x, g));
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.m_Children.ToArray()) Collect(child.gameObject, all);
        }

        // OnDisable (if enabled) and OnDestroy (if Awake ran), then the behaviour leaves the loop.
        static void Dispose(MonoBehaviour b)
        {
            if (b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                Messages.Call(b, "OnDisable");
            }
            if (b.m_Awoken)
            {
                b.m_Awoken = false;
                Messages.Call(b, "OnDestroy");
            }
            Coroutines.StopAll(b);
            behaviours.RemoveAll(x => ReferenceEquals(x, b));
        }
    }
}
