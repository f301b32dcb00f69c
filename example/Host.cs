// The host's input: hands taps, clicks and drags to the scene as the engine's input would, and reads the UI.
using System.Collections.Generic;
using System.Globalization;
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
        Engine.Step();
        return true;
    }

    /// <summary>
    /// Drags the item of one slot onto another within one touch.
    /// </summary>
    public static bool Drag(string from, string to)
    {
        var source = Find(from);
        if (source == null)
        {
            return false;
        }
        Input.touchCount = 1;
        source.GetComponent<IDragHandler>()?.OnDrag(Pointer(source));
        // Looked up once the drag has started: dragging gear opens the equipment panel with its slots.
        var target = Find(to);
        var dragging = Object.FindObjectOfType<ItemDraggingHandler>();
        if (dragging != null)
        {
            var eventData = Pointer(target ?? source);
            if (target != null)
            {
                dragging.OnDrag(eventData);
            }
            dragging.OnEndDrag(eventData);
        }
        Input.touchCount = 0;
        Engine.Step();
        return dragging != null && target != null;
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
    /// What the screen shows of the active object NAME and of each active object under it, a line
    /// each, indented by depth; null when there is no such object.
    /// </summary>
    public static List<string> Show(string name)
    {
        var root = Find(name);
        return root == null ? null : InOrder(root.transform).Select(t =>
        {
            var depth = 0;
            for (var up = t; up != root.transform; up = up.parent)
            {
                depth++;
            }
            return new string(' ', 2 * depth) + $"{t.name}: {string.Join(", ", Looks(t))}".TrimEnd();
        }).ToList();
    }

    // Its text, sprite, colour when not white, fill, slider value, mirroring, "off" when not interactable, world position.
    private static IEnumerable<string> Looks(Transform transform)
    {
        foreach (var component in transform.GetComponents<Component>())
        {
            if (component is Behaviour behaviour && !behaviour.enabled)
            {
                continue;
            }
            switch (component)
            {
                case Text text:
                    yield return $"\"{text.text}\"";
                    break;
                case Image image:
                    yield return $"sprite {SpriteName(image.overrideSprite)}";
                    if (image.fillAmount < 1f)
                    {
                        yield return "fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    break;
                case SpriteRenderer renderer:
                    yield return $"sprite {SpriteName(renderer.sprite)}";
                    break;
                case Slider slider:
                    yield return "value " + slider.value.ToString("0.00", CultureInfo.InvariantCulture);
                    break;
            }
            if (component is Graphic graphic && graphic.color != Color.white)
            {
                yield return $"colour {graphic.color}";
            }
            if (component is Selectable selectable && !selectable.interactable)
            {
                yield return "off";
            }
        }
        if (transform.localScale.x < 0f)
        {
            yield return "mirrored";
        }
        if (!(transform is RectTransform))
        {
            yield return $"at {transform.position}";
        }
    }

    private static string SpriteName(Sprite sprite)
    {
        return sprite != null ? sprite.name : "none";
    }

    /// <summary>
    /// The active object with that name, or whose path ends with it ("Parent/Child"), the first in
    /// scene order; "NAME#N" is the Nth of them, counted from 1.
    /// </summary>
    public static GameObject Find(string name)
    {
        var nth = 1;
        var mark = name.LastIndexOf('#');
        if (mark > 0 && int.TryParse(name.Substring(mark + 1), out var number))
        {
            nth = number;
            name = name.Substring(0, mark);
        }
        var parts = name.Split('/');
        var roots = Object.FindObjectsOfType<Transform>().Where(transform => transform.parent == null);
        foreach (var transform in roots.SelectMany(InOrder))
        {
            var current = transform;
            var matches = true;
            for (int i = parts.Length - 1; i >= 0 && matches; i--)
            {
                matches = current != null && current.name == parts[i];
                current = current?.parent;
            }
            if (matches && --nth == 0)
            {
                return transform.gameObject;
            }
        }
        return null;
    }

    // Scene order: an active object, then the active objects under it by sibling order, as the screen lays them out.
    private static IEnumerable<Transform> InOrder(Transform transform)
    {
        yield return transform;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                foreach (var under in InOrder(child))
                {
                    yield return under;
                }
            }
        }
    }

    private static PointerEventData Pointer(GameObject target)
    {
        var rect = (target.transform as RectTransform)?.screenRect ?? default;
        var position = rect.center;
        Input.mousePosition = position;
        return new PointerEventData(EventSystem.current) { position = position, button = PointerEventData.InputButton.Left };
    }
}
