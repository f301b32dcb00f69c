/*
 * Represents one stack of an item type, with a count, a durability and extra stat bonuses. It
 * offers stacking, removal, durability wear, copying, and quality and essence calculations. The
 * `Update` event tells listeners when `RemoveOne` or `ReduceDurability` changes the item; other
 * changes raise nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Item
{
    public ItemType Type;
    public int MaxDurability;
    public int CurrentDurability;
    public int Count;
    public List<CombatStat> Bonuses;

    private Item() { }
    public Item(ItemType itemType)
    {
        Type = itemType;
        // Durability starts full, taken from the type.
        CurrentDurability = itemType.MaxDurability;
        MaxDurability = itemType.MaxDurability;
        Count = 1;
    }

    public event Action Update;

    /// <summary>
    /// Returns a new list with the item's own bonuses first, then the type's stats; a missing part
    /// is skipped.
    /// </summary>
    public List<CombatStat> GetStats()
    {
        var list = new List<CombatStat>();
        if( Bonuses != null )
        {
            list.AddRange(Bonuses);
        }

        if( Type?.Stats != null)
        {
            list.AddRange(Type.Stats);
        }

        return list;
    }

    public bool IsEmpty()
    {
        return Count == 0;
    }

    public void RemoveOne()
    {
        Count--;
        if( Update == null)
        {
            return;
        }

        Update();
    }

    /// <summary>
    /// Returns the shortfall: with Count 3 and amount 5, Count becomes 0 and 2 is returned.
    /// </summary>
    public int RemoveCount(int amount)
    {
        if (Count < amount)
        {
            int ret = amount - Count;
            Count = 0;
            return ret;
        }
        else
        {
            Count -= amount;
            return 0;
        }
    }

    /// <summary>
    /// Merges `other` into this stack up to `MaxStackSize` and leaves the overflow in `other`. For
    /// example, 8 plus 5 with a maximum of 10 gives 10, with 3 left in `other`. A different type
    /// changes nothing.
    /// </summary>
    public void TryInsertFrom(ref Item other)
    {
        if (other.Type != Type)
            return;

        Count += other.Count;
        other.Count = 0;
        if (Count >= Type.MaxStackSize)
        {
            other.Count = Count - Type.MaxStackSize;
            Count = Type.MaxStackSize;
        }
    }

    public void Interact(ItemSlot sourceSlot, ItemSlot targetedSlot)
    {
        Type.Interact(this, sourceSlot, targetedSlot);
    }

    /// <summary>
    /// Creates an empty `Bonuses` list when it is missing, so a null list counts as zero bonuses.
    /// Quality is the bonus count plus the type's offset.
    /// </summary>
    public int GetQuality()
    {
        if (Bonuses == null)
        {
            Bonuses = new List<CombatStat>();
        }

        if( Type == null )
        {
            return 0;
        }

        return Bonuses.Count + Type.QualityOffset;
    }

    /// <summary>
    /// Reduce the durability by the selected amt
    /// </summary>
    /// <param name="amount"></param>
    /// <returns>true if the object would be dropped from the durability</returns>
    public bool ReduceDurability(int amount)
    {
        // An item whose durability is already used up reports "dropped" without changing again.
        if( CurrentDurability <= 0 )
        {
            return true;
        }
        CurrentDurability -= amount;
        if( CurrentDurability <= 0)
        {
            // A broken item empties its stack so that `IsEmpty` reports true.
            Count = 0;
            if( Update == null)
            {
                return true;
            }

            Update();
            return true;
        }

        return false;
    }
    
    public Item Copy()
    {
        var copy = new Item(Type)
        {
            MaxDurability = MaxDurability,
            CurrentDurability = CurrentDurability,
            Count = Count
        };

        // Bonuses are rebuilt field by field so the copy owns its own `CombatStat` objects; `Type`
        // stays shared.
        copy.Bonuses = new List<CombatStat>();
        for( int i = 0; Bonuses != null && i < Bonuses.Count; i++ )
        {
            var stat = new CombatStat
            {
                AddedValue = Bonuses[i].AddedValue,
                IncreasedValue = Bonuses[i].IncreasedValue,
                Icon = Bonuses[i].Icon,
                Type = Bonuses[i].Type
            };

            copy.Bonuses.Add(stat);
        }

        return copy;
    }

    public bool HasTag(ItemTag tag)
    {
        return Type != null && Type.HasTag(tag);
    }

    public int GetEssenceValue()
    {
        return GetEssenceValue(Count);
    }

    public int GetEssenceValue(int countOverride)
    {
        // Integer maths scales the value by the durability fraction. For example, a per-item value
        // of 20 and a count of 3 at 5/10 durability gives 60 * 5 / 10 = 30. A `MaxDurability` of 0
        // skips the scaling and so avoids dividing by zero.
        int essenceValue = Type.GetEssenceValue(10) * countOverride;
        if( MaxDurability == 0 )
        {
            return essenceValue;
        }

        return essenceValue * CurrentDurability / MaxDurability;
    }
}
