// Stand-in for the Unity engine: UnityEngine.Object (lifetime, Unity's "== null" on destroyed objects, Instantiate, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates UnityEngine.Object: a new object takes the next id and joins the shared live list,
    /// while DestroyImmediate marks it destroyed and drops it from that list at once. Destroy
    /// instead passes the object with its delay to EngineLoop.ScheduleDestroy. Once destroyed, the
    /// == operator and the bool conversion treat it as null. FindObjectsOfType reads the live list
    /// and caches matches per type until an object is made or removed.
    /// </summary>
    public class Object
    {
        static int nextId;
        internal static readonly List<Object> live = new List<Object>();

        readonly int instanceId;
        internal bool destroyed;
        internal bool dontDestroyOnLoad;
        string objectName = "";

        public Object()
        {
            lock (live)
            {
                instanceId = ++nextId;
                live.Add(this);
            }
        }

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }

        public int GetInstanceID() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- creation ----
        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, null, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, null, position, rotation);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, parent, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        // Non-scene objects (materials, textures, scriptable objects) are copied field by field.
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.Reborn();
            return copy;
        }

        internal void Reborn()
        {
            lock (live)
            {
                typeof(Object).GetField("instanceId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(this, ++nextId);
                destroyed = false;
                dontDestroyOnLoad = false;
                live.Add(this);
            }
        }

        // ---- destruction ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// Unity refuses to destroy an asset unless allowDestroyingAssets is true, but this stub
        /// ignores the flag and destroys any object.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() { Kill(); }

        internal void Kill()
        {
            destroyed = true;
            lock (live) live.Remove(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            // Unity applies DontDestroyOnLoad only to root objects and warns for others, but this
            // stub marks the root of the given object's hierarchy instead.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
            else target.dontDestroyOnLoad = true;
        }

        // ---- finding ----
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        /// <summary>The live objects of each type asked for (physics and animation ask each frame), kept while no object is
        /// made or removed: while the last id given and the count of live objects stay the same.</summary>
        static readonly Dictionary<Type, Object[]> ofType = new Dictionary<Type, Object[]>();
        static long ofTypeKey = -1;

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            Object[] candidates;
            lock (live)
            {
                long key = (long)nextId << 32 | (uint)live.Count;
                if (key != ofTypeKey) { ofType.Clear(); ofTypeKey = key; }
                if (!ofType.TryGetValue(type, out candidates)) ofType[type] = candidates = live.Where(type.IsInstanceOfType).ToArray();
            }
            foreach (var o in candidates)
            {
                if (o.destroyed) continue;
                var go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
                if (go != null && !go.activeInHierarchy) continue;
                found.Add(o);
            }
            // As in Unity, the array is of the type asked for (callers cast it: `as Honey[]`).
            var typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

}
