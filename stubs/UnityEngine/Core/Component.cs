// Stand-in for Unity's UnityEngine.Component (UnityEngine.CoreModule): a part of a GameObject, with lookup helpers and engine hooks.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Component passes its name, tag and lookups to the owning GameObject. It holds the flags that
    /// Engine.Refresh reads and sets to track Awake, enabling, Start and destruction. Behaviour
    /// adds an enabled switch: a change calls Engine.Refresh. MonoBehaviour hands its coroutines
    /// and Invokes to Engine.
    /// </summary>
    public class Component : Object
    {
        GameObject owner;
        internal bool awoken;
        internal bool engineActive;
        internal bool hookActive;
        internal bool started;
        internal bool dying;
        internal bool inLive;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        internal void Attach(GameObject go)
        {
            owner = go;
        }

        internal override string GetName()
        {
            return owner != null ? owner.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (owner != null)
            {
                owner.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        /// <summary>
        /// Compares the strings only, unlike Unity, which also reports an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string value)
        {
            return owner.tag == value;
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            owner.SendMessage(methodName, value, options);
        }

        // Whether the component's own switch is on (Behaviour.enabled). A stand-in with its own
        // enabled flag overrides this and calls RefreshEngineState() when the flag changes.
        internal virtual bool IsEngineEnabled
        {
            get { return true; }
        }

        internal void RefreshEngineState()
        {
            Engine.Refresh(this);
        }

        // Called when the component becomes active and enabled in the scene (after Awake/OnEnable).
        protected internal virtual void OnEngineEnable()
        {
        }

        // Called when the component stops being active and enabled (after OnDisable).
        protected internal virtual void OnEngineDisable()
        {
        }

        // Called once a frame while active and enabled, after Update, coroutines and Invokes.
        internal virtual void EngineFrame()
        {
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                Engine.Refresh(this);
            }
        }

        internal void SetEnabledRaw(bool value)
        {
            isEnabled = value;
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && !destroyed && gameObject.activeInHierarchy; }
        }

        internal override bool IsEngineEnabled
        {
            get { return isEnabled; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
