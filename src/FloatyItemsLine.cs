/*
 * Adds one prefab instance per quest item under this transform, labelled like x3 followed by the
 * type, with the type's icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatyItemsLine : MonoBehaviour {
    public GameObject ItemPrefab;
    public void Populate(List<QuestItems> items) {
        foreach (QuestItems q in items) {
            GameObject instance = Instantiate(ItemPrefab, transform);
            instance.GetComponentInChildren<Text>().text = $"x{q.amount} {q.Type}";
            instance.GetComponentInChildren<Image>().sprite = q.Type.Icon;
        }
    }
}
