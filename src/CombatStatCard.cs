/*
 * Fills a card with one combat stat's type name and effective value, and with the icon paired with
 * that type or a null sprite when no pair matches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CombatStatCard : MonoBehaviour {
    public Text Type;
    public Text Value;
    public Image Icon;
    public List<StatIconPair> icons;

    public void Populate(CombatStat stat) {
        Type.text = stat.Type.ToString();
        Value.text = stat.EffectiveValue.ToString();
        Icon.sprite = icons.Find(pair => pair.Type == stat.Type)?.Icon;
    }
}
