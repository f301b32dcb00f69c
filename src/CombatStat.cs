/*
 * Holds one stat's flat and percentage parts, adds two stats of the same type by summing both
 * parts, and turns them into tooltip text using the shared name table.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CombatStat
{

    public StatType Type;
    public int AddedValue = 0;
    public int IncreasedValue = 0;
    public Sprite Icon;

    /// <summary>
    /// The flat part is scaled by the percentage and rounded up: AddedValue 10 with IncreasedValue
    /// 25 gives 10 * 125 / 100 = 12.5, which becomes 13.
    /// </summary>
    public int EffectiveValue => Mathf.CeilToInt(AddedValue * (100 + IncreasedValue) / 100f);

    public static CombatStat operator +(CombatStat a, CombatStat b)
    {
        // Adding stats of different types yields null rather than a stat, so callers must only add
        // stats whose Type matches.
        if (a.Type != b.Type)
        {
            return null;
        }

        return new CombatStat
        {
            Type = a.Type,
            AddedValue = a.AddedValue + b.AddedValue,
            IncreasedValue = a.IncreasedValue + b.IncreasedValue
        };
    }

    public static readonly Dictionary<StatType, string> StatNames = new Dictionary<StatType, string>()
    {
        { StatType.Life, "life" },
        { StatType.Armor, "armor" },
        { StatType.Damage, "damage" },
        { StatType.EnergyDamage , "energy damage" },
        { StatType.AcidDamage,  "acid damage" },
        { StatType.AttackSpeed, "attack speed" },
        { StatType.MiningStrength, "mining strength" },
        { StatType.CuttingStrength, "cutting strength" },
        { StatType.MovementSpeed, "movement speed" },
        { StatType.AttackRange, "attack range" }
    };

    public string AddedValueText()
    {
        if (AddedValue == 0)
        {
            return null;
        }

        return string.Format("+{0} {1}", AddedValue, StatNames[Type]);
    }

    public string IncreasedValueText()
    {
        if(IncreasedValue == 0)
        {
            return null;
        }

        return string.Format("+{0}% total {1}", IncreasedValue, StatNames[Type]);
    }

    public override string ToString()
    {
        // Shows the flat text when there is a flat part, else the percentage text, which is null
        // when both parts are zero.
        return AddedValue == 0 ? IncreasedValueText() : AddedValueText();
    }

}
