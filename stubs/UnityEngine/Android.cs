// Stand-in for the Unity engine's Android Java bridge (not the engine): AndroidJavaClass/AndroidJavaObject dispatch by Java class name to [AndroidJavaStandIn] classes; raw JNI calls go through a handle table.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AndroidJavaStandInAttribute : Attribute
    {
        public AndroidJavaStandInAttribute(string javaClassName) { JavaClassName = javaClassName; }
        public string JavaClassName { get; }
    }

    /// A managed stand-in for one Java class; unknown members fail loudly.
    public abstract class AndroidJavaStandIn
    {
        string JavaName => GetType().GetCustomAttribute<AndroidJavaStandInAttribute>()?.JavaClassName ?? GetType().Name;
        public virtual object Call(string method, object[] args) => throw new NotSupportedException(JavaName + "." + method + " is not implemented by stand-in " + GetType().Name);
        public virtual object CallStatic(string method, object[] args) => throw new NotSupportedException(JavaName + "." + method + " (static) is not implemented by stand-in " + GetType().Name);
        public virtual object GetStatic(string field) => throw new NotSupportedException(JavaName + "." + field + " (static field) is not implemented by stand-in " + GetType().Name);
    }

    public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }

    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, Type> standIns = new Dictionary<string, Type>();
        internal AndroidJavaStandIn instance;
        internal string className;

        internal static Type Find(string javaName)
        {
            lock (standIns)
            {
                if (standIns.TryGetValue(javaName, out var t)) return t;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var ty in types)
                    {
                        if (ty == null || !typeof(AndroidJavaStandIn).IsAssignableFrom(ty)) continue;
                        var a = ty.GetCustomAttribute<AndroidJavaStandInAttribute>();
                        if (a != null) standIns[a.JavaClassName] = ty;
                    }
                }
                if (standIns.TryGetValue(javaName, out t)) return t;
            }
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + javaName + " (no stand-in)");
        }

        internal AndroidJavaObject(AndroidJavaStandIn instance) { this.instance = instance; className = instance.GetType().GetCustomAttribute<AndroidJavaStandInAttribute>()?.JavaClassName; }
        protected AndroidJavaObject() { }
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Type t = Find(className);
            var ctor = t.GetConstructor(new[] { typeof(object[]) });
            if (ctor == null) throw new AndroidJavaException(className + ": stand-in " + t.Name + " has no constructor (object[] args)");
            try { instance = (AndroidJavaStandIn)ctor.Invoke(new object[] { Unwrap(args) }); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        internal static object[] Unwrap(object[] args)
        {
            if (args == null) return new object[0];
            var r = new object[args.Length];
            for (int i = 0; i < args.Length; i++) r[i] = args[i] is AndroidJavaObject o ? o.instance : args[i];
            return r;
        }
        internal static T Convert<T>(object result)
        {
            if (result == null) return default(T);
            if (result is AndroidJavaStandIn s && typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(s);
            if (result is T t) return t;
            if (result is IConvertible) return (T)System.Convert.ChangeType(result, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            throw new InvalidCastException("Java result " + result.GetType().Name + " is not a " + typeof(T).Name);
        }

        public void Call(string methodName, params object[] args) => instance.Call(methodName, Unwrap(args));
        public T Call<T>(string methodName, params object[] args) => Convert<T>(instance.Call(methodName, Unwrap(args)));
        public void CallStatic(string methodName, params object[] args) => instance.CallStatic(methodName, Unwrap(args));
        public T CallStatic<T>(string methodName, params object[] args) => Convert<T>(instance.CallStatic(methodName, Unwrap(args)));
        public T GetStatic<T>(string fieldName) => Convert<T>(instance.GetStatic(fieldName));

        /// <summary>
        /// Each call adds a new handle that is never removed, so repeated calls give different
        /// pointers for one object, whereas the engine returns the object's own JNI reference, and
        /// its GetRawClass gives the Java class rather than the instance.
        /// </summary>
        public IntPtr GetRawObject() => JniHandles.Add(instance);
        public IntPtr GetRawClass() => JniHandles.Add(instance);
        /// <summary>
        /// Dispose does nothing here, while the engine's version releases the underlying Java
        /// reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            this.className = className;
            Type t = Find(className);
            try { instance = (AndroidJavaStandIn)Activator.CreateInstance(t); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }
    }

    // Raw JNI: pointers are small integer handles onto managed objects.
    static class JniHandles
    {
        static readonly Dictionary<long, object> table = new Dictionary<long, object>();
        static long next = 1;
        public static IntPtr Add(object o) { lock (table) { table[next] = o; return new IntPtr(next++); } }
        public static object Get(IntPtr p) { lock (table) return table.TryGetValue(p.ToInt64(), out var o) ? o : null; }
    }

    public struct jvalue
    {
        public bool z; public sbyte b; public char c; public short s; public int i; public long j; public float f; public double d; public IntPtr l;
    }

    public static class AndroidJNIHelper
    {
        /// <summary>
        /// The class and signature are ignored and the handle holds only the method name, so
        /// overloads are not told apart, unlike JNI, which looks methods up by signature.
        /// </summary>
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "") => JniHandles.Add(methodName);
        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            var r = new jvalue[args.Length];
            for (int n = 0; n < args.Length; n++)
            {
                object a = args[n];
                switch (a)
                {
                    case bool v: r[n].z = v; break;
                    case int v: r[n].i = v; break;
                    case long v: r[n].j = v; break;
                    case float v: r[n].f = v; break;
                    case double v: r[n].d = v; break;
                    case AndroidJavaObject o: r[n].l = JniHandles.Add(o.instance); break;
                    default: r[n].l = a == null ? IntPtr.Zero : JniHandles.Add(a); break;
                }
            }
            return r;
        }
    }

    public static class AndroidJNI
    {
        // Object arguments travel as handles; the stand-in receives them as objects.
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            var target = JniHandles.Get(obj) as AndroidJavaStandIn;
            string method = JniHandles.Get(methodID) as string;
            if (target == null || method == null) throw new AndroidJavaException("CallObjectMethod: bad handle");
            var a = new object[args.Length];
            for (int n = 0; n < args.Length; n++) a[n] = args[n].l != IntPtr.Zero ? JniHandles.Get(args[n].l) : (object)args[n].i;
            object r = target.Call(method, a);
            return r == null ? IntPtr.Zero : JniHandles.Add(r);
        }
    }
}
