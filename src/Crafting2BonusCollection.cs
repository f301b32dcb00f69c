/*
 * Editor-creatable asset that holds a plain list of combat stats.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "StatBonusColletion")]
public class Crafting2BonusCollection : ScriptableObject {
    public List<CombatStat> Bonuses;   
}
