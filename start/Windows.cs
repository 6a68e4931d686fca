using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The game's screens as blank placeholders, made by rule from the game's classes (the prefabs are not here):
    /// each window class (SE9UIWindow) under `UI/&lt;layer&gt;/&lt;class&gt;`, the layer as SE9UIManager.CreateWindow picks it,
    /// each list view under `UI/ListView/&lt;class&gt;` and each list item under `UI/ListViewItem/&lt;class&gt;`. A placeholder
    /// carries its script with its serialized references filled, the children its code finds by path
    /// (`transform.Find("a/b")`, with the component it then reads) and the components it looks for in its children.
    /// Its buttons, as NGUI 2.x prefabs wire them: each handler the class writes and no code calls (a method taking
    /// nothing or the sender, that no code calls or names) is a child named after the handler, with a BoxCollider and a
    /// UIButtonMessage sending that handler to the placeholder; a window also has its close button, `Close`.
    /// </summary>
    public static class Windows
    {
        static readonly Assembly game = Assembly.Load("TallaZa");

        /// <summary>Item prefabs the code names after their place rather than their class, with the class they carry.</summary>
        static readonly Dictionary<string, string> itemScripts = new Dictionary<string, string>
        {
            // The friends dialog's invite tab lists the friends to invite.
            { "LSGoFriendAndInviteListInviteItem", "LSFriendInviteListViewItem" },
        };

        /// <summary>Registers a placeholder for each screen; one the start already made gets only what the rule adds.</summary>
        public static void Register(SceneBuilder s, GameObject holder)
        {
            var types = GameTypes().Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition).OrderBy(t => t.Name).ToList();
            foreach (var t in types.Where(t => Is(t, "SE9UIListViewItem")))
                Resources.Register("UI/ListViewItem/" + t.Name, Placeholder(s, holder, "UI/ListViewItem/" + t.Name, t));
            foreach (var item in itemScripts)
                Resources.Register("UI/ListViewItem/" + item.Key, Placeholder(s, holder, "UI/ListViewItem/" + item.Key, SceneBuilder.FindType(item.Value)));
            foreach (var t in types.Where(t => Is(t, "SE9UIListView")))
                Resources.Register("UI/ListView/" + t.Name, Placeholder(s, holder, "UI/ListView/" + t.Name, t));
            foreach (var t in types.Where(t => Is(t, "SE9UIWindow")))
                Resources.Register("UI/" + Layer(t) + "/" + t.Name, Placeholder(s, holder, "UI/" + Layer(t) + "/" + t.Name, t));
        }

        /// <summary>The layer folder CreateWindow loads a window class from.</summary>
        static string Layer(Type t)
        {
            return Is(t, "SE9UIDragPanel") ? "DragPanel" : Is(t, "SE9UIPanel") ? "Panel" : Is(t, "SE9UIDialog") ? "Dialog" : "Overlap";
        }

        static bool Is(Type t, string baseName)
        {
            var b = SceneBuilder.FindType(baseName);
            return b != null && b.IsAssignableFrom(t);
        }

        static GameObject Placeholder(SceneBuilder s, GameObject holder, string path, Type type)
        {
            var go = Resources.Load(path) as GameObject;
            var script = go == null ? null : go.GetComponent(type);
            if (go == null)
            {
                var name = path.Substring(path.LastIndexOf('/') + 1);
                go = s.Child(holder, name);
                // A window is drawn by its panel; an item and a list view by the list's.
                if (Is(type, "SE9UIWindow")) s.Add(go, "UIPanel");
                script = s.Add(go, type.Name);
                if (Is(type, "SE9UIListView")) SceneBuilder.Set(script, "itemPrefab", ItemPrefab(type));
                s.Fill(script, 2);
            }
            Parts(s, go, type);
            foreach (var handler in Handlers(type)) Button(s, go, handler);
            if (Is(type, "SE9UIWindow")) Button(s, go, "Close");
            return go;
        }

        /// <summary>A list view's items: those of the item class named after it (or after the list view it extends).</summary>
        static GameObject ItemPrefab(Type listView)
        {
            for (var t = listView; t != null && t.Assembly == game; t = t.BaseType)
            {
                var item = Resources.Load("UI/ListViewItem/" + t.Name + "Item") as GameObject;
                if (item != null) return item;
            }
            return null;
        }

        /// <summary>A button: a child named after the handler, whose click (a collider and a UIButtonMessage) sends it to `target`.</summary>
        public static GameObject Button(SceneBuilder s, GameObject target, string handler)
        {
            var existing = target.transform.Find(handler);
            if (existing != null && existing.GetComponent("UIButtonMessage") != null) return existing.gameObject;
            var button = existing != null ? existing.gameObject : s.Child(target, handler);
            s.Add(button, "BoxCollider");
            s.Add(button, "UISprite");
            var message = s.Add(button, "UIButtonMessage");
            SceneBuilder.Set(message, "target", target);
            SceneBuilder.Set(message, "functionName", handler);
            return button;
        }

        /// <summary>The children the class finds by path, with the component it reads from each, and the components it looks for in its children.</summary>
        static void Parts(SceneBuilder s, GameObject go, Type type)
        {
            foreach (var m in Code(type))
            {
                var code = IL.Read(m).ToList();
                for (int i = 0; i < code.Count; i++)
                {
                    var called = code[i].Op.FlowControl == FlowControl.Call ? IL.Method(m, code[i].Token) : null;
                    if (called == null || called.DeclaringType != typeof(Transform) || (called.Name != "Find" && called.Name != "FindChild")) continue;
                    if (i == 0 || code[i - 1].Op != OpCodes.Ldstr) continue;
                    var child = go.transform;
                    foreach (var name in m.Module.ResolveString(code[i - 1].Token).Split('/'))
                        child = child.Find(name) ?? s.Child(child.gameObject, name).transform;
                    var next = i + 1 < code.Count && code[i + 1].Op.FlowControl == FlowControl.Call ? IL.Method(m, code[i + 1].Token) as MethodInfo : null;
                    if (next != null && next.Name == "GetComponent" && next.IsGenericMethod && Addable(next.GetGenericArguments()[0]))
                        s.Fill(s.Add(child.gameObject, next.GetGenericArguments()[0].Name), 1);
                }
                foreach (var op in code.Where(c => c.Op.FlowControl == FlowControl.Call))
                {
                    var called = IL.Method(m, op.Token) as MethodInfo;
                    if (called == null || !called.IsGenericMethod || !called.Name.StartsWith("GetComponent") || !called.Name.Contains("InChildren")) continue;
                    var part = called.GetGenericArguments()[0];
                    if (!Addable(part) || go.GetComponentInChildren(part, true) != null) continue;
                    s.Fill(s.Add(s.Child(go, part.Name), part.Name), 1);
                }
            }
        }

        /// <summary>A component a placeholder can carry: a class that is not abstract, nor needs an abstract one beside it.</summary>
        static bool Addable(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
                .All(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 }.All(n => n == null || !n.IsAbstract));
        }

        /// <summary>The handlers of a class (and the game classes it extends) that no code calls: its buttons.</summary>
        public static IEnumerable<string> Handlers(Type type)
        {
            var seen = new HashSet<string>();
            for (var t = type; t != null && t.Assembly == game; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.IsSpecialName || m.IsAbstract || m.IsGenericMethodDefinition || m.Name.IndexOfAny(new[] { '<', '.' }) >= 0) continue;
                    if (m.ReturnType != typeof(void) && m.ReturnType != typeof(IEnumerator)) continue;
                    var ps = m.GetParameters();
                    if (ps.Length > 1 || (ps.Length == 1 && !ps[0].ParameterType.IsAssignableFrom(typeof(GameObject)))) continue;
                    if (Uses.IsCalled(m) || Uses.IsCalled(m.GetBaseDefinition()) || Uses.Named.Contains(m.Name)) continue;
                    if (seen.Add(m.Name)) yield return m.Name;
                }
        }

        /// <summary>The methods of a class, of the game classes it extends and of the classes the compiler made for them (lambdas, coroutines).</summary>
        static IEnumerable<MethodBase> Code(Type type)
        {
            for (var t = type; t != null && t.Assembly == game; t = t.BaseType)
                foreach (var m in Methods(t)) yield return m;
        }

        static IEnumerable<MethodBase> Methods(Type t)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var m in t.GetMethods(all)) yield return m;
            foreach (var c in t.GetConstructors(all)) yield return c;
            foreach (var nested in t.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public))
                foreach (var m in Methods(nested)) yield return m;
        }

        static IEnumerable<Type> GameTypes()
        {
            try { return game.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>What the code calls (methods it calls or takes as delegates) and the names it sends (its strings), in the game and the engine.</summary>
        static class Uses
        {
            static readonly HashSet<(Module, int)> called = new HashSet<(Module, int)>();
            public static readonly HashSet<string> Named = new HashSet<string>();

            public static bool IsCalled(MethodBase m) { return called.Contains((m.Module, m.MetadataToken)); }

            static Uses()
            {
                foreach (var asm in new[] { game, typeof(GameObject).Assembly })
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        foreach (var m in Methods(t).Where(m => m.DeclaringType == t))
                            foreach (var op in IL.Read(m))
                            {
                                if (op.Op == OpCodes.Ldstr) Named.Add(m.Module.ResolveString(op.Token));
                                else if (op.Op.OperandType == OperandType.InlineMethod)
                                {
                                    var target = IL.Method(m, op.Token);
                                    if (target != null) called.Add((target.Module, target.MetadataToken));
                                }
                            }
                }
            }
        }
    }

    /// <summary>Reads a method's IL: its instructions with their operand tokens.</summary>
    static class IL
    {
        public struct Instruction
        {
            public OpCode Op;
            public int Token;
        }

        static readonly Dictionary<short, OpCode> codes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        public static IEnumerable<Instruction> Read(MethodBase m)
        {
            MethodBody body;
            try { body = m.GetMethodBody(); }
            catch (Exception) { yield break; }
            if (body == null) yield break;
            var il = body.GetILAsByteArray();
            for (int i = 0; i < il.Length;)
            {
                short value = il[i++];
                if (value == 0xFE) value = (short)(0xFE00 | il[i++]);
                var op = codes[value];
                int token = 0;
                switch (op.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar: i += 1; break;
                    case OperandType.InlineVar: i += 2; break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: i += 8; break;
                    case OperandType.InlineSwitch: i += 4 + 4 * BitConverter.ToInt32(il, i); break;
                    default: token = BitConverter.ToInt32(il, i); i += 4; break;
                }
                yield return new Instruction { Op = op, Token = token };
            }
        }

        /// <summary>The method an instruction's token names, or null if it can't be resolved.</summary>
        public static MethodBase Method(MethodBase m, int token)
        {
            try
            {
                var typeArgs = m.DeclaringType != null && m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null;
                var methodArgs = m is MethodInfo && m.IsGenericMethod ? m.GetGenericArguments() : null;
                return m.Module.ResolveMethod(token, typeArgs, methodArgs);
            }
            catch (Exception) { return null; }
        }
    }
}
