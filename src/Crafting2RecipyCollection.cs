/*
 * Asset listing the items a station can craft; its name titles the panel.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Crafting2RecipyCollection")]
public class Crafting2RecipyCollection : ScriptableObject {
    public List<ItemType> Items;
}
