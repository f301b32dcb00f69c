/*
 * Groups a chunk's map details under one object that is shown or hidden as a unit. It hands out
 * ids built from its name and a counter, and finds a detail by id among its active descendants,
 * returning the first match or null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DetailChunkLoader : MonoBehaviour
{
    public uint NextId = 0;

    public string GetUniqueId()
    {
        return $"{name} {NextId++}";
    }

    public void Load() {
        gameObject.SetActive(true);
    }
    public void Unload() {
        gameObject.SetActive(false);
    }

    public GameObject GetById(string Id)
    {
        var details = GetComponentsInChildren<IdentifiedMapDetail>();
        foreach (var detail in details)
        {
            if (detail.DetailId.Equals(Id))
            {
                return detail.gameObject;
            }
        }
        return null;
    }
}
