// Stand-in for Unity's UnityEngine.GameObject (UnityEngine.CoreModule): components, activation, tags, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool building;
        internal bool dying;
        Transform ownTransform;
        bool selfActive = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            if (components != null)
            {
                foreach (var type in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(type))
                    {
                        Engine.CreateComponent(this, type);
                    }
                }
            }
            building = false;
            Engine.RefreshTree(this);
        }

        // Made with building set: not active in the hierarchy until the maker clears it.
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            building = true;
            ownTransform = (Transform)Engine.CreateComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            Engine.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws a
        /// UnityException when the tag is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored in this stub, unlike Unity, which logs an error for a layer outside 0
        /// to 31.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return selfActive; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || dying || building || !selfActive)
                {
                    return false;
                }
                var parent = ownTransform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        // Under Engine's prefab holder: a template, never found and never awake.
        internal bool IsPrefab
        {
            get
            {
                var t = ownTransform;
                while (t.parent != null)
                {
                    t = t.parent;
                }
                return Engine.IsPrefabHolder(t.gameObject);
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed)
            {
                return;
            }
            selfActive = value;
            Engine.RefreshTree(this);
        }

        internal void SetActiveRaw(bool value)
        {
            selfActive = value;
        }

        internal void ReplaceTransform(Transform t)
        {
            ownTransform = t;
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(ownTransform is RectTransform))
            {
                return Engine.SwapToRectTransform(this);
            }
            return Engine.CreateComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(this, typeof(T), list, false, true);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, typeof(T), list, true, includeInactive);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, typeof(T), list, true, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = ownTransform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent(typeof(T));
                    if (c != null)
                    {
                        return (T)(object)c;
                    }
                }
            }
            return default(T);
        }

        static void Collect<T>(GameObject go, Type type, List<T> list, bool children, bool includeInactive)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
            {
                return;
            }
            foreach (var c in go.components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    list.Add((T)(object)c);
                }
            }
            if (children)
            {
                foreach (var child in go.transform.children)
                {
                    Collect(child.gameObject, type, list, true, includeInactive);
                }
            }
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.engineActive && !mb.destroyed)
                {
                    received |= Messages.Send(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// Only the object's own name is compared here, so a path such as "Parent/Child" finds
        /// nothing unless an object is literally named that; Unity walks the hierarchy for a name
        /// containing '/'.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.AllSceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.AllSceneObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
