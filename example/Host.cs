// The host's input: hands taps, clicks and drags to the scene as the engine's input would, and reads the UI.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    public static void Wait(float seconds)
    {
        Engine.Run(seconds);
    }

    /// <summary>
    /// Holds the pointer down for two frames at a screen point, as a finger's tap spans frames.
    /// </summary>
    public static void TapScreen(Vector3 screenPoint)
    {
        Input.mousePosition = screenPoint;
        Input.SetMouseButton(0, true);
        Engine.Step();
        Engine.Step();
        Input.SetMouseButton(0, false);
    }

    public static bool Tap(string name)
    {
        var target = Find(name);
        if (target == null)
        {
            return false;
        }
        TapScreen(Camera.main.WorldToScreenPoint(target.transform.position));
        return true;
    }

    public static void TapGround(float x, float z)
    {
        TapScreen(Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z)));
    }

    /// <summary>
    /// Presses a button, or clicks a UI object that takes clicks.
    /// </summary>
    public static bool Click(string name)
    {
        var target = Find(name);
        var handler = target?.GetComponent<IPointerClickHandler>();
        if (handler == null)
        {
            return false;
        }
        handler.OnPointerClick(Pointer(target));
        return true;
    }

    /// <summary>
    /// Drags the item of one slot onto another within one touch.
    /// </summary>
    public static bool Drag(string from, string to)
    {
        var source = Find(from);
        var target = Find(to);
        if (source == null || target == null)
        {
            return false;
        }
        Input.touchCount = 1;
        source.GetComponent<IDragHandler>()?.OnDrag(Pointer(source));
        var dragging = Object.FindObjectOfType<ItemDraggingHandler>();
        if (dragging != null)
        {
            var eventData = Pointer(target);
            dragging.OnDrag(eventData);
            dragging.OnEndDrag(eventData);
        }
        Input.touchCount = 0;
        Engine.Step();
        return dragging != null;
    }

    /// <summary>
    /// The name and text of every active Text, in scene order.
    /// </summary>
    public static List<string> Show()
    {
        return Object.FindObjectsOfType<Text>()
            .Where(text => text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text))
            .Select(text => $"{text.name}: {text.text}")
            .ToList();
    }

    /// <summary>
    /// The active object with that name, or whose path ends with it ("Parent/Child").
    /// </summary>
    public static GameObject Find(string name)
    {
        var parts = name.Split('/');
        foreach (var transform in Object.FindObjectsOfType<Transform>())
        {
            var current = transform;
            var matches = true;
            for (int i = parts.Length - 1; i >= 0 && matches; i--)
            {
                matches = current != null && current.name == parts[i];
                current = current?.parent;
            }
            if (matches)
            {
                return transform.gameObject;
            }
        }
        return null;
    }

    private static PointerEventData Pointer(GameObject target)
    {
        var rect = (target.transform as RectTransform)?.screenRect ?? default;
        var position = rect.center;
        Input.mousePosition = position;
        return new PointerEventData(EventSystem.current) { position = position, button = PointerEventData.InputButton.Left };
    }
}
