// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents and handler interfaces: sends an event to the active, enabled handlers on a GameObject.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (handler, data) => handler.OnPointerClick(ValidateEventData<PointerEventData>(data));

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } =
            (handler, data) => handler.OnPointerEnter(ValidateEventData<PointerEventData>(data));

        public static EventFunction<IDragHandler> dragHandler { get; } =
            (handler, data) => handler.OnDrag(ValidateEventData<PointerEventData>(data));

        public static EventFunction<IEndDragHandler> endDragHandler { get; } =
            (handler, data) => handler.OnEndDrag(ValidateEventData<PointerEventData>(data));

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T typed = data as T;
            if (typed == null)
            {
                throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");
            }
            return typed;
        }

        // Calls functor on every component of target that is a T and, if a Behaviour, active and
        // enabled; true if there was one.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            int handled = 0;
            foreach (Component component in target.transform.GetComponents<Component>())
            {
                if (component is T handler && ShouldSend(component))
                {
                    // An exception from a handler leaves this loop and reaches the caller, so
                    // later handlers on the object are not called. Unity instead catches each
                    // handler's exception, logs it with Debug.LogException and goes on to the next
                    // handler.
                    functor(handler, eventData);
                    handled++;
                }
            }
            return handled > 0;
        }

        // Executes on root or the first parent that handles T; returns that object or null.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // The object itself or its first parent with an active handler of T, else null.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component component in go.transform.GetComponents<Component>())
            {
                if (component is T && ShouldSend(component))
                {
                    return true;
                }
            }
            return false;
        }

        static bool ShouldSend(Component component)
        {
            if (!component)
            {
                return false;
            }
            Behaviour behaviour = component as Behaviour;
            return (object)behaviour == null || behaviour.isActiveAndEnabled;
        }
    }
}
