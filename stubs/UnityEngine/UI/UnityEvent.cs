// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T>, UnityAction): runtime listeners plus persistent calls kept as data, so a cloned object's calls point at the clone.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }

    // A call set up "in the scene": target and method name are data, so Instantiate copies them
    // and points the target at the clone.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public PersistentListenerMode mode;
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> runtimeCalls;

        protected abstract Type[] ArgumentTypes { get; }

        List<PersistentCall> Persistent
        {
            get
            {
                if (m_PersistentCalls == null)
                {
                    m_PersistentCalls = new List<PersistentCall>();
                }
                return m_PersistentCalls;
            }
        }

        List<Delegate> Runtime
        {
            get
            {
                if (runtimeCalls == null)
                {
                    runtimeCalls = new List<Delegate>();
                }
                return runtimeCalls;
            }
        }

        // Host wiring, as a scene does: calls target.methodName with the event's own arguments when
        // such a method exists, else with none.
        public void AddPersistentListener(Object target, string methodName)
        {
            PersistentListenerMode mode = FindMethod(target, methodName, ArgumentTypes) != null
                ? PersistentListenerMode.EventDefined
                : PersistentListenerMode.Void;
            AddCall(new PersistentCall { target = target, methodName = methodName, mode = mode });
        }

        // Host wiring with a fixed argument, as set in a scene's inspector.
        public void AddPersistentListener(Object target, string methodName, int argument)
        {
            AddCall(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Int, intArgument = argument });
        }

        public void AddPersistentListener(Object target, string methodName, float argument)
        {
            AddCall(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Float, floatArgument = argument });
        }

        public void AddPersistentListener(Object target, string methodName, string argument)
        {
            AddCall(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.String, stringArgument = argument });
        }

        public void AddPersistentListener(Object target, string methodName, bool argument)
        {
            AddCall(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Bool, boolArgument = argument });
        }

        public void AddPersistentListener(Object target, string methodName, Object argument)
        {
            AddCall(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.Object, objectArgument = argument });
        }

        void AddCall(PersistentCall call)
        {
            if ((object)call.target == null)
            {
                throw new ArgumentNullException(nameof(call.target));
            }
            if (Resolve(call) == null)
            {
                throw new ArgumentException($"{call.target.GetType().Name} has no method {call.methodName} for a {call.mode} call");
            }
            Persistent.Add(call);
        }

        public void RemoveAllListeners()
        {
            Runtime.Clear();
        }

        protected void AddDelegate(Delegate call)
        {
            Runtime.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            Runtime.RemoveAll(d => d.Equals(call));
        }

        protected Delegate[] RuntimeSnapshot()
        {
            return Runtime.ToArray();
        }

        // Persistent calls run before runtime ones; callers take both snapshots first, so listeners
        // changed during the call take effect next time.
        protected PersistentCall[] PersistentSnapshot()
        {
            return Persistent.ToArray();
        }

        protected void InvokePersistent(PersistentCall[] calls, object[] args)
        {
            foreach (PersistentCall call in calls)
            {
                if (call.target == null)
                {
                    continue;
                }
                MethodInfo method = Resolve(call);
                if (method == null)
                {
                    continue;
                }
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, Arguments(call, args), null);
            }
        }

        MethodInfo Resolve(PersistentCall call)
        {
            switch (call.mode)
            {
                case PersistentListenerMode.EventDefined:
                    return FindMethod(call.target, call.methodName, ArgumentTypes);
                case PersistentListenerMode.Void:
                    return FindMethod(call.target, call.methodName, Type.EmptyTypes);
                case PersistentListenerMode.Int:
                    return FindMethod(call.target, call.methodName, new[] { typeof(int) });
                case PersistentListenerMode.Float:
                    return FindMethod(call.target, call.methodName, new[] { typeof(float) });
                case PersistentListenerMode.String:
                    return FindMethod(call.target, call.methodName, new[] { typeof(string) });
                case PersistentListenerMode.Bool:
                    return FindMethod(call.target, call.methodName, new[] { typeof(bool) });
                default:
                    Type argType = (object)call.objectArgument == null ? typeof(Object) : call.objectArgument.GetType();
                    for (Type t = argType; t != null && typeof(Object).IsAssignableFrom(t); t = t.BaseType)
                    {
                        MethodInfo m = FindMethod(call.target, call.methodName, new[] { t });
                        if (m != null)
                        {
                            return m;
                        }
                    }
                    return null;
            }
        }

        static object[] Arguments(PersistentCall call, object[] eventArgs)
        {
            switch (call.mode)
            {
                case PersistentListenerMode.EventDefined:
                    return eventArgs;
                case PersistentListenerMode.Void:
                    return new object[0];
                case PersistentListenerMode.Int:
                    return new object[] { call.intArgument };
                case PersistentListenerMode.Float:
                    return new object[] { call.floatArgument };
                case PersistentListenerMode.String:
                    return new object[] { call.stringArgument };
                case PersistentListenerMode.Bool:
                    return new object[] { call.boolArgument };
                default:
                    return new object[] { call.objectArgument == null ? null : call.objectArgument };
            }
        }

        static MethodInfo FindMethod(Object target, string name, Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, parameters, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        protected override Type[] ArgumentTypes => Type.EmptyTypes;

        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            PersistentCall[] persistent = PersistentSnapshot();
            Delegate[] runtime = RuntimeSnapshot();
            InvokePersistent(persistent, new object[0]);
            // Each runtime delegate is called, even when its target is a UnityEngine.Object that
            // has been destroyed. Unity skips such a listener.
            foreach (Delegate call in runtime)
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0) };

        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            PersistentCall[] persistent = PersistentSnapshot();
            Delegate[] runtime = RuntimeSnapshot();
            InvokePersistent(persistent, new object[] { arg0 });
            // As in the parameterless Invoke, a runtime delegate whose target is a destroyed
            // UnityEngine.Object is still called here, unlike in Unity, which skips it.
            foreach (Delegate call in runtime)
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
