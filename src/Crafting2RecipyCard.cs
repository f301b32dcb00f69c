/*
 * Shows one selectable recipe in the crafting grid. Populate shows the item icon on a background
 * taken from its craft skill. It then tints the card by whether the player meets the skill level
 * and holds every material. Select forwards a click to the presenter that Populate stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting2RecipyCard : MonoBehaviour {
    [Header("References")]
    [SerializeField] Image itemIcon;
    [SerializeField] GameObject SelectedBorder;
    [SerializeField] Image background;
    [SerializeField] Text levelText;
    [Header("Looks")]
    public Color defaultColor;
    public Color levelNotReached;
    public Color lackingMaterials;

    public ItemType Item;
    Crafting2Presenter presenter;

    /// <summary>
    /// A null item leaves the card's previous contents and owner unchanged.
    /// </summary>
    public void Populate(ItemType item, Crafting2Presenter owner) {
        if (item == null) {
            return;
        }
        itemIcon.sprite = item.Icon;
        itemIcon.gameObject.SetActive(true);
        presenter = owner;
        Item = item;
        background.overrideSprite = item.CraftSkill?.BGSprite;
        // With no craft skill, the override sprite is cleared and the background is white.
        background.color = item.CraftSkill != null ? item.CraftSkill.BGColor : Color.white;

        Player player = FindObjectOfType<Player>();
        int current = player?.GetSkillLevel(item.CraftSkill) ?? 0;

        // Materials are checked only once the level is reached. Below it, the required level is
        // shown instead.
        if (current >= item.CraftLevel) {
            bool hasMats = PlayerHasMaterials(item);
            itemIcon.color = hasMats ? defaultColor : lackingMaterials;
            background.color = hasMats ? background.color : lackingMaterials;
            levelText.gameObject.SetActive(false);
        } else {
            itemIcon.color = levelNotReached;
            levelText.text = item.CraftLevel.ToString();
            levelText.gameObject.SetActive(true);
        }


    }

    /// <summary>
    /// Stops at the first cost the player cannot cover. An empty recipe counts as met.
    /// </summary>
    private bool PlayerHasMaterials(ItemType item) {
        for (int i = 0; i < item.Crafting2Recipy.Count; i++) {
            if (!item.Crafting2Recipy[i].PlayerHasEnough()) {
                return false;
            }
        }
        return true;
    }

    public void SetSelect(bool value) {
        SelectedBorder.SetActive(value);
    }

    public void ClearItem(){
        itemIcon.gameObject.SetActive(false);
        itemIcon.sprite = null;
    }

    public void Select() {
        presenter.Select(this);
    }
}
