// Stand-in for Unity's script message dispatch (UnityEngine.CoreModule): finds Awake, Update, SendMessage targets... by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The named method with argCount parameters, public or private, declared on the type or a base.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var found))
            {
                return found;
            }
            for (var t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            cache[key] = found;
            return found;
        }

        // Calls the parameterless method if the object has one; true if it did.
        internal static bool Call(Object target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            if (m == null)
            {
                return false;
            }
            Run(m, target, null);
            return true;
        }

        // SendMessage: the one-parameter form if the value fits it, else the parameterless one.
        internal static bool Send(Object target, string name, object value)
        {
            var m = Find(target.GetType(), name, 1);
            if (m != null)
            {
                var p = m.GetParameters()[0].ParameterType;
                if (value == null ? !p.IsValueType : p.IsInstanceOfType(value))
                {
                    Run(m, target, new[] { value });
                    return true;
                }
            }
            return Call(target, name);
        }

        static void Run(MethodInfo m, Object target, object[] args)
        {
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
