// Stand-in for Unity's player loop and scene (UnityEngine.CoreModule): the host API that builds, steps and clears the scene.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene in static lists and drives it. GameObjects are registered through
    /// RegisterGameObject and components attached by CreateComponent. Refresh moves each component
    /// through Awake, OnEnable and OnDisable and puts enabled ones on the live list. Step plays one
    /// frame over snapshots of that list, so a component enabled mid-frame is picked up at the next
    /// snapshot. Coroutines, Invokes and timed destroys are queued here and checked against
    /// Time.now with a small epsilon. Destroying or cloning walks the whole object tree. Clear
    /// empties every list between runs.
    /// </summary>
    public static class Engine
    {
        struct PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public double at;
        }

        struct PendingDestroy
        {
            public Object target;
            public double at;
        }

        const double Epsilon = 1e-6;
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static List<Action> later = new List<Action>();
        static GameObject prefabHolder;
        static bool anyDestroyed;
        static int frame;

        // Exceptions thrown by scripts during messages (logged and swallowed, as Unity does).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // Holder of prefab templates: inactive, so templates are never found and never awake.
        public static Transform PrefabRoot
        {
            get
            {
                if (prefabHolder == null)
                {
                    prefabHolder = new GameObject("Prefabs");
                    prefabHolder.SetActive(false);
                }
                return prefabHolder.transform;
            }
        }

        // Moves the object under PrefabRoot. Do it before adding components, or Awake runs on the template.
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParent(PrefabRoot, false);
            return go;
        }

        // Makes a ScriptableObject asset as Unity loads one: fields filled first, then Awake and OnEnable.
        public static T CreateAsset<T>(Action<T> fill = null) where T : ScriptableObject
        {
            var asset = (T)ScriptableObject.CreateBlank(typeof(T));
            asset.name = typeof(T).Name;
            fill?.Invoke(asset);
            asset.Load();
            return asset;
        }

        // One frame: Starts, answers queued by Later, Update, coroutines, Invokes, component frames, triggers, LateUpdate,
        // destroys; then time advances.
        public static void Step(float deltaTime = 0.02f)
        {
            // No FixedUpdate message is sent in any frame, unlike Unity, which calls FixedUpdate
            // on its fixed timestep before Update.
            frame++;
            Time.deltaTime = deltaTime;
            RunStarts();
            RunLater();
            foreach (var c in Snapshot())
            {
                if (c is MonoBehaviour mb && mb.started && mb.engineActive)
                {
                    Messages.Call(mb, "Update");
                }
            }
            RunCoroutines();
            RunInvokes();
            foreach (var c in Snapshot())
            {
                if (c.engineActive && !c.destroyed)
                {
                    try
                    {
                        c.EngineFrame();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            // Physics is stepped here, after Update and before LateUpdate, whereas Unity steps
            // physics with FixedUpdate, before Update.
            Physics.UpdateTriggers();
            foreach (var c in Snapshot())
            {
                if (c is MonoBehaviour mb && mb.started && mb.engineActive)
                {
                    Messages.Call(mb, "LateUpdate");
                }
            }
            RunDestroys();
            Time.now += deltaTime;
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            int steps = (int)Math.Ceiling(seconds / deltaTime - Epsilon);
            for (int i = 0; i < steps; i++)
            {
                Step(deltaTime);
            }
        }

        public static void Pause(bool paused)
        {
            foreach (var c in Snapshot())
            {
                if (c is MonoBehaviour mb && mb.engineActive)
                {
                    Messages.Send(mb, "OnApplicationPause", paused);
                }
            }
        }

        public static void Quit()
        {
            foreach (var c in Snapshot())
            {
                if (c is MonoBehaviour mb && mb.engineActive)
                {
                    Messages.Call(mb, "OnApplicationQuit");
                }
            }
        }

        // Destroys every object (OnDisable/OnDestroy sent) and resets Time, Input and Physics; PlayerPrefs only if asked.
        public static void Clear(bool clearPrefs = false)
        {
            foreach (var go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            prefabHolder = null;
            gameObjects.Clear();
            live.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            later.Clear();
            frame = 0;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            if (clearPrefs)
            {
                PlayerPrefs.DeleteAll();
            }
            Exceptions.Clear();
        }

        // Every live GameObject in the scene, active or not; prefab templates excluded.
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in gameObjects)
            {
                if (!go.destroyed && !go.IsPrefab)
                {
                    list.Add(go);
                }
            }
            return list;
        }

        internal static bool IsPrefabHolder(GameObject go)
        {
            return !(prefabHolder is null) && ReferenceEquals(go, prefabHolder);
        }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            foreach (var go in AllSceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            go.components.Add(c);
            if (!(c is Transform))
            {
                Refresh(c);
            }
            return c;
        }

        // AddComponent<RectTransform>() on a plain object: the Transform becomes a RectTransform, as in Unity.
        internal static RectTransform SwapToRectTransform(GameObject go)
        {
            var old = go.transform;
            var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt.Attach(go);
            rt.CopyFrom(old);
            var parent = old.parent;
            if (parent != null)
            {
                int index = old.GetSiblingIndex();
                old.Detach();
                rt.AttachRaw(parent);
                rt.SetSiblingIndex(index);
            }
            foreach (var child in old.children.ToArray())
            {
                child.Detach();
                child.AttachRaw(rt);
            }
            go.components[go.components.IndexOf(old)] = rt;
            go.ReplaceTransform(rt);
            old.MarkDestroyed();
            return rt;
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c is Transform)
            {
                return;
            }
            var go = c.gameObject;
            bool goActive = go.activeInHierarchy && !c.dying;
            if (goActive && !c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour)
                {
                    Messages.Call(c, "Awake");
                }
                if (c.destroyed)
                {
                    return;
                }
                goActive = go.activeInHierarchy && !c.dying;
            }
            bool want = goActive && c.IsEngineEnabled;
            if (want && !c.engineActive)
            {
                c.engineActive = true;
                if (!c.inLive)
                {
                    c.inLive = true;
                    live.Add(c);
                }
                if (c is MonoBehaviour)
                {
                    Messages.Call(c, "OnEnable");
                }
                if (c.engineActive && !c.hookActive)
                {
                    c.hookActive = true;
                    c.OnEngineEnable();
                }
            }
            else if (!want && c.engineActive)
            {
                c.engineActive = false;
                if (c is MonoBehaviour mb)
                {
                    Messages.Call(mb, "OnDisable");
                    // Coroutines stop on every disable, including setting enabled to false. Unity
                    // stops them only when the GameObject is deactivated or the component is
                    // destroyed, not when only the component is disabled.
                    StopCoroutines(mb);
                }
                if (!c.engineActive && c.hookActive)
                {
                    c.hookActive = false;
                    c.OnEngineDisable();
                }
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.building || go.destroyed)
            {
                return;
            }
            foreach (var c in go.components.ToArray())
            {
                Refresh(c);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    RefreshTree(child.gameObject);
                }
            }
        }

        static Component[] Snapshot()
        {
            live.RemoveAll(c =>
            {
                if (c.engineActive && !c.destroyed)
                {
                    return false;
                }
                c.inLive = false;
                return true;
            });
            return live.ToArray();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (var c in Snapshot())
                {
                    if (c is MonoBehaviour mb && !mb.started && mb.engineActive)
                    {
                        mb.started = true;
                        any = true;
                        Messages.Call(mb, "Start");
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        // Runs the coroutine up to its next yield.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = yielded;
                co.waitFrame = frame;
                co.resumeTime = yielded is WaitForSeconds w ? Time.now + w.seconds : 0;
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                // A coroutine whose owner is merely disabled also ends here, where Unity would
                // keep resuming it.
                if (co.owner.destroyed || !co.owner.engineActive)
                {
                    co.done = true;
                    continue;
                }
                bool ready = frame > co.waitFrame;
                if (co.waitingFor is WaitForSeconds)
                {
                    ready &= Time.now + Epsilon >= co.resumeTime;
                }
                else if (co.waitingFor is Coroutine other)
                {
                    ready &= other.done;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        // Runs the action on the next frame, before Update: how an outside service's stand-in answers later.
        internal static void Later(Action action)
        {
            later.Add(action);
        }

        static void RunLater()
        {
            var due = later;
            later = new List<Action>();
            foreach (var action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new PendingInvoke { target = target, method = method, at = Time.now + delay });
        }

        static void RunInvokes()
        {
            var pending = invokes.ToArray();
            invokes.Clear();
            foreach (var inv in pending)
            {
                if (Time.now + Epsilon < inv.at)
                {
                    invokes.Add(inv);
                }
                else if (!inv.target.destroyed && !Messages.Call(inv.target, inv.method))
                {
                    Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj)
            {
                destroys.Add(new PendingDestroy { target = obj, at = Time.now + delay });
            }
        }

        static void RunDestroys()
        {
            var pending = destroys.ToArray();
            destroys.Clear();
            foreach (var d in pending)
            {
                if (Time.now + Epsilon >= d.at)
                {
                    DestroyNow(d.target);
                }
                else
                {
                    destroys.Add(d);
                }
            }
            if (anyDestroyed)
            {
                anyDestroyed = false;
                gameObjects.RemoveAll(go => go.destroyed);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                c.dying = true;
                Refresh(c);
                if (c is MonoBehaviour && c.awoken)
                {
                    Messages.Call(c, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.MarkDestroyed();
            }
            else
            {
                Messages.Call(obj, "OnDisable");
                Messages.Call(obj, "OnDestroy");
                obj.MarkDestroyed();
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var all = new List<GameObject>();
            CollectTree(root, all);
            foreach (var go in all)
            {
                go.dying = true;
            }
            RefreshTree(root);
            foreach (var go in all)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && c.awoken && !c.destroyed)
                    {
                        Messages.Call(c, "OnDestroy");
                    }
                }
            }
            foreach (var go in all)
            {
                foreach (var c in go.components)
                {
                    c.MarkDestroyed();
                }
                go.MarkDestroyed();
            }
            root.transform.Detach();
            anyDestroyed = true;
        }

        static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children)
            {
                CollectTree(child.gameObject, all);
            }
        }

        // Instantiate: a ScriptableObject gives a copy (Awake, OnEnable); a GameObject or Component clones the whole object tree.
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.CreateBlank(so.GetType());
                Serializer.CopyFields(so, copy, null);
                copy.name = so.name + "(Clone)";
                copy.Load();
                return copy;
            }
            var srcRoot = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var built = new List<GameObject>();
            var root = CloneTree(srcRoot, map, built);
            foreach (var pair in map)
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    Serializer.CopyFields(src, pair.Value, map);
                }
            }
            root.name = srcRoot.name + "(Clone)";
            var t = root.transform;
            var src0 = srcRoot.transform;
            if (parent != null)
            {
                t.AttachRaw(parent);
                if (worldStays)
                {
                    t.position = src0.position;
                    t.rotation = src0.rotation;
                }
            }
            else
            {
                t.localPosition = src0.position;
                t.localRotation = src0.rotation;
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            foreach (var go in built)
            {
                go.building = false;
            }
            RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> built)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            built.Add(go);
            go.SetActiveRaw(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            go.hideFlags = src.hideFlags;
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var copy = CreateComponent(go, c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).SetEnabledRaw(b.enabled);
                }
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map, built);
                childCopy.transform.AttachRaw(go.transform);
            }
            return go;
        }
    }
}
