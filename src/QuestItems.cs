/*
 * A required or rewarded item type and amount. Done adds matching items in the inventory to those
 * in the equipment and treats a missing service as zero.
 */
using System;

[Serializable]
public class QuestItems
{
    public ItemType Type;
    public int amount;

    public bool Done()
    {
        var count = Services.Inventory == null ? 0 : Services.Inventory.GetCount(Type);
        var equipCount = Services.Equipment == null ? 0 : Services.Equipment.GetCount(Type);

        return count + equipCount >= amount;
    }
}
