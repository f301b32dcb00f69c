/*
 * Store entry that sells one more bank tab for space juice. It counts as purchasable only while
 * the profile has fewer than MaxTabs tabs.
 */
using UnityEngine;

[System.Serializable]
public class AdditionalBankPage : IStoreItem
{
    [SerializeField] string name;
    [SerializeField] int price;
    [SerializeField] Sprite icon;
    public const int MaxTabs = 4;
    [SerializeField] float iconScale = 1f;

    public string StoreTitle => name;
    public string StorePriceText => $"{price}";
    public int StorePrice => price;
    public CurrencyType CurrencyType => CurrencyType.SpaceJuice;
    public Sprite StoreIcon => icon;
    public int Quality => 0;
    public bool MultiView => false;

    public float IconScale => iconScale;

    public BuyResult Buy()
    {
        // Buy repeats the tab-limit check, so no juice is taken once the profile has reached
        // MaxTabs tabs.
        if (Services.Profile.Bank.Count >= MaxTabs)
        {
            return null;
        }
        // The tab is added only if RemoveSpaceJuice reports that the charge succeeded. Buy returns
        // null on every path.
        if (Services.Profile.RemoveSpaceJuice(price))
        {
            Services.Profile.AddBankTab();
            return null;
        }

        return null;
    }

    public void SetCount(int count) 
    {
    }

    public bool IsPurchasable()
    {
        return Services.Profile.Bank.Count < MaxTabs;
    }
}
