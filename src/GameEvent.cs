/*
 * A ScriptableObject event channel: listeners register themselves, and Raise passes one Object to
 * each registered listener.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/GameEvent")]
public class GameEvent : ScriptableObject
{
    public void Raise(Object target)
    {
        // Iterates from the end so a listener that unregisters itself during its response does not
        // shift the entries still to be called.
        for (int i = eventListeners.Count - 1; i >= 0; i--)
        {
            eventListeners[i].OnEventRaised(target);
        }
    }

    private readonly List<GameEventListener> eventListeners = new List<GameEventListener>();

    public void RegisterListener(GameEventListener listener)
    {
        if (!eventListeners.Contains(listener))
        {
            eventListeners.Add(listener);
        }
    }

    public void UnregisterListener(GameEventListener listener)
    {
        if (eventListeners.Contains(listener))
        {
            eventListeners.Remove(listener);
        }
    }
}

/// <summary>
/// A concrete serializable subclass so Unity can show a UnityEvent&lt;Object&gt; in the inspector.
/// </summary>
[System.Serializable]
public class UnityEventComponent : UnityEngine.Events.UnityEvent<Object>{}
