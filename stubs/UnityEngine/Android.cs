// Stand-in for the Unity engine: the JNI bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaProxy, AndroidJavaRunnable,
// UnitySendMessage). A Java class is played by a C# class marked [JavaClass("java.class.Name")] in any loaded assembly; its
// static members answer CallStatic/GetStatic/SetStatic, an instance answers Call/Get/Set. A class with no stand-in fails as
// it does off-device, with AndroidJavaException.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
        public AndroidJavaException(string message, Exception inner) : base(message, inner) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
        internal Type javaType;
        internal object instance;

        internal AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args)
        {
            javaType = Bridge.Find(className);
            var ctor = (ConstructorInfo)Bridge.Pick(javaType.GetConstructors(BindingFlags.Instance | Any), args);
            if (ctor == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " takes " + args.Length + " arguments");
            instance = Bridge.Guard(() => ctor.Invoke(Bridge.Args(ctor, args)));
        }

        internal static AndroidJavaObject Wrap(object o)
        {
            if (o == null) return null;
            var j = o as AndroidJavaObject;
            return j ?? new AndroidJavaObject { javaType = o.GetType(), instance = o };
        }

        public void Call(string methodName, params object[] args) { Bridge.Call(javaType, instance, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Bridge.To<T>(Bridge.Call(javaType, instance, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Bridge.Call(javaType, null, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Bridge.To<T>(Bridge.Call(javaType, null, methodName, args)); }
        public T Get<T>(string fieldName) { return Bridge.To<T>(Bridge.Get(javaType, instance, fieldName)); }
        public void Set<T>(string fieldName, T val) { Bridge.Set(javaType, instance, fieldName, val); }
        public T GetStatic<T>(string fieldName) { return Bridge.To<T>(Bridge.Get(javaType, null, fieldName)); }
        public void SetStatic<T>(string fieldName, T val) { Bridge.Set(javaType, null, fieldName, val); }

        /// <summary>
        /// Does nothing here; in Unity, Dispose releases the JNI global reference the object holds.
        /// </summary>
        public void Dispose() { }

        public override string ToString() { return instance != null ? instance.ToString() : javaType.ToString(); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { javaType = Bridge.Find(className); }
    }

    // A C# object that plays a Java interface: the Java side calls Invoke with the method name.
    public class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;

        public AndroidJavaProxy(string javaInterface) { javaInterfaceName = javaInterface; }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            var m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new AndroidJavaException("No such proxy method: " + GetType().Name + "." + methodName);
            return AndroidJavaObject.Wrap(Bridge.Guard(() => m.Invoke(this, Bridge.Args(m, args))));
        }

        public virtual AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs)
        {
            return Invoke(methodName, javaArgs == null ? null : javaArgs.Cast<object>().ToArray());
        }
    }

    public static class AndroidJNIBridge
    {
        static readonly ConcurrentQueue<string[]> pending = new ConcurrentQueue<string[]>();

        /// <summary>UnityPlayer.UnitySendMessage: delivered on the main thread at the start of the next frame.</summary>
        public static void UnitySendMessage(string gameObjectName, string method, string arg)
        {
            pending.Enqueue(new[] { gameObjectName, method, arg ?? "" });
        }

        internal static void Deliver()
        {
            string[] m;
            while (pending.TryDequeue(out m))
            {
                var target = GameObject.Find(m[0]);
                if (target == null) { Debug.Log("SendMessage: object " + m[0] + " not found!"); continue; }
                target.SendMessage(m[1], m[2], SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Clear()
        {
            string[] m;
            while (pending.TryDequeue(out m)) { }
        }
    }

    static class Bridge
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();

        internal static Type Find(string className)
        {
            var key = className.Replace('/', '.');
            Type found;
            lock (classes)
            {
                if (classes.TryGetValue(key, out found)) return found;
                var matches = new List<Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        var a = t.GetCustomAttribute<JavaClassAttribute>(false);
                        if (a != null && a.Name.Replace('/', '.') == key) matches.Add(t);
                    }
                }
                // A stand-in outside the engine takes precedence over the engine's own.
                found = matches.OrderBy(t => t.Assembly == typeof(Bridge).Assembly ? 1 : 0).FirstOrDefault();
                if (found == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
                classes[key] = found;
                return found;
            }
        }

        internal static T Guard<T>(Func<T> f)
        {
            try { return f(); }
            catch (TargetInvocationException e)
            {
                var inner = e.InnerException ?? e;
                throw new AndroidJavaException(inner.GetType().Name + ": " + inner.Message, inner);
            }
        }

        internal static MethodBase Pick(IEnumerable<MethodBase> candidates, object[] args)
        {
            args = args ?? new object[0];
            var list = candidates.Where(m => m.GetParameters().Length == args.Length).ToList();
            // When no overload fits every argument, the first with the right count is taken and
            // Args then converts or fails; Unity instead builds a JNI signature from the argument
            // types, and a signature with no match fails with NoSuchMethodError.
            return list.FirstOrDefault(m => m.GetParameters().Select((p, i) => Fits(args[i], p.ParameterType)).All(x => x))
                ?? list.FirstOrDefault();
        }

        static bool Fits(object a, Type t)
        {
            if (a == null) return !t.IsValueType;
            var j = a as AndroidJavaObject;
            if (j != null && !(typeof(AndroidJavaObject).IsAssignableFrom(t))) a = j.instance;
            if (a == null) return !t.IsValueType;
            return t.IsInstanceOfType(a) || (IsNumber(a.GetType()) && IsNumber(t));
        }

        static bool IsNumber(Type t) { return t.IsPrimitive && t != typeof(bool) && t != typeof(char); }

        internal static object[] Args(MethodBase m, object[] args)
        {
            args = args ?? new object[0];
            var ps = m.GetParameters();
            var r = new object[args.Length];
            for (int i = 0; i < args.Length; i++) r[i] = Convert(args[i], ps[i].ParameterType);
            return r;
        }

        static object Convert(object a, Type t)
        {
            if (a == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            var j = a as AndroidJavaObject;
            if (j != null && !typeof(AndroidJavaObject).IsAssignableFrom(t)) a = j.instance;
            if (a == null || t.IsInstanceOfType(a)) return a;
            if (typeof(AndroidJavaObject).IsAssignableFrom(t)) return AndroidJavaObject.Wrap(a);
            if (t == typeof(string)) return a.ToString();
            return System.Convert.ChangeType(a, t, CultureInfo.InvariantCulture);
        }

        internal static T To<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T) return (T)value;
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)AndroidJavaObject.Wrap(value);
            return (T)Convert(value, typeof(T));
        }

        internal static object Call(Type type, object instance, string name, object[] args)
        {
            var flags = (instance == null ? BindingFlags.Static : BindingFlags.Instance) | Any | BindingFlags.FlattenHierarchy;
            // The result type asked for by Call<T> plays no part in the choice here, and To
            // converts the result afterwards; Unity puts T into the JNI signature, so a mismatched
            // T fails there with NoSuchMethodError.
            var m = (MethodInfo)Pick(type.GetMethods(flags).Where(x => x.Name == name), args);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + name + "' in class " + JavaName(type));
            return Guard(() => m.Invoke(instance, Args(m, args)));
        }

        internal static object Get(Type type, object instance, string name)
        {
            var flags = (instance == null ? BindingFlags.Static : BindingFlags.Instance) | Any | BindingFlags.FlattenHierarchy;
            var f = type.GetField(name, flags);
            if (f != null) return f.GetValue(instance);
            var p = type.GetProperty(name, flags);
            if (p != null) return Guard(() => p.GetValue(instance));
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no field with name='" + name + "' in class " + JavaName(type));
        }

        internal static void Set(Type type, object instance, string name, object value)
        {
            var flags = (instance == null ? BindingFlags.Static : BindingFlags.Instance) | Any | BindingFlags.FlattenHierarchy;
            var f = type.GetField(name, flags);
            if (f != null) { f.SetValue(instance, Convert(value, f.FieldType)); return; }
            var p = type.GetProperty(name, flags);
            if (p != null) { p.SetValue(instance, Convert(value, p.PropertyType)); return; }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no field with name='" + name + "' in class " + JavaName(type));
        }

        static string JavaName(Type t)
        {
            var a = t.GetCustomAttribute<JavaClassAttribute>(false);
            return a != null ? a.Name : t.FullName;
        }
    }
}
