// Stand-in for the Unity engine: Object.Instantiate. A GameObject is copied with its children and components; fields that
// Unity serializes (public or [SerializeField], of serializable types) are copied, and references to objects inside the
// copied hierarchy are pointed at their copies. Other fields keep what the constructor gave them, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null)
            {
                var copy = original is ScriptableObject ? CopyScriptable((ScriptableObject)original) : original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyComponent((Component)pair.Key, (Component)pair.Value, map);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.Link(parent);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            Lifecycle.Refresh(root);
            return (Object)map[original];
        }

        static Object CopyScriptable(ScriptableObject original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { { original, copy } };
            for (var t = original.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (Serialized(f)) f.SetValue(copy, Copy(f.GetValue(original), map, 0, false));
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            go.layer = source.layer;
            go.tag = source.tag;
            go.isStatic = source.isStatic;
            go.activeSelfField = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachTo(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children.ToArray())
                CopyTree(child.gameObject, map).transform.Link(go.transform);
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<object, object> map)
        {
            var ft = from as Transform;
            if (ft != null)
            {
                var tt = (Transform)to;
                tt.localPosition = ft.localPosition;
                tt.localRotation = ft.localRotation;
                tt.localScale = ft.localScale;
                return;
            }
            var fb = from as Behaviour;
            if (fb != null) ((Behaviour)to).SetEnabledSilently(fb.enabled);
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    if (t.Assembly == engine) f.SetValue(to, Copy(f.GetValue(from), map, 0, true));
                    else if (Serialized(f)) f.SetValue(to, Copy(f.GetValue(from), map, 0, false));
                }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.GetCustomAttribute<NonSerializedAttribute>() != null || f.IsInitOnly || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && SerializableType(t.GetElementType());
            // Of the engine's own reference types only AnimationCurve counts here. A field holding
            // a Gradient, RectOffset or GUIStyle therefore keeps its constructor value in the
            // copy, whereas Unity serializes such fields and copies them.
            if (t.Assembly == engine) return t.IsValueType || t == typeof(AnimationCurve);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.GetCustomAttribute<SerializableAttribute>(false) != null;
        }

        static object Copy(object v, Dictionary<object, object> map, int depth, bool everything)
        {
            // A null stays null in the copy. For a serialized field of a [Serializable] class,
            // array or List type, Unity's serializer, which Instantiate goes through, instead
            // gives the copy a new default instance or an empty collection.
            if (v == null) return null;
            var o = v as Object;
            if (o != null) { object m; return map.TryGetValue(o, out m) ? m : o; }
            var t = v.GetType();
            // Past nesting depth 7 the original object itself is returned, so deeper values are
            // shared between the original and the copy. Unity's serializer never shares a plain
            // serializable class instance between them.
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || depth > 7) return v;
            if (t.Assembly == engine && t.IsValueType) return v;
            var arr = v as Array;
            if (arr != null)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map, depth + 1, everything), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) list.Add(Copy(item, map, depth + 1, everything));
                return list;
            }
            if (everything && t.Assembly != engine) return v;
            if (!SerializableType(t)) return v;
            var clone = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType && t.GetConstructor(Type.EmptyTypes) != null) clone = Activator.CreateInstance(t);
            for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Declared))
                {
                    if (f.IsLiteral) continue;
                    if (t.Assembly == engine || Serialized(f)) f.SetValue(clone, Copy(f.GetValue(v), map, depth + 1, everything));
                }
            return clone;
        }
    }
}
