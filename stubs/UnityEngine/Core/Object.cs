// Stand-in for Unity's UnityEngine.Object (UnityEngine.CoreModule): name, instance id, Unity-like null checks, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int nextId;
        static readonly Dictionary<int, WeakReference<Object>> byId = new Dictionary<int, WeakReference<Object>>();

        readonly int instanceId;
        string objectName = "";
        internal bool destroyed;

        public Object()
        {
            instanceId = ++nextId;
            byId[instanceId] = new WeakReference<Object>(this);
        }

        public string name
        {
            // A destroyed object still gives its name here, unlike Unity, which throws a
            // MissingReferenceException when the name of a destroyed object is read.
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        internal static Object FindByInstanceId(int id)
        {
            Object obj;
            if (byId.TryGetValue(id, out var weak) && weak.TryGetTarget(out obj) && !obj.destroyed)
            {
                return obj;
            }
            return null;
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            byId.Remove(instanceId);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !(obj is null) && !obj.destroyed;
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Engine.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent, false, position, rotation);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var found in Engine.FindActive(typeof(T)))
            {
                return (T)found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var found in Engine.FindActive(typeof(T)))
            {
                list.Add((T)found);
            }
            return list.ToArray();
        }
    }
}
