// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done = () => true;
        public bool isDone { get { return done(); } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, while Unity reports values in between as a load goes
        /// on.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// The priority is stored and never read here, while Unity uses it to order pending
        /// asynchronous operations.
        /// </summary>
        public int priority { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Poll }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal bool finished;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        Wait wait;
        int readyFrame;
        float resumeAt;
        Func<bool> poll;
        bool running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool IsReady(bool endOfFrame)
        {
            if (owner.destroyed) { Stop(); return false; }
            switch (wait)
            {
                case Wait.NextFrame: return !endOfFrame && Time.frameCount >= readyFrame;
                case Wait.Seconds: return !endOfFrame && Time.frameCount >= readyFrame && Time.time >= resumeAt;
                case Wait.EndOfFrame: return endOfFrame && Time.frameCount >= readyFrame;
                case Wait.Poll: return !endOfFrame && poll();
                default: return false;
            }
        }

        internal void Advance()
        {
            if (running || finished) return;
            if (owner.destroyed) { Stop(); return; }
            running = true;
            try
            {
                while (!finished)
                {
                    var top = stack.Peek();
                    bool moved;
                    try { moved = top.MoveNext(); }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Finish();
                        return;
                    }
                    if (finished) return;
                    if (!moved)
                    {
                        stack.Pop();
                        if (stack.Count == 0) { Finish(); return; }
                        continue;
                    }
                    if (Classify(top.Current)) return;
                }
            }
            finally { running = false; }
        }

        // Returns true when the coroutine has to wait; false to go on at once.
        bool Classify(object y)
        {
            readyFrame = Time.frameCount + 1;
            if (y == null) { wait = Wait.NextFrame; return true; }
            var seconds = y as WaitForSeconds;
            if (seconds != null)
            {
                wait = Wait.Seconds;
                resumeAt = Time.time + seconds.seconds;
                return true;
            }
            if (y is WaitForEndOfFrame) { wait = Wait.EndOfFrame; readyFrame = Time.frameCount; return true; }
            var other = y as Coroutine;
            if (other != null)
            {
                if (other.finished) return false;
                wait = Wait.Routine;
                other.waiters.Add(this);
                return true;
            }
            var www = y as WWW;
            if (www != null) { wait = Wait.Poll; poll = () => www.isDone; return true; }
            var op = y as AsyncOperation;
            if (op != null) { wait = Wait.Poll; poll = () => op.isDone; return true; }
            var nested = y as IEnumerator;
            if (nested != null) { stack.Push(nested); return false; }
            // Any other value, WaitForFixedUpdate included, resumes after the next frame's Update
            // here, while Unity resumes a WaitForFixedUpdate right after the next fixed step.
            wait = Wait.NextFrame;
            return true;
        }

        void Finish()
        {
            finished = true;
            EngineLoop.routines.Remove(this);
            foreach (var w in waiters.ToArray())
                if (!w.finished) w.Advance();
            waiters.Clear();
        }

        internal void Stop()
        {
            if (finished) return;
            finished = true;
            EngineLoop.routines.Remove(this);
            foreach (var w in waiters) { w.wait = Wait.NextFrame; w.readyFrame = Time.frameCount + 1; }
            waiters.Clear();
        }
    }
}
