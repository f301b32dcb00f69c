/*
 * Drives the crafting windows and the forge minigame on a freshly started scene through host taps,
 * clicks and waits, then checks inventory counts, shown texts and Smithing progress. OpenStation
 * taps a station and waits 4 s for its window, and RollForge adds a craft press at the minigame
 * station plus a 5 s wait, so every forge test starts from a finished roll.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class CraftingTests
{
    private static GameScene OpenStation(string station)
    {
        var scene = Play.Start();
        Host.Tap(station);
        Host.Wait(4f);
        return scene;
    }

    private static bool CraftEnabled()
    {
        return Host.Find("CraftButton").GetComponent<Button>().interactable;
    }

    private static GameScene RollForge()
    {
        var scene = OpenStation("MinigameStation");
        Host.Click("CraftButton");
        Host.Wait(5f);
        return scene;
    }

    [Fact]
    public void WorkbenchCraftsAPlankFromTwoWood()
    {
        var scene = OpenStation("CraftingStation");
        Assert.Equal("Workbench", Play.Text("BenchTitle"));
        // The fresh inventory holds 4 wood and a plank needs 2, so one craft leaves 2/2 wood and
        // adds 1 plank.
        Assert.Equal("4/2 Wood", Play.Text("MaterialName"));
        Assert.Equal("Smithing level 1 / 1", Play.Text("CraftSkill"));

        Host.Click("CraftButton");

        Assert.Equal(2, scene.Inventory.GetCount(scene.Items["Wood"]));
        Assert.Equal(1, scene.Inventory.GetCount(scene.Items["Plank"]));
        Assert.Equal("Plank", Play.Text("ItemName"));
        Assert.Equal("2/2 Wood", Play.Text("MaterialName"));
        // From a fresh profile one plank brings Smithing to 5 of 42.
        Assert.Equal("5 / 42", Services.Profile.GetSkill(scene.Skills["Smithing"]).ProgressText());
        Play.NoErrors();
    }

    [Fact]
    public void QuantityStaysWithinOneTo50AndCraftNeedsTheMaterialsForIt()
    {
        OpenStation("CraftingStation");

        // Quantity starts at 1, so QuantityDown stays there; 2 planks need 4 of the 4 wood, while
        // 3 need 6 and turn craft off.
        Host.Click("QuantityDown");
        Assert.Equal("1", Play.Text("CraftCount"));
        Host.Click("QuantityUp");
        Assert.Equal(("4/4 Wood", true), (Play.Text("MaterialName"), CraftEnabled()));
        Host.Click("QuantityUp");
        Assert.Equal(("4/6 Wood", false), (Play.Text("MaterialName"), CraftEnabled()));
        // From 3, five +10 clicks would reach 53 but stop at 50; 50 planks at 5 exp each show
        // +250exp.
        for (int i = 0; i < 5; i++)
        {
            Host.Click("QuantityUp10");
        }
        Assert.Equal(("50", "+250exp"), (Play.Text("CraftCount"), Play.Text("CraftExp")));
        Play.NoErrors();
    }

    [Fact]
    public void ACraftThatJoinsAStackStillShowsTheCraftedItemsEssence()
    {
        OpenStation("CraftingStation");

        // The second plank joins the first one's stack, and the details must still show the
        // plank's 3 essence.
        Host.Click("CraftButton");
        Host.Click("CraftButton");

        Assert.Equal("Contains 3 essence", Play.Text("ItemEssence"));
    }

    [Fact]
    public void CraftIsOffBelowTheRecipeLevel()
    {
        var scene = Play.Start();
        // Raised before the station opens, so the window shows recipe level 2 against Smithing
        // level 1.
        scene.Items["Plank"].CraftLevel = 2;
        Host.Tap("CraftingStation");
        Host.Wait(4f);

        Assert.Equal("Smithing level 1 / 2", Play.Text("CraftSkill"));
        Assert.Equal("2", Play.Text("RecipeLevel"));
        Assert.False(CraftEnabled());
    }

    [Fact]
    public void ForgeMinigameRollsToThreeHexesAndFinishGivesTheSwordWithThem()
    {
        // The fixed seed makes the three result lines repeatable; a hit is any line that is not
        // Miss.
        Random.InitState(7);
        var scene = RollForge();
        var lines = new[] { "ResultLine1", "ResultLine2", "ResultLine3" }.Select(Play.Text).ToList();
        var hits = lines.Where(line => line != "Miss").ToList();

        Assert.All(lines, Assert.NotNull);
        Assert.NotEmpty(hits);
        Assert.Equal((3, 2), (scene.Inventory.GetCount(scene.Items["Wood"]), scene.Inventory.GetCount(scene.Items["Stone"])));
        Host.Click("FinishButton");

        // Index i names slot "x, y" with x = i % 5 and y = i / 5, covering the 5 by 4 grid (i = 7
        // gives "2, 1"); Single also requires exactly one sword.
        var slot = Enumerable.Range(0, 20).Select(i => Host.Find($"{i % 5}, {i / 5}").GetComponent<ItemSlot>())
            .Single(s => s.Type == scene.Items["StoneSword"]);
        // The sword's bonuses, as text, match the hits in order, Smithing reaches 20 and the
        // minigame window closes.
        Assert.Equal(hits, slot.Content.Bonuses.Select(stat => stat.ToString()));
        Assert.Equal("StoneSword", Play.Text("ItemName"));
        Assert.Equal("20 / 42", Services.Profile.GetSkill(scene.Skills["Smithing"]).ProgressText());
        Assert.Null(Host.Find("Minigame"));
        Play.NoErrors();
    }

    [Fact]
    public void FreeAndJuiceRerollsPayAndRollAgain()
    {
        RollForge();

        // A free reroll restarts the roll, hiding FinishButton, and leaves the profile with 0
        // rerolls.
        Host.Click("FreeReroll");
        Assert.Null(Host.Find("FinishButton"));
        Assert.Equal(0, Services.Profile.Rerolls);
        Host.Wait(5f);
        // The juice reroll spends the default 10 juice, so its button turns off and the ad reroll
        // appears.
        Host.Click("JuiceReroll");
        Assert.Null(Host.Find("FinishButton"));
        Host.Wait(5f);

        Assert.Equal("0", Play.Text("Juice"));
        Assert.False(Host.Find("JuiceReroll").GetComponent<Button>().interactable);
        Assert.NotNull(Host.Find("AdReroll"));
        Play.NoErrors();
    }

    [Theory]
    [InlineData(ShowResult.Finished, 2, true)]
    [InlineData(ShowResult.Skipped, 0, true)]
    [InlineData(ShowResult.Failed, 0, false)]
    public void AdRerollGivesTwoRerollsOnlyWhenFinishedAndRollsUnlessFailed(ShowResult result, int rerolls, bool rolls)
    {
        RollForge();
        Host.Click("FreeReroll");
        Host.Wait(5f);

        // Finished grants 2 rerolls and rolls, Skipped only rolls, Failed does neither and leaves
        // FinishButton up.
        Advertisement.NextResult = result;
        Host.Click("AdReroll");

        Assert.Equal(rerolls, Services.Profile.Rerolls);
        Assert.Equal(rolls, Host.Find("FinishButton") == null);
        Play.NoErrors();
    }

    [Fact]
    public void SmithingLevelAddsBonusHexes()
    {
        Random.InitState(3);
        var scene = RollForge();
        Assert.InRange(scene.Minigame.hexes.Count(hex => hex.Stat != null), 2, 5);

        Host.Click("FinishButton");
        // Adds the total at index 11 of the exp table, then Init rolls a new board; both bounds on
        // the count of stat hexes rise by 2.
        Services.Profile.AddExp(scene.Skills["Smithing"], (int)PlayerSkill.TotalExpTable[11]);
        scene.Minigame.Init(scene.Items["StoneSword"]);

        Assert.InRange(scene.Minigame.hexes.Count(hex => hex.Stat != null), 4, 7);
    }
}
