// Stand-in for the game engine's player loop, driven by the host: Engine.Step/Run/Shutdown, the
// object lifecycle (messages, activation, deferred destroy), the main-thread SynchronizationContext and
// task scheduler (await and ContinueWith come back to the main thread), and Time (fixed 1/60 s frames).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        internal static int frame;
        internal static double time;
        private static readonly List<Behaviour> starting = new List<Behaviour>();
        private static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly MainThreadContext context = new MainThreadContext();
        private static TaskScheduler scheduler;

        /// <summary>Runs one frame of 1/60 s. The frame runs as a task of the main-thread scheduler, so a
        /// continuation the game schedules with ContinueWith runs on the main thread at the next frame.</summary>
        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            scheduler ??= TaskScheduler.FromCurrentSynchronizationContext();
            var task = new Task(Frame);
            task.RunSynchronously(scheduler);
            task.GetAwaiter().GetResult();
        }

        private static void Frame()
        {
            frame++;
            // Every frame lasts exactly 1/60 s times timeScale here, whereas Unity's deltaTime is
            // the measured time of the last frame.
            Time.deltaTime = FrameTime * Time.timeScale;
            time += Time.deltaTime;
            Input.NextFrame();
            context.RunPending();
            var starters = starting.ToArray();
            starting.Clear();
            foreach (var b in starters)
            {
                if (b.destroyed || b.started || !b.enableSent) continue;
                b.started = true;
                Send(b, "Start");
            }
            // Only Update is sent each frame; Unity also sends FixedUpdate and LateUpdate, which
            // no Behaviour receives here.
            foreach (var g in objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.enableSent && b.started && !b.destroyed) Send(b, "Update");
            }
            Coroutines.Tick(false);
            Unity.Entities.ComponentSystem.UpdateAll();
            if (Time.deltaTime > 0)
            {
                // Physics advances once per frame, by deltaTime and after Update, unlike Unity,
                // which steps it by fixedDeltaTime, possibly several times, before Update.
                Physics.Simulate(Time.deltaTime);
                Coroutines.Tick(true);
            }
            DestroyDue();
            SceneManager.ApplyPending();
        }

        /// <summary>Runs ceil(seconds * 60) frames.</summary>
        public static void Run(float seconds)
        {
            var n = (int)Math.Ceiling(Math.Round(seconds * 60.0, 3));
            for (var i = 0; i < n; i++) Step();
        }

        /// <summary>Ends the run: scene objects, then those kept across loads, are destroyed (OnDisable/OnDestroy),
        /// PlayerPrefs are written, and the engine state (time, input, scenes, systems, random) starts afresh.</summary>
        public static void Shutdown()
        {
            foreach (var keep in new[] { false, true })
                foreach (var g in objects.ToArray()) if (g.tr.parentTr == null && g.keep == keep) DestroyNow(g);
            objects.Clear();
            starting.Clear();
            doomed.Clear();
            Coroutines.Clear();
            PlayerPrefs.Save();
            PlayerPrefs.Unload();
            context.Clear();
            RemoteSettings.Reset();
            frame = 0;
            time = 0;
            Time.timeScale = 1;
            Time.deltaTime = 0;
            Input.Reset();
            Physics.Reset();
            SceneManager.Reset();
            Unity.Entities.ComponentSystem.Reset();
            Random.Reset();
        }

        /// <summary>Work for the start of the next frame, through the main-thread context.</summary>
        internal static void NextFrame(Action work) => context.Post(_ => work(), null);

        /// <summary>Work for the start of the frame that many frames on (at least the next), through NextFrame.</summary>
        internal static void AfterFrames(int frames, Action work) => NextFrame(() =>
        {
            if (frames > 1) AfterFrames(frames - 1, work);
            else work();
        });

        internal static void Send(Component c, string message, object arg = null)
        {
            var m = Find(c.GetType(), message, arg == null ? 0 : 1);
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, arg == null ? null : new[] { arg });
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && message != "Update") mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        private static MethodInfo Find(Type type, string message, int args)
        {
            if (methods.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length == args && !m.IsGenericMethod) { found = m; break; }
            return methods[(type, message)] = found;
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledField && !b.enableSent && !b.destroyed && b.go.activeInHierarchy)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
                if (!b.started) starting.Add(b);
            }
        }

        // Awake/OnEnable for every not yet woken component of an active hierarchy, parents first.
        internal static void WakeTree(GameObject g)
        {
            if (building) return;
            foreach (var c in g.components.ToArray())
            {
                if (!g.activeInHierarchy || g.destroyed) return;
                if (c is Behaviour b && !b.destroyed) Wake(b);
            }
            foreach (var ch in g.tr.children.ToArray())
                if (ch.go.selfActive && g.activeInHierarchy) WakeTree(ch.go);
        }

        private static void DisableTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                if (c is Behaviour b) Disable(b);
            }
            foreach (var ch in g.tr.children.ToArray()) if (ch.go.selfActive) DisableTree(ch.go);
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.selfActive == value) return;
            var was = g.activeInHierarchy;
            g.selfActive = value;
            HierarchyChanged(g, was);
        }

        internal static void HierarchyChanged(GameObject g, bool wasActive)
        {
            var now = g.activeInHierarchy;
            if (now && !wasActive) WakeTree(g);
            else if (!now && wasActive) DisableTree(g);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledField == value) return;
            b.enabledField = value;
            if (b.destroyed || !Object.Alive(b.go)) return;
            if (value && b.go.activeInHierarchy && (b.awoken || !building)) Wake(b);
            else if (!value) Disable(b);
        }

        // OnDisable for a Behaviour that has had OnEnable.
        private static void Disable(Behaviour b)
        {
            if (!b.enableSent) return;
            b.enableSent = false;
            Send(b, "OnDisable");
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.Alive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            doomed.Add((obj, time + Math.Max(0, t)));
        }

        private static void DestroyDue()
        {
            for (var guard = 0; guard < 100; guard++)
            {
                var due = doomed.FindAll(d => d.due <= time + 1e-6);
                if (due.Count == 0) return;
                doomed.RemoveAll(d => d.due <= time + 1e-6);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) DisableTree(g);
                DestroyTree(g);
                g.tr.parentTr?.children.Remove(g.tr);
                objects.Remove(g);
                return;
            }
            if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                    Disable(b);
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.go.components.Remove(c);
            }
            obj.destroyed = true;
        }

        private static void DestroyTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                c.destroyed = true;
            }
            g.destroyed = true;
            foreach (var ch in g.tr.children.ToArray())
            {
                DestroyTree(ch.go);
                objects.Remove(ch.go);
            }
        }

        // Scene change: every root not kept across loads goes, then the new scene is built with Awake
        // and OnEnable held back until the build callback returns.
        internal static void BuildScene(Action build)
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.tr.parentTr == null && !g.keep) DestroyNow(g);
            doomed.RemoveAll(d => !Object.Alive(d.obj));
            building = true;
            try { build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.tr.parentTr == null && g.selfActive) WakeTree(g);
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override SynchronizationContext CreateCopy() => this;

            internal void RunPending()
            {
                for (var n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
                {
                    try { w.Item1(w.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }

            internal void Clear() { while (queue.TryDequeue(out _)) { } }
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.time;
    }
}
