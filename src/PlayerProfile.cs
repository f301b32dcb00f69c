/*
 * Holds a player's saved state as a ScriptableObject asset: name, position, HP, skills, inventory,
 * equipment, tasks, bank tabs and three currencies. Currencies are saved as plain Saved* ints but
 * used through ProtectedInt wrappers. InitData must therefore run after loading and before any
 * currency call; it also rebinds each skill's type and ensures one bank tab. AddExp and RemoveExp
 * create missing skills and their groups and raise events, and level-ups also feed Google Play
 * Games event counters. Essence and juice changes raise EssenceUpdated or JuiceUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Profile")]
public class PlayerProfile : ScriptableObject
{
    public event Action<PlayerSkill> ExpGained;
    public event Action<PlayerSkill> LevelGained;
    public event Action<PlayerSkill> NewSkillLearned;
    public event Action<int> EssenceUpdated;
    public event Action<int> JuiceUpdated;

    public string Name;
    public Vector3 Position;
    public int SavedHP;
    public int SavedEssence;
    public int SavedJuice;
    public int SavedRerolls;

    public List<PlayerSkill> Skills;
    public List<InventoryContent> Inventory;
    public List<EquipmentContent> Equipment;
    public List<SavedTask> Tasks;
    public List<ItemContainer> Bank;

    public int Essence => essence.Value;
    public int Juice => juice.Value;
    public int Rerolls => rerolls.Value;

    private ProtectedInt essence;
    private ProtectedInt juice;
    private ProtectedInt rerolls;

    public void InitData()
    {
        essence = new ProtectedInt(SavedEssence);
        juice = new ProtectedInt(SavedJuice);
        rerolls = new ProtectedInt(SavedRerolls);
        for (var i = 0; i < Skills.Count; i++)
        {
            Skills[i].ReloadType();
        }

        // A missing or empty bank gets one tab so stash lookups have something to return.
        if (Bank == null)
        {
            Bank = new List<ItemContainer>();
        }

        if (Bank.Count == 0)
        {
            AddBankTab();
        }
    }

    /// <summary>
    /// Built fresh on every read; skills with a missing type are skipped.
    /// </summary>
    public List<PlayerSkill> SkillGroups
    {
        get
        {
            var skillGroups = new List<PlayerSkill>();

            for (var i = 0; i < Skills.Count; i++)
            {
                if (Skills[i]?.Type?.IsGroupSkill() ?? false)
                {
                    skillGroups.Add(Skills[i]);
                }
            }

            return skillGroups;
        }
    }

    public void AddExp(SkillType type, int amount)
    {
        // A default type is ignored here, unlike RemoveExp, which always goes on to look up or
        // create the skill.
        if (type == default)
        {
            return;
        }

        var skill = GetSkill(type) ?? AddNewSkill(type);

        // Comparing levels around the change raises LevelGained only when a level boundary is
        // crossed; ExpGained fires on every call.
        var oldLevel = skill.Level;
        skill.AddExp(amount);

        if (skill.Level != oldLevel)
        {
            LevelGained?.Invoke(skill);
            LevelAnalytics(skill);
        }

        ExpGained?.Invoke(skill);
    }

    public void RemoveExp(SkillType type, int amount)
    {
        var skill = GetSkill(type) ?? AddNewSkill(type);

        var oldLevel = skill.Level;
        skill.RemoveExp(amount);

        // LevelGained also fires on a level drop, but no analytics are sent here.
        if (skill.Level != oldLevel)
        {
            LevelGained?.Invoke(skill);
        }

        ExpGained?.Invoke(skill);
    }

    private PlayerSkill AddNewSkill(SkillType type)
    {
        var newSkill = new PlayerSkill(type);
        Skills.Add(newSkill);

        // A sub-skill's group is created too when absent, so group levels and GetSubSkills can
        // find it; only the new skill raises NewSkillLearned.
        if (newSkill.Type.ParentSkill != default)
        {
            var group = GetSkill(newSkill.Type.ParentSkill);
            if (group == default)
            {
                Skills.Add(new PlayerSkill(newSkill.Type.ParentSkill));
            }
        }

        NewSkillLearned?.Invoke(newSkill);

        return newSkill;
    }

    public PlayerSkill GetSkill(SkillType type)
    {
        if (Skills == null || type == default)
        {
            return null;
        }

        for (var i = 0; i < Skills.Count; i++)
        {
            if (Skills[i].Type == type)
            {
                return Skills[i];
            }
        }

        return null;
    }

    public List<PlayerSkill> GetSubSkills(PlayerSkill groupSkill)
    {
        if (Skills == null || groupSkill == null)
        {
            return null;
        }

        var subSkills = new List<PlayerSkill>();

        foreach (var skill in Skills)
        {
            if (skill?.Type == null)
            {
                continue;
            }

            if (skill.Type.ParentSkill == groupSkill.Type)
            {
                subSkills.Add(skill);
            }
        }

        return subSkills;
    }

    /// <summary>
    /// Milestone levels with their own analytics event; only the exact level reached is checked, so
    /// a jump from 9 to 11 skips the level 10 event.
    /// </summary>
    private static readonly Dictionary<int, string> LevelEventIds = new Dictionary<int, string>
    {
        { 3, "YOUR_EVENT_ID_LEVEL_3" },
        { 5, "YOUR_EVENT_ID_LEVEL_5" },
        { 7, "YOUR_EVENT_ID_LEVEL_7" },
        { 10, "YOUR_EVENT_ID_LEVEL_10" },
        { 15, "YOUR_EVENT_ID_LEVEL_15" },
        { 20, "YOUR_EVENT_ID_LEVEL_20" },
        { 30, "YOUR_EVENT_ID_LEVEL_30" },
        { 40, "YOUR_EVENT_ID_LEVEL_40" },
        { 50, "YOUR_EVENT_ID_LEVEL_50" },
        { 60, "YOUR_EVENT_ID_LEVEL_60" },
        { 70, "YOUR_EVENT_ID_LEVEL_70" },
        { 80, "YOUR_EVENT_ID_LEVEL_80" },
        { 90, "YOUR_EVENT_ID_LEVEL_90" },
        { 100, "YOUR_EVENT_ID_LEVEL_100" }
    };

    private void LevelAnalytics(PlayerSkill skill)
    {
        // Nothing is reported without a signed-in Play Games session.
        if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            return;
        }

        var events = GooglePlayGames.PlayGamesPlatform.Instance.Events;
        var skillId = skill.Type.AnalyticsId;
        if (!string.IsNullOrEmpty(skillId))
        {
            events.IncrementEvent(skill.Type.AnalyticsId, 1);
            DebugText.ReportEventCount(skill.Type.AnalyticsId);
        }

        if (LevelEventIds.ContainsKey(skill.Level))
        {
            events.IncrementEvent(LevelEventIds[skill.Level], 1);
            DebugText.ReportEventCount(LevelEventIds[skill.Level]);
        }
    }

    public List<CombatStat> GetStats()
    {
        var stats = new List<CombatStat>();

        for (var i = 0; i < Skills.Count; i++)
        {
            // Every skill with a type adds a bonus, even one that works out to zero.
            var bonus = Skills[i].GetBonus();
            if (bonus != null)
            {
                stats.Add(bonus);
            }
        }

        return stats;
    }

    public ItemContainer GetStash(int index)
    {
        if (Bank == null)
        {
            Bank = new List<ItemContainer>();
        }

        if (Bank.Count == 0)
        {
            AddBankTab();
        }

        // Out-of-range indexes clamp to the nearest tab: with two tabs, 5 returns tab 1 and -1
        // returns tab 0.
        return Bank[Mathf.Clamp(index, 0, Bank.Count - 1)];
    }

    /// <summary>
    /// JsonUtility copies only public and [SerializeField] fields, so the ProtectedInt currencies
    /// and event subscribers are not carried over; the copy needs InitData to rebuild its
    /// currencies from the Saved* values.
    /// </summary>
    public PlayerProfile Copy()
    {
        var copy = CreateInstance<PlayerProfile>();
        var copyJson = JsonUtility.ToJson(this);
        JsonUtility.FromJsonOverwrite(copyJson, copy);
        return copy;
    }

    public bool AddSpaceJuice(int count)
    {
        // Negative amounts are refused with false rather than treated as a removal.
        if (count < 0)
        {
            return false;
        }

        juice.Add(count);
        Debug.Log($"Added {count} Juice. Total now {Juice}");
        DebugText.Write($"Added {count} Juice. Total now {Juice}");

        JuiceUpdated?.Invoke(juice.Value);

        return true;
    }

    public bool RemoveSpaceJuice(int count)
    {
        // A removal that would take the total below zero fails and changes nothing.
        if (count < 0 || count > Juice)
        {
            return false;
        }

        juice.Subtract(count);
        Debug.Log($"Removed {count} Juice. Total now {Juice}");
        DebugText.Write($"Removed {count} Juice. Total now {Juice}");

        JuiceUpdated?.Invoke(juice.Value);

        return true;
    }

    public bool AddEssence(int count)
    {
        if (count < 0)
        {
            return false;
        }

        essence.Add(count);
        Debug.Log($"Added {count} Essence. Total now {Essence}");
        DebugText.Write($"Added {count} Essence. Total now {Essence}");

        EssenceUpdated?.Invoke(essence.Value);

        return true;
    }

    public bool RemoveEssence(int count)
    {
        if (count < 0 || count > Essence)
        {
            return false;
        }

        essence.Subtract(count);
        Debug.Log($"Removed {count} Essence. Total now {Essence}");
        DebugText.Write($"Removed {count} Essence. Total now {Essence}");

        EssenceUpdated?.Invoke(essence.Value);

        return true;
    }

    /// <summary>
    /// Rerolls change without raising any event.
    /// </summary>
    public bool RemoveReroll()
    {
        if (Rerolls < 1)
        {
            return false;
        }

        rerolls.Subtract(1);

        return true;
    }

    public bool AddReroll(int count)
    {
        if (count < 0)
        {
            return false;
        }

        rerolls.Add(count);

        return true;
    }

    public void AddBankTab()
    {
        // Tabs stop at AdditionalBankPage.MaxTabs; further calls do nothing.
        if (Bank.Count < AdditionalBankPage.MaxTabs)
        {
            Bank.Add(new ItemContainer());
        }
    }
}
