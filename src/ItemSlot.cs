/*
 * UI slot holding at most one Item stack. It draws the stack's icon, count, durability bar and
 * quality material, and redraws whenever the held Item raises its Update event. The slot stays
 * subscribed only to the Item it holds, so each replacement calls RemoveListener first and
 * AddListener after. MatchesSlotType filters accepted types by tags. Clear, PickUpStack,
 * DropStack, ReplaceStack, and Add when it stores or merges, raise ContentUpdate; the silent
 * methods, RemoveOneItem, RemoveCount, Consume and EmptyToInventory do not. Dragging or clicking a
 * non-empty slot raises a GameEvent carrying the slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Events;

[Serializable]
public class SlotOverrideSprite
{
    public ItemTag Tag;
    public Sprite Sprite;
}

public class ItemSlot : MonoBehaviour, IDragHandler, IPointerClickHandler
{
    const string DestroyedItemsEventId = "YOUR_DESTROYED_ITEMS_EVENT_ID";

    [Header("Accepts")]
    [Tooltip("Accepts when item has one of these tags")] public List<ItemTag> AnyTag;
    [Tooltip("Item must have all the tags")] public List<ItemTag> Tags;
    [Tooltip("Item must not have these tags")] public List<ItemTag> ExcludeTags;
    [Tooltip("Reject dragging items into this slot")] public bool RejectDrops;

    [Header("References")]
    [SerializeField]
    Image itemImage;
    [SerializeField]
    Image focusImage;
    [SerializeField]
    Text counter;
    [SerializeField]
    Image DurabilityBack;
    [SerializeField]
    Image DurabilityFront;

    [Header("Event Sources")]
    [SerializeField]
    GameEvent ItemDragStarted;
    [SerializeField]
    GameEvent ContentUpdate;
    [SerializeField]
    GameEvent OpenItemDetails;

    [Header("Graphics")]
    [SerializeField]
    List<Material> QualityMaterials;
    [SerializeField]
    List<SlotOverrideSprite> SpriteOverrides;

    [Header("Audio")]
    public AudioClipGroup PickupSound;
    public AudioClipGroup DropSound;
    

    Item content;
    public Item Content => content;
    public ItemType Type => content == null ? null : content.Type;

    void OnEnable()
    {
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        // A stack whose count reached zero is dropped from the slot here. Paths that only
        // decrement, such as RemoveOneItem and Consume, therefore still end with an empty slot,
        // and the recursive call draws that empty state.
        if (content?.Count == 0)
        {
            RemoveListener();
            content = null;
            UpdateDisplay();
        }

        if (content == null)
        {
            counter.enabled = false;
            itemImage.enabled = false;
            DurabilityBack.gameObject.SetActive(false);
        }
        else
        {
            // A quality above the range clamps to QualityMaterials.Count and fails the check
            // below, so the current material stays. With 3 materials, quality 5 leaves it
            // unchanged, while quality -1 clamps to 0 and uses the first material.
            int quality = Mathf.Clamp(content.GetQuality(), 0, QualityMaterials.Count);
            if (quality < QualityMaterials.Count && quality >= 0)
            {
                itemImage.material = QualityMaterials[quality];
            }

            itemImage.sprite = content.Type?.Icon;
            itemImage.enabled = !content.IsEmpty();
            counter.text = content.Count.ToString();
            counter.enabled = content.Count > 1;

            // Durability
            bool showDurability = content.MaxDurability > 0;
            DurabilityBack.gameObject.SetActive(showDurability);
            if (showDurability)
            {
                // Fill ratio, e.g. 30 of 120 durability gives 0.25.
                DurabilityFront.fillAmount = content.CurrentDurability / (float)content.MaxDurability;
            }
        }
    }

    public void SetFocus(ItemType itemType)
    {
        focusImage.enabled = MatchesSlotType(itemType);
    }

    public void RemoveFocus()
    {
        focusImage.enabled = false;
    }

    /// <summary>
    /// Checks run in order. RejectDrops or a null type refuses. A match on any AnyTag entry accepts
    /// at once and skips Tags and ExcludeTags. After that, every Tags entry is required and no
    /// ExcludeTags entry may be present. With all lists empty, any non-null type is accepted.
    /// </summary>
    public virtual bool MatchesSlotType(ItemType itemType)
    {
        if (RejectDrops)
            return false; 

        if (itemType == null)
            return false;

        foreach (var tag in AnyTag)
        {
            if (itemType.HasTag(tag))
                return true;
        }
        
        foreach (var tag in Tags)
        {
            if (!itemType.HasTag(tag))
                return false;
        }
        
        foreach (var tag in ExcludeTags)
        {
            if (itemType.HasTag(tag))
                return false;   
        }

        return true;
    }

    /// <summary>
    /// Ignores MatchesSlotType. An empty slot has room for any type; otherwise the type must match
    /// and the total may not exceed MaxStackSize. Holding 8 with a maximum of 10, 2 more fit and 3
    /// do not.
    /// </summary>
    public bool HasSpaceFor(ItemType itemType, int itemCount = 1)
    {
        if (content==null || content.IsEmpty())
            return true;

        if (itemType != content.Type)
            return false;

        if (content.Count + itemCount > content.Type.MaxStackSize)
            return false;

        return true;
    }

    public void SilentClear()
    {
        RemoveListener();
        content = null;
        UpdateDisplay();
    }

    /// <summary>
    /// Unlike SilentClear, this notifies ContentUpdate listeners.
    /// </summary>
    public void Clear()
    {
        RemoveListener();
        content = null;
        ContentUpdate?.Raise(this);
        UpdateDisplay();
    }

    /// <summary>
    /// Expects content to be non-null. The Play Games event is incremented by one only when the
    /// platform's Events client exists.
    /// </summary>
    public void BreakItemToEssence()
    {
        Services.Profile.AddEssence(content.GetEssenceValue());
        Clear();
        PlayGamesPlatform.Instance.Events?.IncrementEvent(DestroyedItemsEventId, 1);
        DebugText.ReportEventCount(DestroyedItemsEventId);
    }

	/// <summary>
	/// Moves the subscription to the new item and redraws, without raising ContentUpdate or playing
	/// a sound.
	/// </summary>
	public void SilentFill(Item item)
	{
        RemoveListener();
        AddListener(item);
		content = item;
		UpdateDisplay();
	}

    void RemoveListener()
    {
        if (content != null)
            content.Update -= UpdateDisplay;
    }

    void AddListener(Item item)
    {
        if (item != null)
            item.Update += UpdateDisplay;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Content == null)
            return;
        ItemDragStarted.Raise(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Content == null)
            return;
        OpenItemDetails.Raise(this);
    }

    public void RemoveOneItem()
    {
        content.RemoveOne();
        UpdateDisplay();
    }

    /// <summary>
    /// Gives the held stack, possibly null, to the caller and leaves the slot empty.
    /// </summary>
    public Item PickUpStack()
    {
        RemoveListener();

        var itemToPickUp = content;
        content = null;
        UpdateDisplay();
        ContentUpdate?.Raise(this);
        PickupSound?.Play();
        return itemToPickUp;
    }

    /// <summary>
    /// Returns parameter if it cant be inserted. 
    ///</summary>
    public Item DropStack(Item item)
    {
        // Dropping the instance the slot already holds only redraws and returns null, with no
        // sound and no ContentUpdate.
        if (item == content)
        { 
            UpdateDisplay();
            return null;
        }

        // For the same type, TryInsertFrom moves what fits and leaves the remainder in item
        // through the ref, and that remainder is returned. Otherwise the slot takes item outright
        // and the previous content is not returned. A null item dropped on a slot whose content
        // has a type takes this second branch and empties the slot.
        if (content != null && content?.Type == item?.Type)
        {
            content.TryInsertFrom(ref item);
        }
        else
        {
            RemoveListener();
            content = item;
            item = null;
            AddListener(content);
        }

        DropSound?.Play();
        UpdateDisplay();
        ContentUpdate?.Raise(this);

        return item;
    }

    /// <summary>
    /// Replaces the content without merging or capacity checks. ItemType.Interact uses it for both
    /// sides of a swap.
    /// </summary>
    public void ReplaceStack(Item stack)
    {
        RemoveListener();
        content = stack;
        AddListener(content);
        DropSound?.Play();
        UpdateDisplay();
        ContentUpdate?.Raise(this);
    }

    public bool IsEmpty()
    {
        return content == null || content.IsEmpty();
    }

    public int RemoveCount(int count)
    {
        // Returns how many could not be removed, as reported by Item.RemoveCount.
        var rest = content.RemoveCount(count);
        UpdateDisplay();
        return rest;
    }

    /// <summary>
    /// Returns any items that did not get inserted.
    /// </summary>
    public Item Add(Item item)
    {
        if (content == null)
        {
            RemoveListener();
            content = item;
            AddListener(content);
            UpdateDisplay();
            ContentUpdate?.Raise(this);
            return null;
        }

        // A different type leaves the slot unchanged and returns item as it came. item must be
        // non-null whenever the slot is occupied.
        if (content.Type == item.Type)
        {
            content.TryInsertFrom(ref item);
            UpdateDisplay();
            ContentUpdate?.Raise(this);
        }
        
        return item.Count == 0 ? null : item;
    }

    /// <summary>
    /// Tries to trigger consume event, does nothing if not consumable.
    /// </summary>
    public void Consume()
    {
        // Comparing with != true also returns early for a null content or a null type.
        if (content?.Type?.IsConsumable != true)
            return;

        var type = content.Type;

        type.ConsumeAudio?.Play();
        // The first effect's duration sets how long the particle plays, so ConsumeEffects must have
        // at least one entry, which IsConsumable guarantees.
        var consumeDelay = type.ConsumeEffects[0].Duration;
        var player = FindObjectOfType<Player>();
        if (player != null)
            type.ConsumeParticle?.Play(player.transform, duration: consumeDelay);

        foreach(var consumeEffect in content.Type.ConsumeEffects)
        {
            consumeEffect.Trigger();
        }

        // If this was the last one, UpdateDisplay below empties the slot.
        content.RemoveOne();
        UpdateDisplay();
    }

    private void OnApplicationQuit()
    {
        RemoveListener();
    }

    public void SetTags(List<ItemTag> tags)
    {
        // Keeps the caller's list itself, so later changes to that list change what the slot
        // accepts.
        Tags = tags;
    }

    public void SetOverrideSprite(ItemTag itemTag)
    {
        // The first override with a matching tag wins. No match clears the override on this
        // object's Image.
        var pair = SpriteOverrides.Find((pair) => pair.Tag == itemTag);
        if (pair == null)
        {
            GetComponent<Image>().overrideSprite = null;
            return;
        }
        GetComponent<Image>().overrideSprite = pair.Sprite;
    }

    public void EmptyToInventory()
    {
        if (IsEmpty())
            return;
        // The same Item instance goes to the inventory and is then released from the slot.
        Services.Inventory.AddItem(content);
        // Clears without raising ContentUpdate.
        RemoveListener();
        content = null;
        UpdateDisplay();
    }
}
