/*
 * Shows the player's skill groups as tabs and the selected group's skills as cards, with a detail
 * area for either the group or one skill. The cards are made once in Awake, 4 group tabs and 14
 * skill cards, and refilled on each selection, so groups or skills beyond those counts are not
 * shown. Profile events redraw the view: a new skill rebuilds the tabs and selects the first
 * group, and gained experience reselects the current selection to refresh its numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillsPanelPresenter : MonoBehaviour
{
    [Header("References")]
    public GameObject Information;
    public GameObject GroupInformation;
    public GameObject NoSkillsYet;
    public Text SkillText;
    public Text BonusText;
    public Text LevelText;
    public Text ProgressText;
    public Image SkillIcon;
    public Image ProgressFill;
    public RectTransform SkillGroupsT;
    public RectTransform SkillsT;

    public Text GroupSkillText;
    public Text GroupBonusText;
    public Text GroupLevelText;

    [Header("Prefabs")]
    public SkillGroupCard SkillGroupPrefab;
    public SkillCard SkillPrefab;

    List<SkillGroupCard> groupTab;
    List<SkillCard> skillCards;

    SkillGroupCard selectedTab;
    SkillCard selectedSkill;

    int groupCardCount = 4;
    int skillCardCount = 14;
    
    void Awake()
    {
        // Subscribed here and removed in OnDestroy so the profile does not call into a destroyed
        // panel.
        Services.Profile.ExpGained += ValueRefresh;
        Services.Profile.NewSkillLearned += RefreshSkillGroups;
        groupTab = new List<SkillGroupCard>();
        CreateCards();
        // Passed null because the skill argument is not read.
        RefreshSkillGroups(null);
    }

    private void OnDestroy()
    {
        Services.Profile.ExpGained -= ValueRefresh;
        Services.Profile.NewSkillLearned -= RefreshSkillGroups;
    }

    void CreateCards()
    {
        for(int i = 0; i < groupCardCount; i++)
        {
            var card = Instantiate(SkillGroupPrefab, SkillGroupsT);
            groupTab.Add(card);
        }

        skillCards = new List<SkillCard>();
        for(int i = 0; i < skillCardCount; i++)
        {
            var card = Instantiate(SkillPrefab, SkillsT);
            skillCards.Add(card);
            card.gameObject.SetActive(false);
        }
    }

    void RefreshSkillGroups(PlayerSkill skill)
    {
        var groups = Services.Profile.SkillGroups;
        // With no groups, NoSkillsYet shows and the group view hides; the skill detail stays
        // hidden until a skill is picked.
        NoSkillsYet.SetActive(groups.Count == 0);
        GroupInformation.SetActive(groups.Count != 0);
        Information.SetActive(false);

        for(int i = 0; i < groupCardCount; i++)
        {
            if(i < groups.Count)
            {
                groupTab[i].Populate(groups[i], this);
            }
            else
            {
                groupTab[i].gameObject.SetActive(false);
            }
        }
        // Each refresh selects the first group and drops any earlier selection.
        if (groups.Count > 0)
        {
            Select(groupTab[0]);
        }
    }

    public void Select (SkillGroupCard selection)
    {
        if(selection == null)
        {
            return;
        }

        GroupInformation.SetActive(true);
        Information.SetActive(false);

        var group = selection.SkillGroup;

        // Clearing selectedSkill makes ValueRefresh redraw the group rather than a skill.
        selectedSkill = null;
        selectedTab = selection;

        GroupSkillText.text = "Total " + selection.SkillGroup.Name + " Level:";
        GroupLevelText.text = selection.SkillGroup.Level.ToString();
        var line = group.GetBonusLine();
        GroupBonusText.text = !string.IsNullOrEmpty(line) ? line : string.Empty;
        for(int i = 0; i< groupTab.Count; i++)
        {
            var tab = groupTab[i];
            tab.Highlight(tab == selection);
        }

        var subskills = Services.Profile.GetSubSkills(group);
        // With 3 subskills, cards 0 to 2 are filled and shown and the other 11 are hidden.
        for(int i = 0; i< skillCards.Count; i++)
        {
            var card = skillCards[i];
            if(i < subskills.Count)
            {
                card.Populate(subskills[i], this);
                card.gameObject.SetActive(true);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }
    }

    public void Select(SkillCard selection)
    {
        if(selection == null)
        {
            return;
        }

        GroupInformation.SetActive(false);
        Information.SetActive(true);

        var skill = selection.Skill;

        selectedSkill = selection;

        SkillText.text = selection.Skill.Name;
        SkillIcon.sprite = selection.Skill.Icon;
        LevelText.text = selection.Skill.Level.ToString();
        ProgressText.text = selection.Skill.ProgressText();
        ProgressFill.fillAmount = selection.Skill.LevelPercentage();

        var line = skill.GetBonusLine();
        BonusText.text = !string.IsNullOrEmpty(line) ? line : "Level up for bonus!";

        foreach(SkillCard card in skillCards)
        {
            card.Highlight(card == selection);
        }
        // Relies on selectedTab, set by the group Select that made these cards visible, and keeps
        // that tab highlighted while one of its skills is shown.
        selectedTab.ChildHighlighted();
    }

    void ValueRefresh (PlayerSkill skill)
    {
        // A selected skill takes precedence over the selected group; a refresh reruns Select to
        // recompute the texts and progress.
        if(selectedSkill != null)
        {
            Select(selectedSkill);
        }else if(selectedTab != null)
        {
            Select(selectedTab);
        }
    }
}
