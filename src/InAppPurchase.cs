/*
 * Registers this component in Services on Awake. Also defines purchase results: an empty base
 * class and a subclass that carries an item slot.
 */
using UnityEngine;

public class InAppPurchase : MonoBehaviour
{
    private void Awake()
    {
        Services.InAppPurchase = this;
    }
}

public class BuyResult
{
    
}

public class ShowBoughtItem : BuyResult
{
    public ItemSlot slot;

    public ShowBoughtItem(ItemSlot slot)
    {
        this.slot = slot;
    }
}
