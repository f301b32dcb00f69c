/*
 * Tile for one skill: Populate sets its icon, background and owner and clears its border, and a
 * click asks the owning SkillsPanelPresenter to select it, which then calls Highlight on every
 * card.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillCard : MonoBehaviour
{
    [Header("References")]
    [SerializeField] GameObject Border;
    [SerializeField] Image Icon;
    [SerializeField] Image Background;

    public PlayerSkill Skill;

    SkillsPanelPresenter parent;

    public void Populate (PlayerSkill skill, SkillsPanelPresenter owner)
    {
        Icon.sprite = skill.Icon;
        Skill = skill;
        parent = owner;
        Border.SetActive(false);
        Background.sprite = skill.Type.BGSprite;
        Background.color = skill.Type.BGColor;
    }

    public void Highlight(bool value)
    {
        Border.SetActive(value);
    }

    public void CardClicked()
    {
        parent.Select(this);
    }
}
