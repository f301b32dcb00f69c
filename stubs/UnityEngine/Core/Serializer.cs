// Stand-in for Unity's serialization rules (UnityEngine.CoreModule): which fields are serialized, and the field copy Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal const int MaxDepth = 10;
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform)
                || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ValueType);
        }

        internal static bool IsStubType(Type t)
        {
            return t.Assembly == stubs;
        }

        // Serialized fields, base class first, by Unity's rules: public or [SerializeField], not static,
        // const, readonly or [NonSerialized], of a serializable type. Stand-in types follow them too.
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var chain = new List<Type>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var list = new List<FieldInfo>();
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Flags))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
                    {
                        list.Add(f);
                    }
                }
            }
            cached = list.ToArray();
            fieldCache[type] = cached;
            return cached;
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        static bool IsSystemType(Type t)
        {
            var ns = t.Namespace;
            return ns != null && (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal));
        }

        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t))
            {
                return allowCollection && IsSerializable(ElementType(t), false);
            }
            if (t.IsArray || IsSystemType(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer)
            {
                return false;
            }
            return IsStubType(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        // A class that Unity would write out as a nested object (null becomes an empty one).
        internal static bool IsNestedClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !t.IsArray && !IsList(t) && !typeof(Object).IsAssignableFrom(t)
                && IsSerializable(t, false);
        }

        internal static object CreateObject(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // Copies the serialized fields; references to objects in map are redirected to their clones.
        internal static void CopyFields(object src, object dst, IDictionary<object, object> map, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
            }
        }

        // Lists, arrays and [Serializable] classes are copied deep; a null one becomes an empty one.
        static object CopyValue(object value, Type type, IDictionary<object, object> map, int depth)
        {
            if (value is Object obj)
            {
                return map != null && map.TryGetValue(obj, out var clone) ? clone : value;
            }
            if (value == null)
            {
                if (depth >= MaxDepth)
                {
                    return null;
                }
                if (type.IsArray)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                if (IsList(type) || IsNestedClass(type))
                {
                    return CreateObject(type);
                }
                return null;
            }
            var vt = value.GetType();
            if (vt.IsValueType || value is string || value is Delegate || depth >= MaxDepth)
            {
                return value;
            }
            if (value is Array array)
            {
                var elem = vt.GetElementType();
                var copy = Array.CreateInstance(elem, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), elem, map, depth + 1), i);
                }
                return copy;
            }
            if (IsList(vt))
            {
                var elem = ElementType(vt);
                var copy = (IList)CreateObject(vt);
                foreach (var item in (IList)value)
                {
                    copy.Add(CopyValue(item, elem, map, depth + 1));
                }
                return copy;
            }
            if (IsNestedClass(vt))
            {
                var copy = CreateObject(vt);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
