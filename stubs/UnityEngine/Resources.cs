// Stand-in for the Unity engine: UnityEngine.Resources and AssetBundle. The game's art and prefabs are not here: an asset is
// found if it was registered (Resources.Register, for the start's blank placeholders) or, for text and images, if a file
// <data folder>/Resources/<path>.<ext> exists. A load asking for one of the game's own ScriptableObject types (its data assets,
// which the game always ships and reads at once) gets a blank one of that type, the same one for a path each time.
// Anything else is missing and loads as null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Stand-in helper: makes `asset` loadable under `path` (as if it were in a Resources folder).</summary>
        public static void Register(string path, Object asset) { registered[Normalize(path)] = asset; }

        static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = Normalize(path);
            Object asset;
            if (registered.TryGetValue(key, out asset) && asset && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            var found = FromFile(key, systemTypeInstance);
            if (found == null && typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(ScriptableObject)
                && !systemTypeInstance.IsAbstract && systemTypeInstance.Assembly != typeof(Resources).Assembly)
            {
                found = ScriptableObject.CreateInstance(systemTypeInstance);
                found.name = key.Substring(key.LastIndexOf('/') + 1);
                registered[key] = found;
            }
            return found;
        }

        static Object FromFile(string key, Type type)
        {
            var dir = Path.Combine(Application.DataDir, "Resources");
            var full = Path.Combine(dir, key);
            var folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder)) return null;
            foreach (var file in Directory.GetFiles(folder, Path.GetFileName(full) + ".*"))
            {
                var ext = Path.GetExtension(file).ToLowerInvariant();
                bool image = ext == ".png" || ext == ".jpg";
                if (image && type.IsAssignableFrom(typeof(Texture2D)))
                {
                    var tex = new Texture2D(2, 2) { name = Path.GetFileName(key) };
                    tex.LoadImage(File.ReadAllBytes(file));
                    return tex;
                }
                if (!image && type.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(key) };
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var key = Normalize(path);
            return registered.Where(p => (p.Key == key || p.Key.StartsWith(key + "/")) && p.Value && systemTypeInstance.IsInstanceOfType(p.Value))
                .Select(p => p.Value).ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        // Built-in resources always exist in the player: a blank one of the asked type.
        public static Object GetBuiltinResource(Type type, string path)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileNameWithoutExtension(path);
            return o;
        }

        public static T GetBuiltinResource<T>(string path) where T : Object { return (T)GetBuiltinResource(typeof(T), path); }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Clear() { registered.Clear(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    // A bundle here has no engine to read its format: its art is missing. A load asking for one of the game's own
    // ScriptableObject types (an animation, a data asset) gets a blank one of that type, as from Resources; anything else
    // in it is missing (a blank data asset holds blank ones of the game's types it names). A GameObject in it (an atlas sheet)
    // and its main asset are the blank placeholders the player holds for it in Resources, where the game's own bundles kept
    // in Resources have them: `<bundle name>/<asset name>` and `<bundle name>/MainAsset`.
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();

        public Object mainAsset { get { return Resources.Load(Placeholders + "MainAsset"); } }

        // The bundle's name, from its file's (name.version.unity3d).
        string Placeholders { get { return (name ?? "").Split('.')[0] + "/"; } }

        public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null; }

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return binary != null && binary.Length > 0 ? new AssetBundle() : null; }

        public bool Contains(string name) { return false; }
        public Object Load(string name) { return null; }
        public Object Load(string name, Type type)
        {
            Object blank;
            if (type == typeof(GameObject)) return Resources.Load(Placeholders + name) as GameObject;
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(ScriptableObject) || type.IsAbstract || type.Assembly == typeof(AssetBundle).Assembly) return null;
            if (!blanks.TryGetValue(name, out blank) || !type.IsInstanceOfType(blank))
            {
                blanks[name] = blank = ScriptableObject.CreateInstance(type);
                blank.name = name;
                // The animations and data assets it holds are blank ones too.
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (field.GetValue(blank) == null) field.SetValue(blank, Load(name + "/" + field.Name, field.FieldType));
            }
            return blank;
        }
        public T LoadAsset<T>(string name) where T : Object { return Load(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type) { return Load(name, type); }
        public Object[] LoadAll() { return new Object[0]; }
        public Object[] LoadAll(Type type) { return new Object[0]; }

        public void Unload(bool unloadAllLoadedObjects) { DestroyImmediate(this); }
    }
}
