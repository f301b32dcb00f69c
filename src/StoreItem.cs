/*
 * IStoreItem is the contract the shop cards use for titles, icons, prices and buying; StoreItem
 * fills it from a serialized Item, with inspector overrides for title, icon and price.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public interface IStoreItem
{
    string StorePriceText { get; }
    int StorePrice { get; }
    int Quality { get; }
    CurrencyType CurrencyType { get; }
    bool MultiView { get; }
    Sprite StoreIcon { get; }
    string StoreTitle { get; }
    float IconScale { get; }
    BuyResult Buy();
    void SetCount(int count);
    bool IsPurchasable();
}

[System.Serializable]
public class StoreItem : IStoreItem
{
    [Tooltip("Uses data from the item when left empty.")]
    public string OverrideTitle;
    [Tooltip("Uses data from the item when left empty.")]
    public Sprite OverrideIcon;
    public CurrencyType Currency;
    [Tooltip("3x essence value of the item if not set.")]
    public int OverridePrice;

    public bool MultiBuy;

    public Item item;

    /// <summary>
    /// Stays 0 until SetCount is called, so any price read before that is 0.
    /// </summary>
    private int count;

    /// <summary>
    /// With no override, the unit price is three times the essence value of one item: a value of 10
    /// gives 30, and count 4 makes StorePrice 120.
    /// </summary>
    int Price => OverridePrice == 0 ? 3 * item.GetEssenceValue(1) : OverridePrice; 

    public string StoreTitle => string.IsNullOrEmpty(OverrideTitle) ? item.Type?.name : OverrideTitle;

    public string StorePriceText => string.Format("{0}",Price * count);

    public int StorePrice => Price * count;

    public CurrencyType CurrencyType => Currency;

    /// <summary>
    /// Falls back to the item type's icon when no override is set or the override's name equals the
    /// literal shown.
    /// </summary>
    public Sprite StoreIcon => OverrideIcon == null || OverrideIcon.name == "None (Sprite)" ? item.Type?.Icon : OverrideIcon;

    public int Quality => item.GetQuality();

    public bool MultiView => MultiBuy;

    public float IconScale => 1;

    public BuyResult Buy()
    {
        var newItem = item.Copy();
        // No type, no buy.
        if (newItem.Type == null)
        {
            return null;
        }
        newItem.MaxDurability = newItem.Type.MaxDurability;
        newItem.CurrentDurability = newItem.Type.MaxDurability;
        newItem.Count = count;
        // If we have enough essence, spawn it.
        if (Currency == CurrencyType.Essence && Services.Profile.RemoveEssence(StorePrice))
        {
            var added = Services.Inventory.AddItem(newItem);
            return new ShowBoughtItem(added);
        }
        if (Currency == CurrencyType.SpaceJuice && Services.Profile.RemoveSpaceJuice(StorePrice))
        {
            var added = Services.Inventory.AddItem(newItem);
            return new ShowBoughtItem(added);
        }
        return null;
    }

    public void SetCount(int newCount)
    {
        this.count = newCount;
    }

    public bool IsPurchasable()
    {
        return true;
    }
}
