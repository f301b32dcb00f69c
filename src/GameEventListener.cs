/*
 * Binds a GameEvent asset to an inspector-set response, registering while enabled and
 * unregistering when disabled.
 */
using UnityEngine;

public class GameEventListener : MonoBehaviour
{
    [Tooltip("Event to register with.")]
    public GameEvent Event;

    [Tooltip("Response to invoke when Event is raised.")]
    public UnityEventComponent Response;

    /// <summary>
    /// OnEnable also registers, but the Contains check in RegisterListener keeps a single entry.
    /// </summary>
    private void Start()
    {
        if (Event == null) return;
        Event.RegisterListener(this);
    }

    private void OnEnable()
    {
        if (Event == null) return;
        Event.RegisterListener(this);
    }

    private void OnDisable()
    {
        if (Event == null) return;
        Event.UnregisterListener(this);
    }

    public void OnEventRaised(Object target)
    {
        Response.Invoke(target);
    }
}
