// Stand-in for UniRx's MainThreadDispatcher: hands actions from any thread to the main thread, where
// the engine's frame loop runs them before each frame (UnityEngine.EngineLoop.BeforeFrame), and runs
// coroutines on a hidden object that lives across scenes.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace UniRx
{
    public class MainThreadDispatcher : MonoBehaviour
    {
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private static Thread mainThread;
        private static MainThreadDispatcher instance;
        private static bool hooked;

        /// <summary>Called on the main thread: marks it as the main thread and makes the hidden object.</summary>
        public static void Initialize()
        {
            mainThread = Thread.CurrentThread;
            Hook();
            GetInstance();
        }

        /// <summary>Runs the action at once when called on the main thread, otherwise before the next frame.</summary>
        public static void Send(Action action)
        {
            Hook();
            if (Thread.CurrentThread == mainThread)
                Run(action);
            else
                queue.Enqueue(action);
        }

        /// <summary>Starts the coroutine on the dispatcher's hidden object (main thread only).</summary>
        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            return ((MonoBehaviour)GetInstance()).StartCoroutine(routine);
        }

        private static MainThreadDispatcher GetInstance()
        {
            // Unity's == null is also true once the engine has destroyed the object.
            if (instance == null)
            {
                var go = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<MainThreadDispatcher>();
            }
            return instance;
        }

        private static void Hook()
        {
            // Added once, where it keeps its place ahead of BestHTTP's (which moves to the end at each request): what it hands
            // on to the pool comes back for the next frame, not for this one by chance.
            lock (queue) if (!hooked) { hooked = true; EngineLoop.BeforeFrame += Drain; }
        }

        private static void Drain()
        {
            mainThread = Thread.CurrentThread;
            // Only what came before the frame (the frame loop waited for the pool): what comes meanwhile waits for the next one.
            Action action;
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out action); n--)
                Run(action);
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
