/*
 * Checks skill experience, levels, bonuses and the combat stats they feed. Some tests click
 * through the crafting station, skills tab and stats tab. Others call the profile's AddExp and
 * read the static experience tables, levels, progress text and player stat values directly. The
 * expected numbers follow the table values asserted in
 * ExpTableGrowsByTheShrinkingFactorThenLinearly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SkillTests
{
    private static void Press(Component card)
    {
        // The left button is set because Button ignores clicks from other buttons.
        card.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
    }

    [Fact]
    public void CraftingExpLevelsUpSmithingWithANoticeACardAndMoreArmor()
    {
        var scene = Play.Start();
        scene.Inventory.AddItem(new Item(scene.Items["Wood"]) { Count = 20 });
        Host.Tap("CraftingStation");
        Host.Wait(4f);
        Host.Click("QuantityUp10");
        Host.Click("CraftButton");

        Assert.Equal("Smithing level increased!", Play.Text("LevelMessage"));
        Assert.Equal("2", Play.Text("LevelNumber"));
        Assert.Equal(2, scene.Player.GetValue(StatType.Armor));

        Host.Click("CloseCrafting");
        Host.Click("SkillsTab");
        Press(scene.SkillsPanel.GetComponentsInChildren<SkillGroupCard>().Single(card => card.SkillGroup.Name == "Crafting"));
        Assert.Equal(("Total Crafting Level:", "2"), (Play.Text("GroupName"), Play.Text("GroupLevel")));
        Press(scene.SkillsPanel.GetComponentsInChildren<SkillCard>().Single(card => card.Skill.Name == "Smithing"));

        // "13 / 46" is 13 exp into level 2, whose step is 46, so the craft gave 42 + 13 = 55 exp.
        // The one level raises armor from the starting 1 to 2.
        Assert.Equal(("Smithing", "2", "13 / 46"), (Play.Text("SkillName"), Play.Text("SkillLevel"), Play.Text("SkillProgress")));
        Assert.Equal("+1 armor per level", Play.Text("SkillBonus"));
        Host.Wait(4f);
        // Four seconds later the level notice is hidden, so Play.Text returns null.
        Assert.Null(Play.Text("LevelMessage"));
        Play.NoErrors();
    }

    [Fact]
    public void ExpTableGrowsByTheShrinkingFactorThenLinearly()
    {
        Assert.Equal(new ulong[] { 0, 42, 46, 50 }, PlayerSkill.ExpToNext.Take(4));
        // Each total is the sum of the steps below it, for example TotalExpTable[3] = 42 + 46 =
        // 88. From index 100 the steps grow by 100.
        Assert.Equal(new ulong[] { 0, 0, 42, 88 }, PlayerSkill.TotalExpTable.Take(4));
        Assert.Equal((4200UL, 4300UL), (PlayerSkill.ExpToNext[100], PlayerSkill.ExpToNext[101]));
        // Range(2, 997) gives i from 2 to 998, so every step from index 1 to 998 is checked to be
        // no smaller than the one before.
        Assert.All(Enumerable.Range(2, 997), i => Assert.True(PlayerSkill.ExpToNext[i] >= PlayerSkill.ExpToNext[i - 1]));
    }

    [Fact]
    public void LevelsFollowTotalExpAndGroupsSumTheirSkills()
    {
        var scene = Play.Start();
        var profile = Services.Profile;
        var learned = 0;
        profile.NewSkillLearned += _ => learned++;

        profile.AddExp(scene.Skills["Woodcutting"], 41);
        var woodcutting = profile.GetSkill(scene.Skills["Woodcutting"]);
        Assert.Equal((1, 1), (woodcutting.Level, learned));
        profile.AddExp(scene.Skills["Woodcutting"], 1);
        // 41 exp is under the 42 step, so the level is 1, and the first gain fired NewSkillLearned
        // once. One more exp reaches level 2, and the -5 still leaves "0 / 46", so a negative
        // amount takes nothing off.
        profile.AddExp(scene.Skills["Woodcutting"], -5);
        Assert.Equal((2, "0 / 46"), (woodcutting.Level, woodcutting.ProgressText()));

        profile.AddExp(scene.Skills["Mining"], 88);
        // 88 exp is TotalExpTable[3], putting Mining at level 3, so the Gathering group level is 2
        // + 3 = 5.
        Assert.Equal(5, profile.GetSkill(scene.Skills["Gathering"]).Level);
        Assert.Equal(new[] { "Combat", "Crafting", "Gathering" }, profile.SkillGroups.Select(group => group.Name));
        Assert.Equal(17, scene.Player.GetValue(StatType.Life));
    }

    [Fact]
    public void SkillBonusesCountWholeStepsOfLevelsPerBonus()
    {
        var scene = Play.Start();
        scene.Skills["Ranged"].LevelsPerBonus = 3;

        // TotalExpTable holds ulong while AddExp takes an int, hence the cast. This amount puts
        // Ranged exactly at level 7.
        Services.Profile.AddExp(scene.Skills["Ranged"], (int)PlayerSkill.TotalExpTable[7]);
        var bonus = Services.Profile.GetSkill(scene.Skills["Ranged"]).GetBonus();

        Assert.Equal((StatType.AttackSpeed, 4), (bonus.Type, bonus.AddedValue));
        Assert.Equal(4, scene.Player.GetValue(StatType.AttackSpeed));
    }

    [Fact]
    public void StatsTabShowsOneCardPerStatWithItsValue()
    {
        var scene = Play.Start();
        Host.Click("StatsTab");
        // One engine step lets the stats panel build its cards after the tab click.
        Engine.Step();

        Assert.Equal(new[] { "Life 12", "Damage 4", "AttackRange 20", "CuttingStrength 25", "Armor 1" }, Cards(scene));

        scene.Equipment.Equip(scene.Inventory.transform.Find("0, 1").GetComponent<ItemSlot>());
        Engine.Step();

        // Equipping slot "0, 1" adds a MovementSpeed card and one armor, making six cards.
        Assert.Contains("MovementSpeed 20", Cards(scene));
        Assert.Contains("Armor 2", Cards(scene));
        Assert.Equal(6, Cards(scene).Length);
        Play.NoErrors();
    }

    private static string[] Cards(GameScene scene)
    {
        return scene.Stats.GetComponentsInChildren<CombatStatCard>().Select(card => $"{card.Type.text} {card.Value.text}").ToArray();
    }

    [Fact]
    public void EffectiveValueRoundsUpAndOnlyStatsOfOneTypeSum()
    {
        var damage = new CombatStat { Type = StatType.Damage, AddedValue = 5, IncreasedValue = 30 };
        var more = new CombatStat { Type = StatType.Damage, AddedValue = 20, IncreasedValue = -10 };

        // 5 raised by 30% is 6.5, rounded up to 7. The sum adds both fields, giving 25 raised by
        // 20%, which is 30.
        Assert.Equal(7, damage.EffectiveValue);
        Assert.Equal(30, (damage + more).EffectiveValue);
        Assert.Equal(30, new CombatStat { AddedValue = 25, IncreasedValue = 20 }.EffectiveValue);
        // Adding stats of different types gives null instead of a sum.
        Assert.Null(damage + new CombatStat { Type = StatType.Armor, AddedValue = 1 });
        Assert.Equal("+5 damage", damage.ToString());
    }
}
