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
    /// carries its script with its serialized references filled, the children its code finds by path and the components
    /// it reads by type (see Complete), blank data assets and label fonts; the shop's panel carries its tabs' definitions.
    /// Its buttons, as NGUI 2.x prefabs wire them: each handler the class writes and no code calls (a method taking
    /// nothing or the sender, that no code calls or names) is a child named after the handler, with a BoxCollider and a
    /// UIButtonMessage sending that handler to the placeholder (the button the class holds, where the handler is named
    /// after it: see Held); a window also has its close button, `Close`.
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
            font = s.Add(s.Child(s.Assets, "LabelFont"), "LSUIFont");
            var types = GameTypes().Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition).OrderBy(t => t.Name).ToList();
            foreach (var t in types.Where(t => Is(t, "SE9UIListViewItem")))
                Resources.Register("UI/ListViewItem/" + t.Name, Placeholder(s, holder, "UI/ListViewItem/" + t.Name, t));
            foreach (var item in itemScripts)
                Resources.Register("UI/ListViewItem/" + item.Key, Placeholder(s, holder, "UI/ListViewItem/" + item.Key, SceneBuilder.FindType(item.Value)));
            foreach (var t in types.Where(t => Is(t, "SE9UIListView")))
                Resources.Register("UI/ListView/" + t.Name, Placeholder(s, holder, "UI/ListView/" + t.Name, t));
            foreach (var t in types.Where(t => Is(t, "SE9UIWindow")))
                Resources.Register("UI/" + Layer(t) + "/" + t.Name, Placeholder(s, holder, "UI/" + Layer(t) + "/" + t.Name, t));
            // The panel over a friend's town, which LSHomePanel loads by its own path.
            Resources.Register("UI/Etc/LSHomePanel", Placeholder(s, holder, "UI/Etc/LSHomePanel", SceneBuilder.FindType("LSHomePanel")));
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

        internal static GameObject Placeholder(SceneBuilder s, GameObject holder, string path, Type type)
        {
            var go = Resources.Load(path) as GameObject;
            if (go == null)
            {
                go = s.Child(holder, path.Substring(path.LastIndexOf('/') + 1));
                // A window is drawn by its panel; an item and a list view by the list's.
                if (Is(type, "SE9UIWindow")) s.Add(go, "UIPanel");
                var script = s.Add(go, type.Name);
                if (Is(type, "SE9UIListView")) SceneBuilder.Set(script, "itemPrefab", ItemPrefab(type));
                s.Fill(script, 3);
            }
            Complete(s, go);
            foreach (var tabs in go.GetComponents(SceneBuilder.FindType("LSShopMenuMainPanel")))
                foreach (var asset in new[] { "shopMenuDefineAsset", "shopMenuDefineAssetExceptForMarble" }) ShopTabs(tabs.GetType().GetField(asset).GetValue(tabs));
            var screen = Is(type, "SE9UIWindow") || Is(type, "SE9UIListView") || Is(type, "SE9UIListViewItem");
            foreach (var handler in Handlers(type)) Button(s, go, handler, screen ? Held(go, handler) : null);
            if (Is(type, "SE9UIWindow")) Button(s, go, "Close");
            return go;
        }

        /// <summary>The shop's tabs in each area of the player's own town: a scroll tab of the buildings of each class the shop sells.</summary>
        static void ShopTabs(dynamic define)
        {
            foreach (int scene in Enum.GetValues(SceneBuilder.FindType("scenes_id")))
            {
                if (scene == 0) continue;
                dynamic area = SceneBuilder.New("SceneShopMenuTabDefine");
                SceneBuilder.Set(area, "scene", scene);
                foreach (var buildingClass in new[] { "Shop", "House", "Deco", "Special" })
                {
                    dynamic tab = SceneBuilder.New("TabDefine");
                    SceneBuilder.Set(tab, "name", buildingClass);
                    SceneBuilder.Set(tab, "building_class", buildingClass);
                    area.tabDefineList.Add(tab);
                }
                define.tabDefineList.Add(area);
            }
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

        /// <summary>
        /// A window's or a list's button the class holds (a child its field or its code names, `...Button`) that a handler is
        /// named after, where no other message is on it: `OnTapUpgradeButton`, `BuyButton_Click`, `OnOkClick` and
        /// `ButtonVisit_Tap` belong to `UpgradeButton`, `uiBuyButton`, `okButton` and `visitButton`. Else null. Its click is
        /// the handler's, so the game hiding or disabling it takes the tap away.
        /// </summary>
        static GameObject Held(GameObject go, string handler)
        {
            if (go.transform.Find(handler) != null) return null;
            return go.transform.Cast<Transform>().Where(c => c.name.IndexOf("button", StringComparison.OrdinalIgnoreCase) >= 0 && Key(c.name).Length > 0
                && Key(c.name) == Key(handler) && c.GetComponent("UIButtonMessage") == null).Select(c => c.gameObject).FirstOrDefault();
        }

        /// <summary>What a button's or a handler's name tells of it: without `ui`, `on`, `tap`, `click`, `button` and `_`.</summary>
        static string Key(string name)
        {
            var key = name.ToLowerInvariant().Replace("_", "").Replace("button", "");
            foreach (var prefix in new[] { "ui", "on", "tap" }) if (key.StartsWith(prefix)) key = key.Substring(prefix.Length);
            foreach (var suffix in new[] { "clicked", "click", "tap" }) if (key.EndsWith(suffix)) key = key.Substring(0, key.Length - suffix.Length);
            return key;
        }

        /// <summary>
        /// A button: a child named after the handler, whose click (a collider and a UIButtonMessage) sends it to `target`; or
        /// the button the class holds (`held`), then named after the handler unless the code finds it by its name.
        /// </summary>
        public static GameObject Button(SceneBuilder s, GameObject target, string handler, GameObject held = null)
        {
            var existing = held != null ? held.transform : target.transform.Find(handler);
            if (existing != null && existing.GetComponent("UIButtonMessage") != null) return existing.gameObject;
            if (held != null && !Uses.Named.Contains(held.name)) held.name = handler;
            var button = existing != null ? existing.gameObject : s.Child(target, handler);
            s.Add(button, "BoxCollider");
            s.Add(button, "UISprite");
            var message = s.Add(button, "UIButtonMessage");
            SceneBuilder.Set(message, "target", target);
            SceneBuilder.Set(message, "functionName", handler);
            return button;
        }

        /// <summary>What a script reads of its object: a child at a path ("" for itself), a component on an object a field holds, or in its children.</summary>
        sealed class Need
        {
            public string Path;
            public FieldInfo Field;
            public Type Part;
            public bool InChildren;
        }

        static readonly Dictionary<Type, List<Need>> needs = new Dictionary<Type, List<Need>>();

        /// <summary>The font the placeholders' labels are drawn with: a blank font asset of the game's kind.</summary>
        static Component font;

        /// <summary>
        /// Gives each of the game's scripts in a placeholder what its code reads by path or type (read from its IL):
        /// `transform.Find("a/b")` (a literal, or one formatted from literals) makes the children, with the component the
        /// code then gets from it; `GetComponent&lt;T&gt;()` puts T on the script's object; `field.GetComponent&lt;T&gt;()` (or
        /// `.collider`, `.renderer`), also on a copy of the field's prefab or on a part handed to a method, puts T on the
        /// object the field holds; `GetComponentInChildren&lt;T&gt;()` finds a child carrying T. Parts added this way, and
        /// the prefabs the fields hold, get theirs in turn, a few levels deep.
        /// </summary>
        internal static void Complete(SceneBuilder s, GameObject go)
        {
            var done = new HashSet<Component>();
            var roots = new List<GameObject> { go };
            for (int pass = 0; pass < 4; pass++)
                foreach (var c in roots.ToList().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true))
                    .Where(c => c.GetType().Assembly == game && done.Add(c)).ToList())
                {
                    // The game's own scripts (not the UI kit's widgets) have their references filled, a level at a time.
                    if (!c.GetType().Name.StartsWith("UI") && !(c is UITweener)) s.Fill(c, 1);
                    // The prefabs its fields hold (asleep among the assets) are completed too.
                    foreach (var f in Fields(c.GetType()))
                    {
                        var held = f.GetValue(c);
                        var prefab = held is GameObject ? (GameObject)held : held is Component ? ((Component)held).gameObject : null;
                        if (prefab != null && prefab && prefab.transform.root == s.Assets.transform && !roots.Contains(prefab)) roots.Add(prefab);
                    }
                    foreach (var need in Needs(c.GetType()))
                    {
                        var at = c.gameObject;
                        if (need.InChildren)
                        {
                            if (c.GetComponentInChildren(need.Part, true) != null) continue;
                            at = s.Child(at, need.Part.Name);
                        }
                        else if (need.Field != null)
                        {
                            var held = need.Field.GetValue(c);
                            at = held is GameObject ? (GameObject)held : held is Component ? ((Component)held).gameObject : null;
                            if (at == null || !at) continue;
                            if (!roots.Contains(at)) roots.Add(at);
                        }
                        else
                            foreach (var name in need.Path.Split('/').Where(n => n.Length > 0))
                                at = (at.transform.Find(name) ?? s.Child(at, name).transform).gameObject;
                        if (need.Part != null && at.GetComponent(need.Part) == null) s.Fill(s.Add(at, need.Part.Name), 1);
                        // A button message is clicked through its collider.
                        if (need.Part == typeof(UIButtonMessage)) s.Add(at, "BoxCollider");
                    }
                }
            // The data assets the scripts name are blank ones of their type, as a blank asset loads.
            foreach (var c in done)
                foreach (var f in Fields(c.GetType()).Where(f => typeof(ScriptableObject).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)))
                    if (f.GetValue(c) == null) f.SetValue(c, s.Asset(f.FieldType.Name));
            // An icon label's line template lays out its copies as a table.
            foreach (var iconLabel in roots.SelectMany(r => r.GetComponentsInChildren(SceneBuilder.FindType("LSIconLabelController"), true)))
            {
                var line = iconLabel.transform.Find("Line_Base");
                if (line != null) s.Add(line.gameObject, "UITable");
            }
            foreach (var label in roots.SelectMany(r => r.GetComponentsInChildren(SceneBuilder.FindType("LSUILabel"), true)))
                if (((dynamic)label).font == null) SceneBuilder.Set(label, "mLsFont", font);
        }

        static List<Need> Needs(Type type)
        {
            List<Need> found;
            if (needs.TryGetValue(type, out found)) return found;
            needs[type] = found = new List<Need>();
            var paths = new Dictionary<FieldInfo, string>();
            foreach (var m in Code(type))
            {
                var code = IL.Read(m).ToList();
                var ps = m.GetParameters();
                // The strings the code has in hand: literals, and those formatted or joined from literals.
                var strings = new Stack<string>();
                // The locals holding a copy of a field's prefab, and the field whose prefab was copied last (kept by the next local).
                var copies = new Dictionary<int, FieldInfo>();
                FieldInfo copied = null, loaded = null;
                for (int i = 0; i < code.Count; i++)
                {
                    var op = code[i];
                    var called = op.Op.FlowControl == FlowControl.Call ? IL.Method(m, op.Token) as MethodInfo : null;
                    if (op.Op == OpCodes.Ldstr) { strings.Push(m.Module.ResolveString(op.Token)); continue; }
                    if (called != null && called.DeclaringType == typeof(string) && (called.Name == "Format" || called.Name == "Concat")
                        && called.GetParameters().All(p => p.ParameterType == typeof(string) || p.ParameterType == typeof(object)) && strings.Count >= called.GetParameters().Length)
                    {
                        var args = Enumerable.Range(0, called.GetParameters().Length).Select(_ => strings.Pop()).Reverse().ToArray();
                        strings.Push(called.Name == "Format" ? string.Format(args[0], args.Skip(1).ToArray()) : string.Concat(args));
                        continue;
                    }
                    var part = Reads(m, code, i);
                    var field = op.Op == OpCodes.Ldfld ? IL.Field(m, op.Token) : null;
                    if (field != null && !field.DeclaringType.IsAssignableFrom(type)) field = null;
                    int local = Local(op, "ldloc"), arg = m.IsStatic ? Local(op, "ldarg") : Local(op, "ldarg") - 1;
                    if (called != null && called.DeclaringType == typeof(Transform) && (called.Name == "Find" || called.Name == "FindChild") && strings.Count > 0)
                    {
                        found.Add(new Need { Path = strings.Peek(), Part = part });
                        // A field the found child is kept in.
                        var kept = Enumerable.Range(i + 1, 2).Where(j => j < code.Count && code[j].Op == OpCodes.Stfld).Select(j => IL.Field(m, code[j].Token)).FirstOrDefault();
                        if (kept != null) paths[kept] = strings.Peek();
                    }
                    else if (arg == -1 && !m.IsStatic && part != null)
                        found.Add(new Need { Path = "", Part = part });
                    else if (field != null && part != null)
                        found.Add(new Need { Field = field, Part = part });
                    else if (local >= 0 && part != null && copies.ContainsKey(local))
                        found.Add(new Need { Field = copies[local], Part = part });
                    else if (arg >= 0 && arg < ps.Length && part != null && !m.IsStatic && typeof(Component).IsAssignableFrom(ps[arg].ParameterType) && ps[arg].ParameterType != typeof(Transform))
                        // A part handed in: each of the class's fields of that type.
                        found.AddRange(Fields(type).Where(f => f.FieldType == ps[arg].ParameterType).Select(f => new Need { Field = f, Part = part }));
                    else if (called != null && called.IsGenericMethod && called.Name.StartsWith("GetComponent") && called.Name.Contains("InChildren")
                        && Concrete(called.GetGenericArguments()[0]) != null)
                        found.Add(new Need { InChildren = true, Part = Concrete(called.GetGenericArguments()[0]) });
                    if (called != null && called.Name == "Instantiate" && called.DeclaringType == typeof(UnityEngine.Object)) copied = loaded;
                    else if (Local(op, "stloc") >= 0 && copied != null) { copies[Local(op, "stloc")] = copied; copied = null; }
                    if (op.Op != OpCodes.Castclass && op.Op != OpCodes.Isinst) loaded = field;
                    strings.Clear();
                }
            }
            // What the code reads from a field that keeps a child it found by path is read from that child.
            foreach (var need in found.Where(n => n.Field != null && paths.ContainsKey(n.Field)).ToList())
                found.Add(new Need { Path = paths[need.Field], Part = need.Part });
            return found;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t.Assembly == game; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>The local or argument an ldloc/stloc/ldarg instruction names, else -1.</summary>
        static int Local(IL.Instruction op, string kind)
        {
            var name = op.Op.Name;
            if (!name.StartsWith(kind) || name.StartsWith(kind + "a")) return -1;
            if (name.Length > kind.Length + 1 && char.IsDigit(name[kind.Length + 1])) return name[kind.Length + 1] - '0';
            return op.Token;
        }

        /// <summary>
        /// The component the code reads next from what it has just loaded (past its `gameObject`/`transform` and a local
        /// it is kept in): `GetComponent&lt;T&gt;()`, or the collider or renderer it uses.
        /// </summary>
        static Type Reads(MethodBase m, List<IL.Instruction> code, int i)
        {
            for (int j = i + 1; j < code.Count && j <= i + 4; j++)
            {
                var op = code[j];
                if (Local(op, "stloc") >= 0 || Local(op, "ldloc") >= 0 || op.Op == OpCodes.Ldarg_0) continue;
                var called = op.Op.FlowControl == FlowControl.Call ? IL.Method(m, op.Token) as MethodInfo : null;
                if (called == null) return null;
                if (called.Name == "get_gameObject" || called.Name == "get_transform") continue;
                if (called.Name == "GetComponent" && called.IsGenericMethod) return Concrete(called.GetGenericArguments()[0]);
                if (called.Name == "get_collider") return typeof(BoxCollider);
                if (called.Name == "get_renderer") return typeof(MeshRenderer);
                return null;
            }
            return null;
        }

        /// <summary>The component a placeholder carries for a type the code asks for: itself, or the plain kind of an engine base class.</summary>
        static Type Concrete(Type t)
        {
            if (t == typeof(Collider)) t = typeof(BoxCollider);
            if (t == typeof(Renderer)) t = typeof(MeshRenderer);
            // The game's labels are its own kind, drawn with its fonts.
            if (t == typeof(UILabel)) t = SceneBuilder.FindType("LSUILabel");
            return Addable(t) ? t : null;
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
                    case OperandType.ShortInlineI: i += 1; break;
                    case OperandType.ShortInlineVar: token = il[i]; i += 1; break;
                    case OperandType.InlineVar: token = BitConverter.ToUInt16(il, i); i += 2; break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: i += 8; break;
                    case OperandType.InlineSwitch: i += 4 + 4 * BitConverter.ToInt32(il, i); break;
                    default: token = BitConverter.ToInt32(il, i); i += 4; break;
                }
                yield return new Instruction { Op = op, Token = token };
            }
        }

        /// <summary>The field an instruction's token names, or null if it can't be resolved.</summary>
        public static FieldInfo Field(MethodBase m, int token)
        {
            try
            {
                var typeArgs = m.DeclaringType != null && m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null;
                var methodArgs = m is MethodInfo && m.IsGenericMethod ? m.GetGenericArguments() : null;
                return m.Module.ResolveField(token, typeArgs, methodArgs);
            }
            catch (Exception) { return null; }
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
