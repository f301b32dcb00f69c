/*
 * Switches between four tab panels, keeping exactly one panel active and its button showing a
 * highlight sprite. Each `Show` method first calls `ResetAll`, which deactivates every panel and
 * restores every button's default sprite, and then enables its own pair.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabSelectionPresenter : MonoBehaviour
{
    [Header("Tab Panels")]
    public GameObject InventoryDisplay;
    public GameObject SkillsDisplay;
    public GameObject StatsDisplay;
    public GameObject SettingsDisplay;

    [Header("Selection Buttons")]
    public Image InventoryButton;
    public Sprite InventoryHighlightSprite;

    public Image SkillsButton;
    public Sprite SkillsHighlightSprite;

    public Image StatsButton;
    public Sprite StatsHighlightSprite;

    public Image SettingsButton;
    public Sprite SettingsHighlightSprite;

    List<Image> allButtons;
    List<GameObject> allTabs;
    List<Sprite> defaultSprites;

    public void Awake()
    {
        // The three lists are index-aligned; `ResetAll` pairs buttons with sprites by position, so
        // their order must match.
        allTabs = new List<GameObject> { InventoryDisplay, SkillsDisplay, StatsDisplay, SettingsDisplay };
        allButtons = new List<Image> { InventoryButton, SkillsButton, StatsButton, SettingsButton };
        // Defaults are read in `Awake`, before `Start` highlights a button, so they hold the
        // unhighlighted sprites.
        defaultSprites = new List<Sprite>
        {
            InventoryButton.sprite,
            SkillsButton.sprite,
            StatsButton.sprite,
            SettingsButton.sprite
        };
    }

    public void Start()
    {
        // The inventory tab is shown first.
        ShowInventory();
    }

    public void ShowStats()
    {
        ResetAll();

        StatsDisplay.SetActive(true);
        StatsButton.sprite = StatsHighlightSprite;
    }

    public void ShowInventory()
    {
        ResetAll();

        InventoryDisplay.SetActive(true);
        InventoryButton.sprite = InventoryHighlightSprite;
    }

    public void ShowSkills()
    {
        ResetAll();

        SkillsDisplay.SetActive(true);
        SkillsButton.sprite = SkillsHighlightSprite;
    }

    public void ShowSettings()
    {
        ResetAll();

        SettingsDisplay.SetActive(true);
        SettingsButton.sprite = SettingsHighlightSprite;
    }

    void ResetAll()
    {
        foreach( var tab in allTabs )
        {
            tab.SetActive(false);
        }

        for( int i = 0; i < allButtons.Count; i++)
        {
            allButtons[i].sprite = defaultSprites[i];
        }
    }
}
