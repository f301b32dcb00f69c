/*
 * Tab for one skill group: Populate fills and shows it, a click hands it to the owning
 * SkillsPanelPresenter, and the panel switches its sprite between highlighted and secondary.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillGroupCard : MonoBehaviour
{
    public Text SkillText;
    public GameObject HighlightBorder;
    public GameObject SecondaryBorder;
    public Sprite HighlightSprite;
    public Sprite SecondarySprite;
    public Image Icon;

    public PlayerSkill SkillGroup;

    SkillsPanelPresenter parent;

    Image image;

    public void Awake()
    {
        // Cached here; Highlight and ChildHighlighted swap this Image's sprite.
        image = GetComponent<Image>();
    }

    public void Populate(PlayerSkill skill, SkillsPanelPresenter owner)
    {
        parent = owner;
        SkillGroup = skill;
        SkillText.text = skill.Name;
        Icon.sprite = skill.Icon;
        gameObject.SetActive(true);
    }

    public void CardClicked()
    {
        parent.Select(this);
    }

    public void Highlight(bool value)
    {
        image.sprite = value ? HighlightSprite : SecondarySprite;
    }

    
    /// <summary>
    /// Keeps the group tab highlighted while one of its skills is selected.
    /// </summary>
    public void ChildHighlighted()
    {
        image.sprite = HighlightSprite;
    }
}
