// Stand-in for the Unity engine: calls the message methods (Awake, OnEnable, Start, ...) that scripts declare, found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs script messages by reflection: Find looks up a method by name and parameter count and
    /// caches the result per type, including a miss; Invoke converts the single argument to the
    /// parameter type and logs exceptions instead of throwing them; Deliver and Lifecycle.Call
    /// start a coroutine when the method returns an IEnumerator. Lifecycle calls Awake once per
    /// component, pairs OnEnable with OnDisable through enabledCalled, and Refresh walks the
    /// hierarchy so that deactivating an object disables its behaviours and stops their coroutines.
    /// </summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The method named `name` with `args` parameters (-1: 0 or 1), searched from the script's class up to the engine's own classes.
        internal static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t.Assembly != typeof(Object).Assembly && found == null; t = t.BaseType)
                found = t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition &&
                    (args < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == args));
            cache[key] = found;
            return found;
        }

        internal static object Invoke(object target, MethodInfo m, object value)
        {
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { Convert(value, ps[0].ParameterType) };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            try { return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture); }
            catch (Exception) { return value; }
        }

        // SendMessage: calls `name` on every script of the object; true when some script has it. A method that returns
        // an IEnumerator runs as a coroutine of its script, as Unity does.
        internal static bool Deliver(GameObject go, string name, object value)
        {
            if (go.destroyed || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                var m = value != null ? Find(c.GetType(), name, 1) ?? Find(c.GetType(), name, 0) : Find(c.GetType(), name, -1);
                if (m == null) continue;
                received = true;
                var routine = Invoke(c, m, value) as System.Collections.IEnumerator;
                if (routine != null && !c.destroyed) ((MonoBehaviour)c).StartCoroutine(routine);
            }
            return received;
        }
    }

    internal static class Lifecycle
    {
        internal static void Call(Component c, string message, object arg = null)
        {
            if (!(c is MonoBehaviour) || c.destroyed) return;
            var m = Messages.Find(c.GetType(), message, arg == null ? 0 : 1);
            if (m == null) return;
            var result = Messages.Invoke(c, m, arg);
            var routine = result as IEnumerator;
            if (routine != null && !c.destroyed) ((MonoBehaviour)c).StartCoroutine(routine);
        }

        // A component on an active object: Awake once, then OnEnable when enabled.
        internal static void Awaken(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!c.destroyed && c.gameObject.activeCached) Enable(c as Behaviour);
        }

        internal static void Enable(Behaviour b)
        {
            if (b == null || b.destroyed || b.enabledCalled || !b.enabled) return;
            b.enabledCalled = true;
            if (b is Animator) ((Animator)b).clipTime = 0f;
            Call(b, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            var b = c as Behaviour;
            if (b == null || !b.enabledCalled) return;
            b.enabledCalled = false;
            Call(b, "OnDisable");
        }

        // After activeSelf or the parent changed: brings each object below `go` to its activeInHierarchy.
        internal static void Refresh(GameObject go)
        {
            bool now = go.activeInHierarchy;
            if (now != go.activeCached)
            {
                go.activeCached = now;
                if (now) foreach (var c in go.components.ToArray()) { if (!c.destroyed && go.activeCached) Awaken(c); }
                else Deactivate(go, false);
            }
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Deactivate(GameObject go, bool destroying)
        {
            go.activeCached = false;
            foreach (var c in go.components.ToArray())
            {
                Disable(c);
                var mb = c as MonoBehaviour;
                if (mb != null) foreach (var r in EngineLoop.routines.Where(r => r.owner == mb).ToArray()) r.Stop();
            }
        }
    }
}
