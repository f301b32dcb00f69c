/*
 * Tracks one skill's total experience and turns it into a level through static lookup tables built
 * once. A group skill has no experience of its own; its level is the sum of its sub-skills'
 * levels, found through Services.Profile. typeString keeps the type's name so ReloadType can
 * restore Type after loading. GetBonus turns the level into a CombatStat from the type's per-level
 * bonus.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class PlayerSkill
{
    public SkillType Type;

    [SerializeField]
    private ulong TotalExp;

    [SerializeField]
    public string typeString;

    private const ulong BaseExp = 42;
    private const float Multiplier = 1.1f;

    /// <summary>
    /// ExpToNext[n] is the experience from level n to n+1, and TotalExpTable[n] is the total needed
    /// to reach level n.
    /// </summary>
    public static readonly ulong[] ExpToNext = new ulong[1000];
    public static readonly ulong[] TotalExpTable = new ulong[1000];

    static PlayerSkill()
    {
        ExpToNext[0] = 0;
        ExpToNext[1] = BaseExp;
        TotalExpTable[0] = 0;
        TotalExpTable[1] = 0;

        for (var i = 2; i < ExpToNext.Length; i++)
        {
            if (i < 100)
            {
                // Below index 100, each step grows by a factor that shrinks by 0.001 per level,
                // truncated to a whole number: ExpToNext[2] = 42 × 1.098 → 46, and ExpToNext[3] =
                // 46 × 1.097 → 50. From 100 on the step is linear: 4200 plus 100 per level.
                ExpToNext[i] = (ulong)(ExpToNext[i - 1] * Mathf.Max(Multiplier - i * 0.001f, 1f));
            }
            else
            {
                ExpToNext[i] = (ulong)(4200 + 100 * (i - 100));
            }

            // Running sum of earlier steps: TotalExpTable[2] = 42, [3] = 88, [4] = 138.
            TotalExpTable[i] = TotalExpTable[i - 1] + ExpToNext[i - 1];
        }
    }

    public PlayerSkill(SkillType type)
    {
        Type = type;
        TotalExp = 0;
        typeString = type.name;
    }

    public string Name => !string.IsNullOrEmpty(Type.DisplayName) ? Type.DisplayName : Type.name;
    public Sprite Icon => Type.Icon;

    private ulong ExpThisLevel => TotalExp - TotalExpTable[Level];

    public int Level
    {
        get
        {
            if (Type == default)
            {
                return 0;
            }

            if (Type.IsGroupSkill())
            {
                var groupedSkills = Services.Profile.GetSubSkills(this);
                return groupedSkills.Select(skill => skill.Level).Sum();
            }
            else
            {
                var level = 1;
                // Walks up from level 1 until the next threshold exceeds TotalExp: 100 experience
                // passes 88 but not 138, giving level 3, and 0 experience gives level 1.
                while (TotalExpTable[level + 1] <= TotalExp)
                {
                    level++;
                }

                return level;
            }
        }
    }

    public float LevelPercentage()
    {
        // A group has no experience of its own to measure, as in ProgressText.
        if (Type == default || Type.IsGroupSkill())
        {
            return 0f;
        }

        // With 100 experience at level 3, this gives 12 / 50 = 0.24.
        return (float)ExpThisLevel / ExpToNext[Level];
    }

    public string ProgressText()
    {
        if (Type == default || Type.IsGroupSkill())
        {
            return string.Empty;
        }

        return $"{ExpThisLevel} / {ExpToNext[Level]}";
    }

    public void AddExp(int amount)
    {
        // Zero and negative amounts are ignored.
        if (amount <= 0)
        {
            return;
        }

        TotalExp += (ulong)amount;
    }

    public void RemoveExp(int amount)
    {
        // An amount larger than the total removes nothing instead of clamping to zero; a negative
        // amount casts to a huge ulong and also removes nothing.
        if ((ulong)amount > TotalExp)
        {
            amount = 0;
        }

        TotalExp -= (ulong)amount;
    }

    public void ReloadType()
    {
        // Rebinds Type from the saved name; PlayerProfile.InitData calls this for every skill.
        Type = Services.DataLookup.GetSkillType(typeString);
    }

    public CombatStat GetBonus()
    {
        if (Type == default)
        {
            return null;
        }

        // Integer division counts whole bonuses only: level 7 with LevelsPerBonus 3 earns 2, and
        // each scales both the added and the increased value.
        var bonusesEarned = Level / Type.LevelsPerBonus;
        var bonus = new CombatStat
        {
            AddedValue = Type.BonusPerLevel.AddedValue * bonusesEarned,
            IncreasedValue = Type.BonusPerLevel.IncreasedValue * bonusesEarned,
            Type = Type.BonusPerLevel.Type
        };

        return bonus;
    }

    public string GetBonusLine()
    {
        return Type?.BonusLine;
    }
}
