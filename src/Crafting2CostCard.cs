/*
 * Shows one recipe material: its icon, the held and needed counts, and a border marking whether
 * the need is met. Populate stores the cost and multiplier. Refresh recomputes the held count and
 * redraws. UpdateQuantity changes only the multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting2CostCard : MonoBehaviour {
    public Image Icon;
    public Text MaterialName;
    public bool RequirementMet;
    public GameObject LackingBorder;
    public GameObject SatisfiedBorder;

    private ItemType.MaterialCost cost;
    private int available;
    private int quantity;

    /// <summary>
    /// A null material hides the card instead of filling it.
    /// </summary>
    public void Populate(ItemType.MaterialCost material, int multiplier) {
        if (material == null) {
            Hide();
            return;
        }
        quantity = multiplier;
        cost = material;
        Refresh();
    }

    public void UpdateQuantity(int multiplier) {
        quantity = multiplier;
        Refresh();
    }

    public void Refresh() {
        if (cost == null) {
            return;
        }
        Icon.sprite = cost.ItemType.Icon;
        available = cost.GetAvailableCount();
        // The need scales with the multiplier. Amount 2 with multiplier 3 needs 6, so holding 5
        // leaves RequirementMet false and shows the lacking border.
        RequirementMet = available >= cost.Amount * quantity;
        MaterialName.text = string.Format("{0}/{1} {2}", available, cost.Amount * quantity, cost.ItemType);
        SatisfiedBorder.SetActive(RequirementMet);
        LackingBorder.SetActive(!RequirementMet);
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
