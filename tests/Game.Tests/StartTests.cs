/*
 * Checks start-up and platform hooks: the local and mobile starts through Play.Start, intro
 * timing, deep copying of the profile, ProtectedInt arithmetic, and the ad and Google Play Games
 * event stubs. EventCount reads an event through the callback API and waits briefly so the
 * callback can set the count before it is returned.
 */
using System;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.Advertisements;
using Xunit;

public class StartTests
{
    private static ItemSlot Slot(string name)
    {
        return Host.Find(name).GetComponent<ItemSlot>();
    }

    private static ulong EventCount(string id)
    {
        ulong count = 0;
        // If the callback has not run within the wait, 0 is returned.
        PlayGamesPlatform.Instance.Events.FetchEvent(DataSource.ReadCacheOrNetwork, id, (status, e) => count = e.CurrentCount);
        Host.Wait(0.02f);
        return count;
    }

    [Fact]
    public void LocalStartLoadsACopyOfTheDefaultProfileAndShowsTheHud()
    {
        var scene = Play.Start();

        Assert.Equal("Local game", Play.Text("IntroText"));
        Assert.Equal("12", Play.Text("Health"));
        Assert.Equal("100", Play.Text("Essence"));
        Assert.Equal("10", Play.Text("Juice"));
        Assert.Equal("Apple", Slot("2, 1").Type.name);
        Assert.Equal(3, Slot("2, 1").Content.Count);
        Assert.Equal("Sword", scene.Equipment.Weapon.Type.name);
        Assert.Equal(scene.Skills["Melee"], Services.Profile.GetSkill(scene.Skills["Melee"]).Type);

        Host.Click("2, 1");
        Host.Click("ConsumeButton");
        Assert.Equal(2, Slot("2, 1").Content.Count);
        // The default profile's apples still number 3 after eating, so the running profile is a
        // separate copy.
        Assert.Equal(3, scene.DefaultProfile.Inventory[7].item.Count);
        Play.NoErrors();
    }

    [Fact]
    public void TheIntroHidesTheHudUntilItEnds()
    {
        var scene = GameScene.Build(false);
        scene.Start();

        // At 3 seconds the intro is still showing and the Essence label is hidden. By 8 seconds
        // the label shows.
        Host.Wait(3f);
        Assert.Null(Play.Text("Essence"));
        Assert.Equal("Local game", Play.Text("IntroText"));

        Host.Wait(5f);
        Assert.Equal("100", Play.Text("Essence"));
        Play.NoErrors();
    }

    [Fact]
    public void ProfileCopyCarriesSerializedFieldsDeeplyButNotLiveTotals()
    {
        var scene = Play.Start();
        var profile = Services.Profile;
        profile.AddExp(scene.Skills["Melee"], (int)PlayerSkill.TotalExpTable[3]);
        profile.AddEssence(20);

        var copy = profile.Copy();
        // InitData runs on the copy before its skill levels are read.
        copy.InitData();

        Assert.Equal(3, copy.GetSkill(scene.Skills["Melee"]).Level);
        Assert.Same(profile.Inventory[7].item.Type, copy.Inventory[7].item.Type);
        Assert.NotSame(profile.Inventory[7].item, copy.Inventory[7].item);
        Assert.NotSame(profile.Bank[0], copy.Bank[0]);
        Assert.Equal(120, profile.Essence);
        // The 20 essence added at runtime shows in the source, 120, but not in the copy, which
        // reads 100.
        Assert.Equal(100, copy.Essence);
    }

    [Fact]
    public void ProtectedIntKeepsItsSumThroughSplitsAddsAndSubtracts()
    {
        // Seeding UnityEngine.Random makes each run of this test use the same random sequence.
        UnityEngine.Random.InitState(7);
        foreach (var start in new[] { 100, 1, 0, -7 })
        {
            Assert.Equal(start, new ProtectedInt(start).Value);
        }

        var value = new ProtectedInt(100);
        for (int i = 0; i < 1000; i++)
        {
            value.Add(3);
            value.Subtract(1);
        }
        // A thousand rounds of +3 and -1 add 2000 to the starting 100.
        Assert.Equal(2100, value.Value);
    }

    [Fact]
    public void WatchAdShowsTheAdAndLogsEachResult()
    {
        Play.Start();
        var output = new StringWriter();
        var console = Console.Out;
        // Console output is captured to read the ad log. The finally block restores it even if a
        // click throws.
        Console.SetOut(output);
        try
        {
            Host.Click("WatchAd");
            // The first click uses the default result. NextResult is set before each later click.
            Advertisement.NextResult = ShowResult.Skipped;
            Host.Click("WatchAd");
            Advertisement.NextResult = ShowResult.Failed;
            Host.Click("WatchAd");
        }
        finally
        {
            Console.SetOut(console);
        }

        // Empty entries are dropped so a trailing newline adds no line.
        var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(new[]
        {
            "Advertisement shown: StartingRegion", "The ad was successfully shown.",
            "Advertisement shown: StartingRegion", "The ad was skipped before reaching the end.",
            "Advertisement shown: StartingRegion", "Error: The ad failed to be shown."
        }, lines);
        Assert.True(RewardVideo.IsReady(""));
    }

    [Fact]
    public void EatingOnThePhoneCountsAnEventAndShowsTheFetchedCount()
    {
        Play.Start(mobile: true);

        for (int i = 0; i < 2; i++)
        {
            Host.Click("2, 1");
            Host.Click("ConsumeButton");
        }

        // Two apples eaten on the mobile start give an event count of 2 in the debug text.
        Assert.Equal("YOUR_CONSUMED_FOODS_EVENT_ID count: 2", Play.Text("DebugText"));
        Play.NoErrors();
    }

    [Fact]
    public void LevelMilestonesCountOnlyWhenSignedIn()
    {
        var scene = Play.Start();
        Services.Profile.AddExp(scene.Skills["Melee"], (int)PlayerSkill.TotalExpTable[3]);
        PlayGamesPlatform.Instance.Authenticate(null);
        // On the non-mobile start the level 3 milestone is not counted, so the fetched count is 0
        // even after Authenticate.
        Assert.Equal(0ul, EventCount("YOUR_EVENT_ID_LEVEL_3"));

        scene = Play.Start(mobile: true);
        Services.Profile.AddExp(scene.Skills["Melee"], (int)PlayerSkill.TotalExpTable[3]);
        // The mobile start counts the same milestone once, along with the per-skill event.
        Assert.Equal(1ul, EventCount("YOUR_EVENT_ID_LEVEL_3"));
        Assert.Equal(1ul, EventCount("SKILL_MELEE"));
        Assert.Equal("YOUR_EVENT_ID_LEVEL_3 count: 1", Play.Text("DebugText"));
        Play.NoErrors();
    }
}
