/*
 * Stores a 5×5 item grid as a serializable list of occupied cells, each with its item and type
 * name. GetContents expands the list to an array indexed [x, y] and restores each item's Type by
 * name. SetContents rebuilds the list from 25 slots in row-major order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable format for containers
/// </summary>
[Serializable]
public class ItemContainer {

    public const int Width = 5;
    public const int Height = 5;
    [SerializeField]
    private List<ItemContainerContent> contents = new List<ItemContainerContent>();

    public Item[,] GetContents() {
        // A null list is replaced with an empty one, which gives an all-null grid.
        if(contents == null) {
            contents = new List<ItemContainerContent>();
        }

        Item[,] results = new Item[Width, Height];
        foreach (ItemContainerContent content in contents) {
            results[content.position.x, content.position.y] = content.item;
            content.item.Type = Services.DataLookup.GetItemType(content.TypeName);
        }
        return results;
    }

    public void SetContents(List<ItemSlot> slots) {
        contents.Clear();
        for (int y = 0; y < Height; y++) {
            for (int x = 0; x < Width; x++) {
                // Slot Width*y + x maps to cell (x, y), so slot 7 is (2, 1).
                ItemSlot slot = slots[Width * y + x];
                if(!slot.IsEmpty()) {
                    contents.Add(new ItemContainerContent() {
                        position = new Vector2Int(x,y),
                        item = slot.Content,
                        TypeName = slot.Content.Type.name
                    });
                }
            }
        }
    }
}

[Serializable]
public class ItemContainerContent {
    public Vector2Int position;
    public Item item;
    public string TypeName;

}
