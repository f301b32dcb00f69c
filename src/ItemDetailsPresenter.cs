/*
 * Shows one item's details in a panel: name, essence value, description, icon, durability, and one
 * stat line per nonzero stat value, drawn from a pool of text cards. Each DisplayItem call first
 * clears the cards and button listeners of the previous call, then binds the Consume, Equip and
 * Destroy buttons to the given slot, so the buttons act on the item last shown. EquipItem and the
 * button handlers depend on the activeSlot kept between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemDetailsPresenter : MonoBehaviour
{
    /// <summary>
    /// Passed to the pool as its template; the cards shown as stat lines come from the pool.
    /// </summary>
    public Text StatCard; //template file, not to be used
    public ScaleAnimation panelScaleAnim;
    public ScaleAnimation iconScaleAnim;

    [Header("UI elements")]
    public RectTransform Panel;
    public Text Name;
    public Text Description;
    public Text Durability;
    public Text JuiceValue;
    public RectTransform StatsGroup;
    public Image Icon;
    public Button EquipButton;
    public Button ConsumeButton;
    public Button DestroyButton;

    ObjectPool<Text> statPool;
    /// <summary>
    /// Cards currently taken from the pool; the pool callbacks keep this list in step, and Clear
    /// uses it to hand every card back.
    /// </summary>
    List<Text> activeCards;

    public AudioClipGroup OpenSound;
    public AudioClipGroup CloseSound;

    /// <summary>
    /// Slot of the item last shown, or null when it was shown without one; EquipItem reads it.
    /// </summary>
    ItemSlot activeSlot;

    public void Start()
    {
        // Must run before DisplayItem, because Clear reads activeCards and statPool, both created
        // here. The first callback puts a card under StatsGroup at unit scale, shows it and
        // records it; the second hides it and removes it from the list.
        activeCards = new List<Text>();
        statPool = new ObjectPool<Text>(
            card =>
            {
                card.transform.SetParent(StatsGroup);
                card.transform.localScale = Vector3.one;
                card.gameObject.SetActive(true);
                activeCards.Add(card);
            },
            card =>
            {
                card.gameObject.SetActive(false);
                activeCards.Remove(card);
            },
            StatCard);
    }

    public void ShowSlotItem(UnityEngine.Object obj)
    {
        // The as cast turns anything other than an ItemSlot into null, which the overload below
        // ignores.
        ShowSlotItem(obj as ItemSlot);
    }

    public void ShowSlotItem(ItemSlot slot)
    {
        if (slot == null)
        {
            return;
        }

        DisplayItem(slot.Content, slot);
    }

    public void Close()
    {
        Panel.gameObject.SetActive(false);
        CloseSound?.Play();
    }



    public void DisplayItem (Item item, ItemSlot slot = null)
    {
        // Clearing first returns the previous call's cards and drops its button listeners; without
        // it, listeners would pile up and one click would act on several earlier items.
        Clear();
        activeSlot = slot;
        Name.text = item.Type.name;

        // Unbreakable items hide both the essence line and the Destroy button.
        JuiceValue?.gameObject.SetActive(!item.Type.Unbreakable);
        if (JuiceValue != null && !item.Type.Unbreakable)
        {
            JuiceValue.text = string.Format("Contains {0} essence", item.GetEssenceValue());
        }
        Description.gameObject.SetActive(!string.IsNullOrEmpty(item.Type.Description));
        Description.text = item.Type?.Description;
     

        if (item.Type?.Icon != null)
        {
            Icon.sprite = item.Type?.Icon;
        }

        // Hidden here and shown again by AddStatLines or AddConsumableLines only when one of their
        // lists has entries, so an item with no stats shows no empty group.
        StatsGroup.gameObject.SetActive(false);
        AddStatLines(item.Type.Stats, Color.white );
        // Base stats are drawn white and item bonuses cyan.
        AddStatLines(item.Bonuses, Color.cyan);
        AddConsumableLines(item.Type.ConsumeEffects);

        if (Durability != null)
        {
            // A MaxDurability of 0 hides the line, though its text is still written.
            Durability.gameObject.SetActive(item.MaxDurability != 0);
            Durability.text = string.Format("Durability: {0} / {1}", item.CurrentDurability, item.MaxDurability);
        }

        bool isConsumable = item.Type.IsConsumable && slot != null;

        if(ConsumeButton != null)
        {
            ConsumeButton.gameObject.SetActive(isConsumable);
        }

        if (isConsumable)
        {
            // Consume is added before Close, so the slot is consumed before the panel hides.
            ConsumeButton?.onClick.AddListener(slot.Consume);
            ConsumeButton?.onClick.AddListener(Close);
        }

        bool isEquipment = item.Type.IsEquipment && slot != null;
        if (EquipButton != null)
        {
            EquipButton.gameObject.SetActive(isEquipment);
        }

        if (isEquipment)
        {
            EquipButton?.onClick.AddListener(EquipItem);
            EquipButton?.onClick.AddListener(Close);
        }

        if(DestroyButton != null)
        {
            DestroyButton.gameObject.SetActive(!item.Type.Unbreakable && slot != null);
        }

        if (DestroyButton != null && slot != null && !item.Type.Unbreakable)
        {
            // The essence value is read when the button is clicked, not when the panel opens.
            // Breaking happens only if the confirmation dialog's Break is chosen, while Close
            // hides this panel on the click itself.
            UnityEngine.Events.UnityAction onDestroyClick = () =>
            {
                Services.Confirmation.Show(string.Format("Are you sure you wish to break this item into {0} essence?", item.GetEssenceValue()),
                    "Break", slot.BreakItemToEssence);
            };
            DestroyButton?.onClick.AddListener(onDestroyClick);
            DestroyButton?.onClick.AddListener(Close);
        }
        Panel.gameObject.SetActive(true);
        // Rebuilding right after activation gives the stats group its final size in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(StatsGroup);

        if(panelScaleAnim != null)
        {
            // Each open resets the scale to zero and re-enables the animation component, so the
            // panel starts from zero size every time.
            panelScaleAnim.transform.localScale = Vector3.zero;
            panelScaleAnim.enabled = true;
        }

        if(iconScaleAnim != null)
        {
            iconScaleAnim.transform.localScale = Vector3.zero;
            iconScaleAnim.enabled = true;
        }

        OpenSound?.Play();
    }

    public void EquipItem()
    {
        // Equipping goes through the EquipmentPresenter found in the scene and uses the slot kept
        // by the last DisplayItem; if either is missing, nothing happens.
        var equipPanel = FindObjectOfType<EquipmentPresenter>();
        if(equipPanel == null)
        {
            return;
        }

        if(activeSlot == null)
        {
            return;
        }

        equipPanel.Equip(activeSlot);
    }


    void AddConsumableLines(List<ConsumeEffect> list)
    {
        if (list == null)
        {
            return;
        }

        // Reveals the group only when the list has entries.
        if(list.Count > 0 && !StatsGroup.gameObject.activeSelf)
        {
            StatsGroup.gameObject.SetActive(true);
        }

        foreach (ConsumeEffect effect in list)
        {
            var card = statPool.Get();
            card.text = effect.ToString();
        }
    }

    void AddStatLines(List<CombatStat> statList, Color color)
    {
        if(statList == null)
        {
            return;
        }

        if (statList.Count > 0 && !StatsGroup.gameObject.activeSelf)
        {
            StatsGroup.gameObject.SetActive(true);
        }

        // Each stat gives up to two cards, one per nonzero part: a stat with AddedValue 5 and
        // IncreasedValue 0 yields one card, and with both nonzero it yields two.
        foreach (CombatStat stat in statList)
        {
            if(stat.AddedValue != 0)
            {
                var card = statPool.Get();
                card.text = stat.AddedValueText();
                card.color = color;
            }

            if (stat.IncreasedValue != 0)
            {
                var card = statPool.Get();
                card.text = stat.IncreasedValueText();
                card.color = color;
            }
            
        }
    }

    void Clear ()
    {
        // Walks backwards because releasing a card removes it from activeCards through the release
        // callback; a forward loop would then skip cards.
        for(int i = activeCards.Count -1; i >= 0; i--)
        {
            Text card = activeCards[i];
            statPool.Release(card);
        }
        ConsumeButton?.onClick.RemoveAllListeners();
        EquipButton?.onClick.RemoveAllListeners();
        DestroyButton?.onClick.RemoveAllListeners();
    }
}
