/*
 * Hex cell that shows either a stat bonus with its icon or an empty miss. Its tint switches
 * between normal, selected and grayed out.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingHex : MonoBehaviour {
    public CombatStat Stat;
    public ScaleAnimation popOut;
    public ScaleAnimation popIn;
    public Color Selected;
    public Color Inactive;
    public Sprite HitBackground;
    public Sprite MissBackground;
    public Image Icon;
    public Image hexImage;

    /// <summary>
    /// Scale and tint are reset first, so a reused hex starts unselected. A null stat hides the
    /// icon and uses the miss background.
    /// </summary>
    public void SetBonus(CombatStat stat, Sprite icon = null) {
        transform.localScale = Vector3.one;
        hexImage.color = Color.white;
        Stat = stat;
        if (stat == null) {
            Icon.enabled = false;
            hexImage.sprite = MissBackground;
        } else {
            Icon.sprite = icon;
            Icon.enabled = true;
            hexImage.sprite = HitBackground;
        }
    }

    public void Select() {
        hexImage.color = Selected;
    }

    public void GrayOut() {
        hexImage.color = Inactive;
    }

    public void Reset(){
        hexImage.color = Color.white;
        popIn.enabled = true;
    }
}
