/*
 * Publishes itself as `Services.DataLookup` in `Awake` and builds string-keyed dictionaries from
 * the serialized pair lists. The getters then return the item or skill type stored under a key, or
 * null when the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataTypeLookup : MonoBehaviour
{
    public List<ItemTypePair> serializedItems;
    public List<SkillTypePair> serializedSkills;

    Dictionary<string, ItemType> runtimeItems;
    Dictionary<string, SkillType> runtimeSkills;

    private void Awake()
    {
        Services.DataLookup = this;

        runtimeItems = new Dictionary<string, ItemType>();
        foreach (var entry in serializedItems)
        {
            // `Dictionary.Add` throws on a duplicate key, so two entries with the same `Key` stop
            // `Awake` before the skills table is built.
            runtimeItems.Add(entry.Key, entry.Value);
        }

        runtimeSkills = new Dictionary<string, SkillType>();
        foreach (var entry in serializedSkills)
        {
            runtimeSkills.Add(entry.Key, entry.Value);
        }

    }

    public ItemType GetItemType(string type)
    {
        ItemType value;
        bool found = runtimeItems.TryGetValue(type, out value);
        // An unknown key yields null rather than an exception; a null key still throws from
        // `TryGetValue`.
        return found ? value : null;
    }

    public SkillType GetSkillType (string type)
    {
        SkillType value;
        bool found = runtimeSkills.TryGetValue(type, out value);
        return found ? value : null;
    }
}
