/*
 * Keeps a grid of item slots built from a prefab on Awake and registers it as the shared inventory
 * service. Adding an item first tops up slots already holding that type, then fills any slot with
 * room, and drops whatever still doesn't fit as a pickup at the player's position. Saving records
 * each non-empty slot by grid position and type name, and loading clears the grid and refills
 * those positions. Cost removal and the death drop walk the same grid, draining matching or random
 * slots.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Inventory : MonoBehaviour
{

    #region fields
    #region settings
    [Header("Settings")]
    public RectOffset Padding;
    public Vector2Int GridSize;
    public Vector2Int Spacing;
    #endregion
    #region references
    [Header("References")]
    [SerializeField]
    private RectTransform SlotPrefab;
    [SerializeField]
    private RectTransform TabSelectionPanel;
    [SerializeField]
    private ItemPickup pickupPrefab;

    #endregion
    private ItemSlot[,] itemSlots;
    #endregion
    #region methods
    private void Awake()
    {
        CreateLayout();
        Services.Inventory = this;
    }

    private void CreateLayout()
    {
        itemSlots = new ItemSlot[GridSize.x, GridSize.y];

        // Slots are instantiated row by row, so child order under this transform follows reading
        // order, and each slot is named by its x, y position.
        for (int y = 0; y < GridSize.y; y++)
        {
            for (int x = 0; x < GridSize.x; x++)
            {
                var newSlot = Instantiate(SlotPrefab, transform, false);
                newSlot.name = string.Format("{0}, {1}", x, y);
                itemSlots[x, y] = newSlot.GetComponent<ItemSlot>();
            }
        }
    }

    public void AddNewItem(Object obj)
    {
        var type = obj as ItemType;
        // Anything that isn't an ItemType gives a null item, which AddItem ignores.
        Item newItem = obj is ItemType ? type.CreateItem() : null;
        AddItem(newItem);
    }

    public ItemSlot AddItem(Item item)
    {
        if (item == null)
        {
            return null;
        }

        ItemSlot slot = null;
        // The first pass scans row by row and only stacks onto slots already holding this item's
        // type with room for at least one more.
        for (int y = 0; y < itemSlots.GetLength(1); y++)
        {
            for (int x = 0; x < itemSlots.GetLength(0); x++)
            {
                var itemSlot = itemSlots[x, y];
                if(itemSlot.Content?.Type == item.Type && itemSlot.HasSpaceFor(item.Type, 1))
                {
                    if(slot == null)
                    {
                        // The first slot touched is what the method returns, even if later slots
                        // take the rest.
                        slot = itemSlot;
                    }

                    Item remaining = itemSlot.Add(item);
                    if(remaining == null)
                    {
                        return slot;
                    }
                }
            }
        }
        for (int y = 0; y < itemSlots.GetLength(1); y++)
        {
            for (int x = 0; x < itemSlots.GetLength(0); x++)
            {
                var itemSlot = itemSlots[x, y];
                // Empty slots are always tried, and non-empty slots without room are skipped.
                if (!itemSlot.HasSpaceFor(item.Type, 1) && itemSlot.Content != null)
                {
                    continue;
                }

                if (slot == null)
                {
                    slot = itemSlot;
                }
                Item remaining = itemSlot.Add(item);
                if (remaining == null)
                {
                    return slot;
                }
            }
        }

        //didn't have space, try drop it on ground
        var player = FindObjectOfType<Player>();
        // With no Player in the scene, the item is not dropped and null is returned.
        if(player == null)
        {
            return null;
        }
        player.WriteLine("My inventory is full!");
        var newPickup = Instantiate(pickupPrefab, player.transform.position, Quaternion.identity);
        newPickup.items = item;
        // Returns the first slot that took part of the item, or null when nothing was stored
        // before the drop.
        return slot;
    }

    public bool HasSpace(ItemType type)
    {
        // True when any slot is empty or can take one more of this type.
        return itemSlots.Cast<ItemSlot>().Any(itemSlot => (itemSlot.Content == null) || itemSlot.HasSpaceFor(type, itemCount: 1));
    }
    public bool HasSpace(Item item)
    {
        // Checks the whole stack against one slot at a time, so an item that would only fit when
        // split over several partial stacks counts as no space unless some slot is empty.
        return itemSlots.Cast<ItemSlot>().Any(itemSlot => (itemSlot.Content == null) || itemSlot.HasSpaceFor(item.Type, item.Count));
    }

    public List<InventoryContent> GetSaveData()
    {
        var result = new List<InventoryContent>();
        for (int x = 0; x < itemSlots.GetLength(0); x++)
        {
            for (int y = 0; y < itemSlots.GetLength(1); y++)
            {
                if (itemSlots[x, y].IsEmpty())
                {
                    continue;
                }

                // Each entry keeps the type's asset name because Load rebuilds the item's Type
                // reference from that name through DataLookup.
                result.Add(new InventoryContent()
                {
                    position = new Vector2Int(x, y),
                    item = itemSlots[x, y].Content,
                    TypeName = itemSlots[x, y].Type.name
                });
            }
        }
        return result;
    }

    public void Load(List<InventoryContent> contents)
    {
        if (contents == null)
        {
            return;
        }

        // Every slot is emptied first, so slots absent from the save end up empty.
        foreach (ItemSlot slot in itemSlots)
        {
            slot.SilentClear();
        }

        foreach (InventoryContent content in contents)
        {
            // Entries outside the current grid, such as those from a save made with a larger
            // GridSize, are skipped.
            if (!content.position.IsInBounds(itemSlots))
            {
                continue;
            }

            // The type must be resolved before filling the slot, since the saved data carries only
            // its name.
            content.item.Type = Services.DataLookup.GetItemType(content.TypeName);

            itemSlots[content.position.x, content.position.y].SilentFill(content.item);
        }
    }

    [ContextMenu("Clear")]
    public void Clear()
    {
        foreach (ItemSlot slot in itemSlots)
        {
            slot.SilentClear();
        }
    }

    public int GetCount(ItemType itemType)
    {
        int count = 0;
        for(int x = 0; x <itemSlots.GetLength(0); x++)
        {
            for(int y = 0; y < itemSlots.GetLength(1); y++)
            {
                var curSlot = itemSlots[x, y];
                if(curSlot.Type == itemType)
                {
                    count += curSlot.Content.Count;
                }
            }
        }

        return count;
    }

    public void Remove(ItemType.MaterialCost cost, int multiplier)
    {
        if(cost == null)
        {
            return;
        }

        // The total to take is the per-unit cost times the multiplier: Amount 3 with multiplier 4
        // means 12. Slots are scanned column by column.
        int rest = cost.Amount * multiplier;
        for (int x = 0; x <itemSlots.GetLength(0); x++)
        {
            for(int y = 0; y < itemSlots.GetLength(1); y++)
            {
                var curSlot = itemSlots[x, y];
                if(curSlot.Type == cost.ItemType)
                {
                    // RemoveCount returns how many are still owed after this slot, so rest shrinks
                    // until it reaches zero and the loop stops.
                    rest = curSlot.RemoveCount(rest);
                    if(rest == 0)
                    {
                        return;
                    }
                }
            }
        }
    }

    public void Remove(QuestItems cost)
    {
        if (cost == null)
        {
            return;
        }

        int rest = cost.amount;
        for (int x = 0; x < itemSlots.GetLength(0); x++)
        {
            for (int y = 0; y < itemSlots.GetLength(1); y++)
            {
                var curSlot = itemSlots[x, y];
                if (curSlot.Type == cost.Type)
                {
                    rest = curSlot.RemoveCount(rest);
                    if (rest == 0)
                    {
                        return;
                    }
                }
            }
        }
    }

    public void DropRandomItems(float ratio, Vector3 pos)
    {
        var itemsToDrop = new List<Item>();
        int total = 0;
        for (int x = 0; x < itemSlots.GetLength(0); x++)
        {
            for (int y = 0; y < itemSlots.GetLength(1); y++)
            {
                var curSlot = itemSlots[x, y];
                if(curSlot.IsEmpty())
                {
                    continue;
                }

                itemsToDrop.Add(curSlot.Content);
                total += curSlot.Content.Count;
            }
        }

        // The share is truncated: 35 units at ratio 0.1 gives 3.5, so 3 pickups.
        int numToDrop = (int)(total * ratio);
        for(int i = 0; i < numToDrop; i++)
        {
            var randomItem = itemsToDrop.GetRandom();
            // A pick whose stack is empty doesn't count, and i-- repeats that draw so only real
            // drops count toward numToDrop.
            if(randomItem == null || randomItem.Count <= 0)
            {
                i--;
                continue;
            }
            else
            {
                var newPickup = Instantiate(pickupPrefab, pos, Quaternion.identity);
                newPickup.items = randomItem.Copy();
                // Each pickup carries a copy limited to one unit, while RemoveOne takes that unit
                // from the chosen stack.
                newPickup.items.Count = 1;
                randomItem.RemoveOne();
            }
        }
    }
    #endregion

}

/// <summary>
/// One saved slot holds its grid position, the item data, and the type name used to look the type
/// up again on load.
/// </summary>
[System.Serializable]
public class InventoryContent
{
    public Vector2Int position;
    public Item item;
    public string TypeName;
}
