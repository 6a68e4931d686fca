using System;
using System.Reflection;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The Unity player's part: loads the main scene, runs frames, and does what the person holding the phone does at
    /// the title screen (taps the start button when it shows). It reads the game's state the way a watcher would,
    /// through LSGameManager.GameState.
    /// </summary>
    public static class GamePlayer
    {
        /// <summary>What the player taps: the title's start button, and the new player's opening is skipped.</summary>
        static readonly string[] Buttons = { "TitleSplash/Panel/GameStartButton", "SkipOverlap/SkipButton" };
        static readonly int[] framesButtonShown = new int[Buttons.Length];
        /// <summary>The clock real-time frames keep to: the n-th starts no sooner than n frame times after the first.</summary>
        static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
        static long framesOnClock;

        /// <summary>Frames follow the clock (FrameTime each), as on the phone; false runs them back to back.</summary>
        public static bool RealTime = true;

        /// <summary>Starts the app: the scene loader is set and the main scene (build index 1) is loaded by the first frame.</summary>
        public static void Launch()
        {
            EngineLoop.SceneLoader = MainScene.Load;
            Array.Clear(framesButtonShown, 0, framesButtonShown.Length);
            busyAtLaunch = BusyWorkers();
            Application.LoadLevel(MainScene.MainLevelIndex);
            EngineLoop.Step();
        }

        /// <summary>One frame, then the player's look at the screen: a start button that has just appeared gets tapped.</summary>
        public static void Frame()
        {
            if (RealTime)
            {
                clock.Start();
                double wait = ++framesOnClock * (double)EngineLoop.FrameTime - clock.Elapsed.TotalSeconds;
                if (wait > 0) System.Threading.Thread.Sleep((int)Math.Ceiling(wait * 1000));
            }
            else
            {
                // Back to back, a frame still waits for the answers on their way and the work on the thread pool (and the
                // import worker's thread), which take a phone no more than a few frames; a busy machine running them slower
                // changes nothing.
                var until = DateTime.UtcNow.AddSeconds(30);
                while (Working() && DateTime.UtcNow < until) System.Threading.Thread.Sleep(1);
            }
            EngineLoop.Step();
            // Each button is tapped on the frame after it appears, and once for each time it appears.
            for (int i = 0; i < Buttons.Length; i++)
            {
                var button = GameObject.Find(Buttons[i]);
                var panel = button == null ? null : button.GetComponentInParent<UIPanel>();
                bool shown = button != null && button.activeInHierarchy && (panel == null || panel.alpha > 0f);
                framesButtonShown[i] = shown ? framesButtonShown[i] + 1 : 0;
                if (framesButtonShown[i] == 2)
                {
                    Debug.Log("Player: tap " + button.name);
                    button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>The pool's threads at work when the app was started (another program's, where the game runs inside one).</summary>
        static int busyAtLaunch;

        static int BusyWorkers()
        {
            int workers, ports, idleWorkers;
            System.Threading.ThreadPool.GetMaxThreads(out workers, out ports);
            System.Threading.ThreadPool.GetAvailableThreads(out idleWorkers, out ports);
            return workers - idleWorkers;
        }

        static bool Working()
        {
            return EngineLoop.Fetching > 0 || System.Threading.ThreadPool.PendingWorkItemCount > 0 || BusyWorkers() > busyAtLaunch || Importing();
        }

        /// <summary>The game's asset bundle import worker (a thread of its own, not the pool's) has a job queued or at work.</summary>
        static bool Importing()
        {
            var worker = ImportWorker.GetValue(null) as UnityEngine.Object;
            if (worker == null) return false;
            var thread = (System.Threading.Thread)ImportThread.GetValue(worker);
            var queue = ImportQueue.GetValue(worker);
            return thread != null && ((int)queue.GetType().GetProperty("Count").GetValue(queue) > 0 || (thread.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0);
        }

        // The import worker's singleton, thread and job queue, looked up once: Importing is asked again and again while a frame waits.
        static readonly Type ImportWorkerType = SceneBuilder.FindType("SE9AssetBundleImportWorker");
        static readonly FieldInfo ImportWorker = ImportWorkerType.BaseType.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly FieldInfo ImportThread = ImportWorkerType.GetField("thread", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo ImportQueue = ImportWorkerType.GetField("jobQueue", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Runs frames until `done` holds or `maxFrames` have run; true if it held.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        /// <summary>What the game shows once it plays: the area, and the player's coins and buildings (from its context).</summary>
        public static string Summary
        {
            get
            {
                var type = SceneBuilder.FindType("LSGameManager");
                if (type == null) return "no game manager";
                dynamic context = type.GetProperty("GameContext", BindingFlags.Public | BindingFlags.Static).GetValue(null);
                var scene = type.GetProperty("CurrentScene", BindingFlags.Public | BindingFlags.Static).GetValue(null);
                if (context == null || context.Player == null || context.Street == null || context.Street.PlayerBuildings == null) return "no player";
                int buildings = System.Linq.Enumerable.Count((System.Collections.Generic.IEnumerable<object>)context.Street.PlayerBuildings);
                return "scene " + scene + ", coins " + (int)context.Player.Coin + ", buildings " + buildings;
            }
        }

        /// <summary>LSGameManager.GameState by name ("Launching", "Playing", ...), or null before the game manager exists.</summary>
        public static string GameState
        {
            get
            {
                var type = SceneBuilder.FindType("LSGameManager");
                var p = type == null ? null : type.GetProperty("GameState", BindingFlags.Public | BindingFlags.Static);
                return p == null ? null : p.GetValue(null).ToString();
            }
        }
    }
}
