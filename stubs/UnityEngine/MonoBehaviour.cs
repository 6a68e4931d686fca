// Stand-in for the Unity engine: UnityEngine.MonoBehaviour (coroutines, Invoke, print).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Script base class imitating UnityEngine.MonoBehaviour: construction registers the script in
    /// EngineLoop.scripts, and each coroutine is a Coroutine entry in EngineLoop.routines whose
    /// first step runs at once inside StartCoroutine. Invoke timers go into EngineLoop.invokes, due
    /// at Time.time plus the delay, and stopping or cancelling acts only on entries this script
    /// owns.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public MonoBehaviour() { EngineLoop.scripts.Add(this); }

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return StartRoutine(routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value != null ? 1 : 0) ?? Messages.Find(GetType(), methodName, -1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)Messages.Invoke(this, m, value);
            return StartRoutine(routine, methodName);
        }

        Coroutine StartRoutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            EngineLoop.routines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineLoop.routines.Where(c => c.owner == this && c.root == routine).ToArray()) c.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in EngineLoop.routines.Where(c => c.owner == this && c.methodName == methodName).ToArray()) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.routines.Where(c => c.owner == this).ToArray()) c.Stop();
        }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { AddInvoke(methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
            AddInvoke(methodName, time, repeatRate);
        }

        void AddInvoke(string methodName, float time, float repeat)
        {
            if (Messages.Find(GetType(), methodName, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            EngineLoop.invokes.Add(new EngineLoop.InvokeTimer { owner = this, method = methodName, due = Time.time + time, repeat = repeat });
        }

        public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.owner == this); }

        public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }

        public bool IsInvoking() { return EngineLoop.invokes.Any(i => i.owner == this); }

        public bool IsInvoking(string methodName) { return EngineLoop.invokes.Any(i => i.owner == this && i.method == methodName); }
    }
}
