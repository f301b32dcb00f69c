/*
 * ScriptableObject asset describing one kind of item: its sprites, tags, stack limit, combat data,
 * crafting recipe, essence value and consume effects. CreateItem makes Item instances of the type,
 * and the tag queries feed slot filters. Interact settles a stack moved from one ItemSlot to
 * another by inserting, merging, swapping or returning it. GetEssenceValue prices the type from
 * its base value plus its recipe's ingredients, recursing through the ingredient types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Game/ItemType")]
public class ItemType : ScriptableObject
{
    [Header("Info")]
    [TextArea]
    public string Description;
    public Sprite Icon;
    public Sprite WorldSprite;

    public List<Sprite> AnimationOverrideSprites;

    
    public int MaxDurability;

    [SerializeField]
    List<ItemTag> tags;

    public int MaxStackSize;
    public int QualityOffset;

    [Header("Combat")]
    public List<CombatStat> Stats;
    public ProjectileInfo Projectile;
    public SkillType CombatSkill;

    // non visible in editor
    [HideInInspector]
    [Tooltip("Both items are removed, new item is added at target location.")]
    public List<Combination> Merge;
    [HideInInspector]
    [Tooltip("Both items stay where they are, new item is added to inventory.")]
    public List<Combination> AddItem;
    [HideInInspector]
    [Tooltip("Tool stays where it is, material is consumed")]
    public List<Modification> ModItem;


    [Header("Crafting")]
    public List<MaterialCost> Crafting2Recipy;
    public int CraftedCount;
    public bool Crafting2NoMinigame;
    public Crafting2BonusCollection BonusCollection;

    public SkillType CraftSkill;
    public int CraftLevel;
    public int CraftExp;
    public string AnalyticsOnCraftId;
    [Header("Economy")]
    public int BaseEssenceValue;
    public bool Unbreakable;

    [Header("Consumption")]
    [Tooltip("Consumable")]
    public List<ConsumeEffect> ConsumeEffects; // null if not consumable
    public ParticleGroup ConsumeParticle;
    public AudioClipGroup ConsumeAudio;

    public bool IsConsumable => ConsumeEffects != null && ConsumeEffects.Count > 0;

    public bool IsEquipment => tags.Contains(ItemTag.Utility)
        || tags.Contains(ItemTag.Weapon)
        || tags.Contains(ItemTag.RangedWeapon)
        || tags.Contains(ItemTag.Helmet)
        || tags.Contains(ItemTag.Body)
        || tags.Contains(ItemTag.Legs)
        || tags.Contains(ItemTag.Pick)
        || tags.Contains(ItemTag.Axe)
        || tags.Contains(ItemTag.Bullets)
        || tags.Contains(ItemTag.Arrows);

    /// <summary>
    /// The first tag counts as the main one; a type with no tags gives ItemTag.None.
    /// </summary>
    public ItemTag MainTag => tags.Count > 0 ? tags[0] : ItemTag.None;

    public Item CreateItem()
    {
        Item item = new Item(this);
        // A CraftedCount of 0 keeps the count set by the Item constructor.
        if(CraftedCount != 0)
        {
            item.Count = CraftedCount;
        }
        return item;
    }

    /// <summary>
    /// Cases are tried in order. Bad input or the same slot cancels without touching either slot,
    /// and a target that rejects the type sends the stack back to its source. If the whole stack
    /// fits, the source is cleared and the target takes it. If at least one fits, the target takes
    /// what it can and the rest returns to the source: moving 5 onto 8 of a maximum of 10 fails the
    /// first check (13 &gt; 10) but passes the second. Otherwise the stacks swap when each slot
    /// accepts the other's type, or the stack goes back.
    /// </summary>
    public void Interact(Item movedItem, ItemSlot source, ItemSlot target)
    {
        if (movedItem == null || source == null || target == null)
        {
            Debug.Log("incorrect input, cancel");
            return;
        }

        if (source == target)
        {
            Debug.Log("same slot, cancel");
            return;
        }

        // Captured before any slot changes, for use in the swap.
        var targetContent = target.Content;

        if (!target.MatchesSlotType(this)) // cant insert, revert
        {
            Debug.Log("cant insert");
            source.DropStack(movedItem);
            return;
        }

        if (target.HasSpaceFor(this, movedItem.Count)) // target free, insert
        {
            Debug.Log("target free, insert");
            source.Clear();
            target.DropStack(movedItem);
        }
        else if (target.HasSpaceFor(this, 1))
        {
            Debug.Log("Has some space, merge");
            var spares = target.DropStack(movedItem);
            Debug.Log($"spares: {spares} count: {spares?.Count}");
            source.DropStack(spares);
        }
        else
        {
            // Reaching this branch means HasSpaceFor(this, 1) was false, so the target holds a
            // non-empty stack and targetContent is non-null.
            Debug.Log($"this type: {this}, target type {target.Content.Type}");
            if (source.MatchesSlotType(targetContent.Type) && target.MatchesSlotType(this))
            {
                Debug.Log("Swapping");
                source.ReplaceStack(targetContent);
                target.ReplaceStack(movedItem);
            }
            else
            {
                Debug.Log("gave up");
                source.DropStack(movedItem);    
            }
        }
    }

    public bool HasTag(ItemTag tag)
    {
        return tags.Contains(tag);
    }

    /// <summary>
    /// The parameter hides the field of the same name, so the loop walks the caller's list and
    /// returns the first tag from it that this type has.
    /// </summary>
    public ItemTag HasTagFrom(List<ItemTag> tags)
    {
        foreach(var tag in tags)
        {
            if (HasTag(tag))
                return tag;
        }
        return ItemTag.None;
    }

    /// <summary>
    /// Returns null for a null list or type, or when no entry pairs with otherItemType.
    /// </summary>
    private Combination GetCombination(List<Combination> list, ItemType otherItemType)
    { 
        if (list == null || otherItemType == null) return null;
        return list.Find((combination) => combination.Other == otherItemType);
    }

    
    private Modification GetModification(List<Modification> list, ItemType otherItemType)
    {
        if (list == null || otherItemType == null) return null;
        return list.Find((modification) => modification.Material == otherItemType);
    }

    public override string ToString()
    {
        return name;
    }

    [Serializable]
    public class MaterialCost
    {
        public int Amount;
        public ItemType ItemType;
        /// <summary>
        /// Without an inventory this shows the amount and the asset name. With one it shows held
        /// over needed: holding 3 of 5 gives 3/5 followed by the type's name.
        /// </summary>
        public override string ToString()
        {
            if (Services.Inventory == null)
            {
                return $"{Amount}x {ItemType.name}";
            }
            int available = Services.Inventory.GetCount(ItemType);
            return $"{available}/{Amount} {ItemType}";
        }
        public int GetAvailableCount()
        {
            if(Services.Inventory == null)
            {
                return 0;
            }
            return Services.Inventory.GetCount(ItemType);
        }
        public bool PlayerHasEnough()
        {
            // With no inventory the available count is 0, so this is false unless Amount is 0 or
            // less.
            return GetAvailableCount() >= Amount;   
        }
    }

    /// <summary>
    /// depth bounds the recursion: at 0 or below the value is 0, and each ingredient is priced at
    /// depth - 1. The sum is split across CraftedCount (at least 1) and rounded up. Take base 2, a
    /// recipe of 3 of an ingredient worth 5, and CraftedCount 2: depth 2 gives ceil(17 / 2) = 9. At
    /// depth 1 the ingredient counts as 0 and the result is 1. Crafting2Recipy must be non-null.
    /// </summary>
    public int GetEssenceValue(int depth)
    {
        if (depth <= 0)
            return 0;
        int essence = BaseEssenceValue; 

        foreach(var cost in Crafting2Recipy)
        {
            if(cost == null || cost.ItemType == null)
                continue;
            essence += cost.ItemType.GetEssenceValue(depth - 1) * cost.Amount;
        }
        return (int)Mathf.Ceil((float)essence / Mathf.Max(CraftedCount,1));
    }
}

[Serializable]
public class Combination
{
    public ItemType Other;
    public ItemType Result;
}

[Serializable]
public class Modification
{
    public ItemType Tool;
    public ItemType Material;
    public ItemType Result;
}
