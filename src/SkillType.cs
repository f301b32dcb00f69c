/*
 * Data asset describing a skill: its display text, icons and colors, the combat bonus granted per
 * level, and an optional parent skill.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game/SkillType")]
public class SkillType : ScriptableObject
{
    public string DisplayName;
    public Sprite Icon;
    public Sprite BGSprite;
    public Color BGColor;
    public CombatStat BonusPerLevel;
    public SkillType ParentSkill;
    public string BonusLine;
    public int LevelsPerBonus = 1;
    public string AnalyticsId;

    /// <summary>
    /// A skill with no parent counts as a group skill.
    /// </summary>
    public bool IsGroupSkill()
    {
        return ParentSkill == null;
    }
}
