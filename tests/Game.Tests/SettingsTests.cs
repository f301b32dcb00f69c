/*
 * Checks the settings tab: quality and music choices kept on the device and restored by a start
 * with sameDevice, the reset-progress confirmation, the welcome message with and without sign-in,
 * and tab switching. LitQualityButtons names the quality buttons that carry the selected sprite.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    private static string[] LitQualityButtons(GameScene scene)
    {
        return new[] { scene.Settings.QualityLowButton, scene.Settings.QualityMediumButton, scene.Settings.QualityHighButton }
            .Where(button => button.sprite == scene.Settings.SelectedButtonSprite)
            .Select(button => button.name)
            .ToArray();
    }

    [Fact]
    public void QualityAndMusicVolumeAreSavedAndRestoredOnTheNextStart()
    {
        var scene = Play.Start();
        Host.Click("SettingsTab");
        Host.Click("QualityHigh");
        Host.Click("MusicHalf");
        // Only the chosen quality button lights.
        Assert.Equal(new[] { "QualityHigh" }, LitQualityButtons(scene));

        scene = Play.Start(sameDevice: true);

        // Level 2 is High.
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(new[] { "QualityHigh" }, LitQualityButtons(scene));
        Assert.Equal(0.5f, scene.Settings.musicVolumeSlider.value);
        Play.NoErrors();
    }

    [Fact]
    public void AFirstStartAppliesAndSavesMediumQuality()
    {
        // Set to 2 first, so the check proves the start itself applies Medium, level 1, stores it
        // under qualityLevel and sets music to full.
        QualitySettings.SetQualityLevel(2);

        var scene = Play.Start();

        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal((int)QualityLevel.Medium, PlayerPrefs.GetInt("qualityLevel"));
        Assert.Equal(new[] { "QualityMedium" }, LitQualityButtons(scene));
        Assert.Equal(1f, scene.Settings.musicVolumeSlider.value);
    }

    [Fact]
    public void ResetProgressAsksFirstAndThenRestoresTheDefaultProfile()
    {
        var scene = Play.Start();
        Host.Click("2, 1");
        Host.Click("ConsumeButton");
        Host.Click("4, 1");
        Host.Click("ConsumeButton");
        Host.Click("SettingsTab");

        Host.Click("ResetProgress");
        Assert.Equal("Are you sure you wish to permanently reset all your progress?", Play.Text("Question"));
        Host.Click("CancelButton");
        // Cancel keeps the 150 from the eaten orb; confirm brings back 100 essence, the 3 apples
        // and the orb.
        Assert.Equal("150", Play.Text("Essence"));

        Host.Click("ResetProgress");
        Host.Click("ConfirmButton");
        Host.Click("InventoryTab");

        Assert.Equal("100", Play.Text("Essence"));
        Assert.Equal(3, Host.Find("2, 1").GetComponent<ItemSlot>().Content.Count);
        Assert.Equal("EssenceOrb", Host.Find("4, 1").GetComponent<ItemSlot>().Type.name);
        Play.NoErrors();
    }

    [Fact]
    public void WelcomeShowsTheEventCountOnlyWhenSignedIn()
    {
        Play.Start();
        Host.Click("SettingsTab");
        Host.Click("Welcome");
        // Without sign-in the message stays at fetching; the mobile start signs in and reports a
        // count of 2.
        Assert.Equal("fetching event data", Play.Text("SettingsMessage"));

        Play.Start(mobile: true);
        Host.Click("SettingsTab");
        Host.Click("Welcome");
        Assert.StartsWith("Response status: Success count 2 ", Play.Text("SettingsMessage"));
        Play.NoErrors();
    }

    [Fact]
    public void EachTabShowsOnlyItsPanelAndLightsOnlyItsButton()
    {
        var scene = Play.Start();
        var tabs = new (string button, GameObject panel)[]
        {
            ("InventoryTab", scene.Tabs.InventoryDisplay), ("SkillsTab", scene.Tabs.SkillsDisplay),
            ("StatsTab", scene.Tabs.StatsDisplay), ("SettingsTab", scene.Tabs.SettingsDisplay)
        };

        // Inventory is open at start, so the first 0 clicks nothing, while the last 0 follows
        // Settings and clicks. Each pass expects only the chosen panel active and only its button
        // sprite named with Lit.
        foreach (var chosen in new[] { 0, 1, 2, 3, 0 })
        {
            if (chosen != 0 || scene.Tabs.SettingsDisplay.activeSelf)
            {
                Host.Click(tabs[chosen].button);
            }
            for (int i = 0; i < tabs.Length; i++)
            {
                Assert.Equal(i == chosen, tabs[i].panel.activeSelf);
                Assert.Equal(tabs[i].button + (i == chosen ? "Lit" : ""), Host.Find(tabs[i].button).GetComponent<UnityEngine.UI.Image>().sprite.name);
            }
        }
        Play.NoErrors();
    }
}
