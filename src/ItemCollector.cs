/*
 * Accepts an item into the shared inventory only when a slot can hold it, and toggles its collider
 * so collection can be switched off and on.
 */
using UnityEngine;

public class ItemCollector : MonoBehaviour
{
    public bool CanCollect(Item item)
    {
        return Services.Inventory.HasSpace(item);
    }

    public void Collect(Item item)
    {
        if (!CanCollect(item))
        {
            return;
        }

        Services.Inventory.AddItem(item);
    }

    public void Activate()
    {
        GetComponent<Collider>().enabled = true;
    }

    public void Deactive()
    {
        GetComponent<Collider>().enabled = false;
    }
}
