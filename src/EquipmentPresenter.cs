/*
 * Manages the ten equipment slots, registers itself as Services.Equipment in Awake and raises
 * EquipmentChanged after changes and loads. The ammo slot follows the weapon: it is shown,
 * restricted and given a new icon only for a ranged weapon with an ammo tag. Equip sends an item
 * from an outside slot to the first matching equipment slot. Utility items fill or shift through
 * three utility slots. Save data records each filled slot by its index in allSlots as an
 * EquipmentSlotOrder value, and Load maps it back the same way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentPresenter : MonoBehaviour {

    [Header("Equipment slots")]
    public ItemSlot Weapon;
    public ItemSlot Helmet;
    public ItemSlot Armor;
    public ItemSlot Mobility;
    public ItemSlot Pick;
    public ItemSlot Axe;
    public ItemSlot Ammo;
    public ItemSlot Utility1;
    public ItemSlot Utility2;
    public ItemSlot Utility3;

    [Header("References")]
    public GameObject Panel;
    public Image TabButton;
    public Sprite selectedSprite;
    private Sprite defaultSprite;

    [Header("Events")]
    public GameEvent EquipmentChanged;

    /// <summary>
    /// Order matters here: an index is cast to EquipmentSlotOrder when saving and back when
    /// loading, so it must stay in step with that enum.
    /// </summary>
    private ItemSlot[] allSlots;
    private ItemSlot[] utilitySlots;

    private List<ItemTag> ammoTags = new List<ItemTag> {
        ItemTag.Arrows, ItemTag.Bullets,
    };
    public AudioClipGroup CloseSound;

    public bool IsOpen { get { return Panel.gameObject.activeSelf; } }

    private void Awake() {
        allSlots = new ItemSlot[] {
            Weapon, Helmet, Armor, Mobility, Pick, Axe, Ammo,
            Utility1, Utility2, Utility3 };
        utilitySlots = new ItemSlot[] {
            Utility1, Utility2, Utility3 };
        Services.Equipment = this;
        defaultSprite = TabButton.sprite;
    }

    /// <summary>
    /// The ammo slot is updated before the event is raised, so listeners see its new state.
    /// </summary>
    public void OnEquipmentChanged() {
        HandleAmmoSlot();
        EquipmentChanged?.Raise(this);
    }

    private void HandleAmmoSlot() {
        ItemType weaponType = Weapon.Content?.Type;
        // A missing or non-ranged weapon hides the ammo slot and empties it to inventory. A ranged
        // weapon with no ammo tag leaves the slot as it was.
        if(weaponType != null && weaponType.HasTag(ItemTag.RangedWeapon)) {
            ItemTag ammoType = weaponType.HasTagFrom(ammoTags);
            if(ammoType != ItemTag.None) {
                Ammo.SetTags( new List<ItemTag> { ammoType });
                Ammo.SetOverrideSprite(ammoType);
                // Ammo that no longer fits the new tag, such as bullets after switching to a
                // weapon tagged Arrows, is moved out.
                if (!Ammo.MatchesSlotType(Ammo.Content?.Type)) {
                    Ammo.EmptyToInventory();
                }
                Ammo.gameObject.SetActive(true);
            }
        } else {
            Ammo.gameObject.SetActive(false);
            Ammo.EmptyToInventory();
        }
    }

    public void TogglePanel() {
        HandleAmmoSlot();
        Panel.SetActive(!Panel.activeSelf);
        TabButton.sprite = Panel.activeSelf ? selectedSprite : defaultSprite;
        // The sound plays only when the toggle closes the panel.
        if(!Panel.activeSelf) {
            CloseSound?.Play();
        }
    }
    public void OpenPanel() {
        HandleAmmoSlot();
        Panel.SetActive(true);
        TabButton.sprite = selectedSprite;
        CloseSound?.Play();
    }
    public void ClosePanel() {
        Panel.SetActive(false);
        TabButton.sprite = defaultSprite;
        CloseSound?.Play();
    }

    /// <summary>
    /// Combine all stats into a list
    /// </summary>
    public List<CombatStat> GetStats() {
        List<CombatStat> stats = new List<CombatStat>();
        for (int i = 0; i < allSlots.Length; i++) {
            // Empty slots give null and add nothing.
            List<CombatStat> itemStat = allSlots[i].Content?.GetStats();
            if(itemStat != null) {
                stats.AddRange(itemStat);
            }
        }
        return stats;
    }

    public List<EquipmentContent> GetSaveData() {
        List<EquipmentContent> contents = new List<EquipmentContent>();
        for (int i = 0; i < allSlots.Length; i++) { 
            if(allSlots[i].IsEmpty()) {
                continue;
            }
            // position is the slot's index in allSlots; TypeName keeps the type by name so Load
            // can look it up again.
            contents.Add(new EquipmentContent() {
                position = (EquipmentSlotOrder)i,
                Item = allSlots[i].Content,
                TypeName = allSlots[i].Content.Type.name,
            });
        }
        return contents;
    }

    public void Load(List<EquipmentContent> contents) {
        for (int i = 0; i < allSlots.Length; i++) {
            // Clearing first means any slot absent from the list ends empty. With a null list the
            // method stops here without raising EquipmentChanged.
            allSlots[i].SilentClear();
        }

        if(contents == null) {
            return;
        }

        for (int i = 0; i < contents.Count; i++) {
            // The item's Type is restored from its saved name before the item goes into its slot.
            contents[i].Item.Type = Services.DataLookup.GetItemType(contents[i].TypeName);
            allSlots[(int)contents[i].position].SilentFill(contents[i].Item);
        }
        EquipmentChanged?.Raise(this);
    }

    public void SetFocus(ItemType draggedItemType) {
        for (int i = 0; i < allSlots.Length; i++) {
            allSlots[i].SetFocus(draggedItemType);
        }
    }

    public int GetCount(ItemType itemType) {
        int total = 0;
        for (int i = 0; i < allSlots.Length; i++) {
            ItemSlot slot = allSlots[i];
            // Adds up the stack counts of the slots whose Type equals itemType.
            if(slot.Type == itemType) {
                total += slot.Content.Count;
            }
        }
        return total;
    }

    /// <summary>
    /// Handle item drag and drop
    /// Intended to handle logic similar to shift+click
    /// </summary>
    public void Equip(ItemSlot fromSlot) {
        // From empty slot?
        if(fromSlot.Content == null) {
            return;
        }

        // From equipment?
        if(System.Linq.Enumerable.Contains( allSlots, fromSlot)) {
            return;
        }
        Item item = fromSlot.Content;
        if(item.Type.HasTag(ItemTag.Utility)) {
            EquipUtilityItem(fromSlot);
            return;
        }
        // The first match in allSlots order wins, so the Weapon slot is tried before Ammo.
        ItemSlot firstMatching = System.Linq.Enumerable.FirstOrDefault(allSlots,
            (ItemSlot slot) => { return slot.MatchesSlotType(fromSlot.Content.Type);});
        if(firstMatching != null) {
            item.Interact(fromSlot, firstMatching);
            return;
        }
    }

    private void EquipUtilityItem(ItemSlot fromSlot) {
        Item item = fromSlot.Content;
        if(!item.Type.HasTag(ItemTag.Utility)) {
            return;
        }

        ItemSlot firstEmpty = System.Linq.Enumerable.FirstOrDefault( utilitySlots,
            (ItemSlot slot) => { return slot.IsEmpty(); });
        if(firstEmpty != null) {
            item.Interact(fromSlot, firstEmpty);
        } else {
            Utility2.Content.Interact(Utility2, Utility3);
            Utility1.Content.Interact(Utility1, Utility2);
            item.Interact(fromSlot, Utility1);
        }
    }
}

/// <summary>
/// Serialize equipment
/// </summary>
[System.Serializable]
public class EquipmentContent {
    /// <summary>
    /// Index of the slot in allSlots, stored as EquipmentSlotOrder.
    /// </summary>
    public EquipmentSlotOrder position;
    public Item Item;
    /// <summary>
    /// Item type name, resolved through Services.DataLookup on load.
    /// </summary>
    public string TypeName;
}
