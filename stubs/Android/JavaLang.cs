// Stand-ins for the Java runtime classes the game builds through AndroidJavaObject/AndroidJavaClass (not Java): java.lang.String/Integer/Long, java.util.HashMap, java.lang.reflect.Array.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace AndroidPlugins
{
    /// <summary>A boxed Java value (String, Integer, Long): equal by value.</summary>
    public abstract class JavaValue : AndroidJavaStandIn
    {
        public object Value { get; protected set; }

        protected JavaValue(object[] args)
        {
            Value = args != null && args.Length > 0 ? args[0] : null;
        }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "toString": return ToString();
                // For a string, Java's hashCode is a fixed formula over its characters; this stub
                // uses the .NET hash of the value, which gives other numbers.
                case "hashCode": return GetHashCode();
                case "equals": return Equals(args[0]);
            }
            return base.Call(method, args);
        }

        public override bool Equals(object obj)
        {
            var other = obj as JavaValue;
            return other != null && other.GetType() == GetType() && Equals(other.Value, Value);
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value == null ? "null" : Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    [AndroidJavaStandIn("java.lang.String")]
    public sealed class JavaString : JavaValue
    {
        public JavaString() : base(null) { }
        /// <summary>
        /// Java's String constructors build text from char or byte arrays; this stub takes the
        /// first argument's ToString instead.
        /// </summary>
        public JavaString(object[] args) : base(args) { Value = Value == null ? null : Value.ToString(); }
    }

    [AndroidJavaStandIn("java.lang.Integer")]
    public sealed class JavaInteger : JavaValue
    {
        public JavaInteger() : base(null) { }
        public JavaInteger(object[] args) : base(args) { Value = Convert.ToInt32(Value, CultureInfo.InvariantCulture); }
    }

    [AndroidJavaStandIn("java.lang.Long")]
    public sealed class JavaLong : JavaValue
    {
        public JavaLong() : base(null) { }
        public JavaLong(object[] args) : base(args) { Value = Convert.ToInt64(Value, CultureInfo.InvariantCulture); }
    }

    [AndroidJavaStandIn("java.util.HashMap")]
    public sealed class JavaHashMap : AndroidJavaStandIn
    {
        public readonly Dictionary<object, object> Entries = new Dictionary<object, object>();

        public JavaHashMap() { }
        /// <summary>
        /// Java's HashMap(Map) copies the given entries; this stub ignores every constructor
        /// argument and starts empty.
        /// </summary>
        public JavaHashMap(object[] args) { }

        public override object Call(string method, object[] args)
        {
            object previous;
            switch (method)
            {
                case "put":
                    Entries.TryGetValue(args[0], out previous);
                    Entries[args[0]] = args[1];
                    return previous;
                case "get":
                    Entries.TryGetValue(args[0], out previous);
                    return previous;
                case "containsKey": return Entries.ContainsKey(args[0]);
                case "size": return Entries.Count;
            }
            return base.Call(method, args);
        }

        /// <summary>The entries as text (keys and values by their Java string form).</summary>
        public Dictionary<string, string> ToStringDictionary()
        {
            return Entries.ToDictionary(e => Convert.ToString(e.Key, CultureInfo.InvariantCulture), e => e.Value == null ? null : Convert.ToString(e.Value, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>A Java array made by java.lang.reflect.Array.newInstance.</summary>
    public sealed class JavaArray : AndroidJavaStandIn
    {
        public readonly string ElementClass;
        public readonly object[] Items;

        public JavaArray(string elementClass, int length)
        {
            ElementClass = elementClass;
            Items = new object[length];
        }
    }

    [AndroidJavaStandIn("java.lang.reflect.Array")]
    public sealed class JavaReflectArray : AndroidJavaStandIn
    {
        public JavaReflectArray() { }

        public override object CallStatic(string method, object[] args)
        {
            switch (method)
            {
                case "newInstance":
                    var attr = (AndroidJavaStandInAttribute)Attribute.GetCustomAttribute(args[0].GetType(), typeof(AndroidJavaStandInAttribute));
                    return new JavaArray(attr != null ? attr.JavaClassName : args[0].GetType().Name, Convert.ToInt32(args[1], CultureInfo.InvariantCulture));
                // Java refuses a value that does not fit the array's element type; this stub
                // stores any object.
                case "set":
                    ((JavaArray)args[0]).Items[Convert.ToInt32(args[1], CultureInfo.InvariantCulture)] = args[2];
                    return null;
                case "get":
                    return ((JavaArray)args[0]).Items[Convert.ToInt32(args[1], CultureInfo.InvariantCulture)];
                case "getLength":
                    return ((JavaArray)args[0]).Items.Length;
            }
            return base.CallStatic(method, args);
        }
    }
}
