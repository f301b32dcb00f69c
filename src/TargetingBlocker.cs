/*
 * Registers itself as a blocker on the scene's `PlayerTargeting` while enabled and removes itself
 * when disabled. When no such component exists, it does nothing.
 */
using UnityEngine;

public class TargetingBlocker : MonoBehaviour 
{
    void OnEnable()
    {
        var targeting = FindObjectOfType<PlayerTargeting>();
        if( targeting == null)
        {
            return;
        }

        targeting.AddBlocker(this);
    }

    void OnDisable()
    {
        var targeting = FindObjectOfType<PlayerTargeting>();
        if (targeting == null)
        {
            return;
        }

        targeting.RemoveBlocker(this);
    }
}
