/*
 * Store entry that trades space juice for essence: Buy charges price times count, and only if that
 * charge succeeds adds price times conversionRate times count essence.
 */
using UnityEngine;

[System.Serializable]
public class JuiceToEssence : IStoreItem
{
    [SerializeField] string name;
    [SerializeField] int price;
    [SerializeField] int conversionRate;
    [SerializeField] Sprite icon;
    [SerializeField] float iconScale = 1f;

    int count = 1;

    public string StoreTitle => name;
    public string StorePriceText => $"{price * count}";
    public int StorePrice => price * count;
    public CurrencyType CurrencyType => CurrencyType.SpaceJuice;
    public Sprite StoreIcon => icon;
    public int Quality => 0;
    public bool MultiView => false;

    public float IconScale => iconScale;

    public BuyResult Buy()
    {
        if (Services.Profile.RemoveSpaceJuice(price * count))
        {
            // With count 1, price 10 and conversionRate 5, paying 10 juice gives 50 essence.
            // Nothing shown changes count, because SetCount has an empty body.
            Services.Profile.AddEssence(price * conversionRate * count);
            return null;
        }

        return null;
    }

    public void SetCount(int count)
    {
    }

    public bool IsPurchasable()
    {
        // Always listed as purchasable. Whether the player can afford it is settled by
        // RemoveSpaceJuice inside Buy.
        return true;
    }
}
