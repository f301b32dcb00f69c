/*
 * Trigger volume that pushes a world state when any collider enters and pops one when any collider
 * leaves. The state carries its fog colour and, when setLandscapeColor is set, its landscape
 * colour.
 */
using UnityEngine;

public class EffectRegion : MonoBehaviour
{
    public Color fogColor;
    public bool setLandscapeColor;
    public Color landscapeColor;

    void OnTriggerEnter(Collider other)
    {
        Color? landscape = null;
        if(setLandscapeColor)
        {
            landscape = landscapeColor;
        }
        Services.WorldManager.PushWorld(new WorldData(fogColor, landscape));
    }

    void OnTriggerExit(Collider other)
    {
        Services.WorldManager.PopWorld();
    }
}
