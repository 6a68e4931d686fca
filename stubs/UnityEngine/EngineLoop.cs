// Stand-in for the Unity engine: the player loop. The start (and tests) drive frames through EngineLoop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal sealed class InvokeTimer
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        sealed class PendingDestroy
        {
            public Object target;
            public float due;
        }

        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        internal static string pendingLevel;

        /// <summary>Length of one frame in seconds of unscaled time.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Called by Application.LoadLevel with the level name (or index as text) once the old scene is gone.</summary>
        public static Action<string> SceneLoader;

        /// <summary>Raised at the start of every frame (dispatchers hook in here).</summary>
        public static event Action BeforeFrame;

        /// <summary>True once Application.Quit has been called.</summary>
        public static bool HasQuit { get; internal set; }

        /// <summary>Requests sent by the network stand-ins (WWW, BestHTTP) whose answer has not come in.</summary>
        public static int Fetching;

        internal static int mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;

        public static void Step()
        {
            mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            var before = BeforeFrame;
            if (before != null) Guard(before);
            AndroidJNIBridge.Deliver();

            Time.Advance(FrameTime);

            foreach (var s in Snapshot()) if (s.enabledCalled && !s.started) { s.started = true; Lifecycle.Call(s, "Start"); }
            while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try { foreach (var s in Snapshot()) if (s.enabledCalled && s.started) Lifecycle.Call(s, "FixedUpdate"); }
                finally { Time.inFixedStep = false; }
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Physics.Triggers();
            foreach (var s in Snapshot()) if (s.enabledCalled && s.started) Lifecycle.Call(s, "Update");

            foreach (var c in routines.ToArray()) if (!c.finished && c.IsReady(false)) c.Advance();
            RunInvokes();
            Animator.Advance();

            foreach (var s in Snapshot()) if (s.enabledCalled && s.started) Lifecycle.Call(s, "LateUpdate");

            foreach (var c in routines.ToArray()) if (!c.finished && c.IsReady(true)) c.Advance();
            routines.RemoveAll(c => c.finished);

            RunDestroys();
            if (pendingLevel != null) LoadPendingLevel();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        /// <summary>Destroys every object and clears the loop's state and Time.</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.all.ToArray())
                if (!g.destroyed && g.transform.parent == null) g.DestroyNow();
            Object[] rest;
            lock (Object.live) rest = Object.live.ToArray();
            foreach (var o in rest) o.DestroyNow();
            GameObject.all.Clear();
            lock (Object.live) Object.live.Clear();
            scripts.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            pendingLevel = null;
            HasQuit = false;
            Time.Reset();
            Application.ResetLevel();
            Resources.Clear();
            PlayerPrefs.Forget();
            AndroidJNIBridge.Clear();
        }

        /// <summary>The app leaves the screen (true) or comes back (false): OnApplicationPause reaches the active scripts.</summary>
        public static void Pause(bool paused)
        {
            foreach (var s in Snapshot()) if (s.gameObject != null && s.gameObject.activeInHierarchy) Lifecycle.Call(s, "OnApplicationPause", paused);
        }

        internal static void Quit()
        {
            if (HasQuit) return;
            foreach (var s in Snapshot()) if (s.gameObject != null && s.gameObject.activeInHierarchy) Lifecycle.Call(s, "OnApplicationQuit");
            // Quitting here only sends OnApplicationQuit and sets the flag, so frames can still
            // run and every object stays alive; a Unity player goes on to tear the scene down,
            // calling OnDisable and OnDestroy.
            HasQuit = true;
        }

        static MonoBehaviour[] Snapshot()
        {
            scripts.RemoveAll(s => s.destroyed);
            return scripts.ToArray();
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.due) continue;
                if (i.repeat > 0f) i.due += i.repeat; else invokes.Remove(i);
                var m = Messages.Find(i.owner.GetType(), i.method, 0);
                if (m != null) Messages.Invoke(i.owner, m, null);
            }
        }

        internal static void ScheduleDestroy(Object target, float t)
        {
            destroys.Add(new PendingDestroy { target = target, due = Time.time + t });
        }

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (Time.time < d.due) continue;
                destroys.Remove(d);
                if (!d.target.destroyed) d.target.DestroyNow();
            }
        }

        internal static void Forget(Component c)
        {
            foreach (var r in routines.Where(r => r.owner == c).ToArray()) r.Stop();
            invokes.RemoveAll(i => i.owner == c);
        }

        static void LoadPendingLevel()
        {
            var level = pendingLevel;
            // The old scene goes while the level loads (Application.isLoadingLevel holds in its OnDestroy).
            foreach (var g in GameObject.all.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad) g.DestroyNow();
            pendingLevel = null;
            Application.LevelLoaded(level);
            var loader = SceneLoader;
            if (loader != null) Guard(() => loader(level));
        }
    }
}
