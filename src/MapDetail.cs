/*
 * In the editor, a selected map detail reparents itself under the detail chunk covering its
 * position, finding the MapLoader once and caching it.
 */
using UnityEngine;

public class MapDetail : MonoBehaviour
{
    protected MapLoader map;

    protected virtual void OnDrawGizmosSelected()
    {
        if (map == null)
        {
            map = FindObjectOfType<MapLoader>();
        }
        transform.parent = map.GetDetailChunk(transform.position).transform;
    }
}
