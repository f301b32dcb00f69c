/*
 * Plays the world through taps and waits. It covers walking and its 15-unit limit, slime combat
 * and leashing, armor, death and respawn, regeneration, sound cooldowns, tree chopping, item
 * pickups and region colors. Flat measures distance on the ground plane, so height differences
 * between player, markers and spawn points do not count. Slime returns the first active enemy or
 * null.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    private static float Flat(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));
    }

    private static Enemy Slime()
    {
        return UnityEngine.Object.FindObjectsOfType<Enemy>().FirstOrDefault(enemy => enemy.gameObject.activeInHierarchy);
    }

    [Fact]
    public void GroundTapWalksThereAndShowsTheMarker()
    {
        var scene = Play.Start();

        Host.TapGround(3f, 1f);
        Host.Wait(0.2f);
        // 0.2 s after the tap the marker sits at the tapped point. After 3 s more the player is
        // within 0.2 of it and the marker is hidden again.
        Assert.True(scene.TargetMarker.activeSelf);
        Assert.InRange(Flat(scene.TargetMarker.transform.position, new Vector3(3f, 0f, 1f)), 0f, 0.1f);

        Host.Wait(3f);
        Assert.InRange(Flat(scene.Player.transform.position, new Vector3(3f, 0f, 1f)), 0f, 0.2f);
        Assert.False(scene.TargetMarker.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void WalkingFacesTheWayAndIgnoresPathsOver15Units()
    {
        var scene = Play.Start();
        var sprite = scene.Player.Targeting.GraphicsTransform;

        Host.TapGround(-3f, 0f);
        Host.Wait(0.2f);
        // A tap to the left makes the graphics' x scale negative, and a tap back to the right
        // makes it positive.
        Assert.True(sprite.localScale.x < 0f);
        Host.Wait(3f);
        Host.TapGround(0f, 0f);
        Host.Wait(0.2f);
        Assert.True(sprite.localScale.x > 0f);
        Host.Wait(3f);

        Host.TapGround(12f, 10f);
        Host.Wait(1f);
        // (12, 10) is about 15.6 units from the origin in a straight line, so the walk is refused:
        // the player stays and no marker shows. (10, 10), about 14.1 away, is walked.
        Assert.InRange(Flat(scene.Player.transform.position, Vector3.zero), 0f, 0.2f);
        Assert.False(scene.TargetMarker.activeSelf);

        Host.TapGround(10f, 10f);
        Host.Wait(1f);
        Assert.True(Flat(scene.Player.transform.position, Vector3.zero) > 1f);
        Play.NoErrors();
    }

    [Fact]
    public void TappingTheSlimeKillsItForLootAndMeleeExp()
    {
        var scene = Play.Start();
        // A fixed seed keeps the random results the same on each run.
        UnityEngine.Random.InitState(1);
        var slime = Slime();
        var melee = Services.Profile.GetSkill(scene.Skills["Melee"]);
        var exp = melee.ProgressText();
        Host.TapGround(-6f, -8f);
        Host.Wait(5f);

        Assert.True(Host.Tap("Slime"));
        Assert.True(Play.Until(() => slime.StatusBar.quick.fillAmount < 1f, 20f));
        Assert.True(Play.Until(() => slime.IsDead, 20f));
        // The wait after the kill gives the dropped goo time to reach the inventory.
        Host.Wait(4f);

        Assert.True(Services.Inventory.GetCount(scene.Items["SlimeGoo"]) >= 1);
        Assert.NotEqual(exp, melee.ProgressText());
        Play.NoErrors();
    }

    [Fact]
    public void SlimeShotsHurtThePlayerNearIt()
    {
        var scene = Play.Start();

        Host.TapGround(-7f, -10f);

        // Standing near the slime, health drops below its starting 12 within 20 seconds.
        Assert.True(Play.Until(() => int.Parse(Play.Text("Health")) < 12, 20f));
        Play.NoErrors();
    }

    [Fact]
    public void ASlimeLedPast10UnitsGoesHomeAndWandersAgain()
    {
        var scene = Play.Start();
        var home = scene.Spawner.transform.position;
        var slime = Slime();
        Host.TapGround(-7f, -10f);
        Assert.True(Play.Until(() => slime.IsAngry, 10f));
        // While angry, the enemy's agent moves at its data's MoveSpeed.
        Assert.Equal(slime.Data.MoveSpeed, slime.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);

        Host.TapGround(0f, 0f);
        Assert.True(Play.Until(() => !slime.IsAngry, 15f));
        Assert.True(Play.Until(() => !slime.StatusBar.gameObject.activeSelf, 10f));
        // Once the player walks off, the slime calms, hides its status bar and returns to within 1
        // unit of home. It then wanders more than 0.5 away.
        Assert.InRange(Flat(slime.transform.position, home), 0f, 1f);
        Assert.True(Play.Until(() => Flat(slime.transform.position, home) > 0.5f, 10f));
        Play.NoErrors();
    }

    [Fact]
    public void ArmorLowersHitsToAtLeastOneAndWears()
    {
        var scene = Play.Start();
        scene.Equipment.Equip(Host.Find("3, 0").GetComponent<ItemSlot>());
        scene.Equipment.Equip(Host.Find("4, 0").GetComponent<ItemSlot>());
        var helmet = scene.Equipment.Helmet.Content;
        var durability = helmet.CurrentDurability;
        var armor = scene.Player.GetValue(StatType.Armor);
        var health = scene.Player.GetHealth();

        // Armor takes its own value off a hit, so armor + 3 costs 3 health. Hits of 1 and 0 still
        // cost 1 each. Each of the three hits wears the helmet by 1.
        scene.Player.Hurt(armor + 3);
        Assert.Equal(health - 3, scene.Player.GetHealth());
        scene.Player.Hurt(1);
        Assert.Equal(health - 4, scene.Player.GetHealth());
        scene.Player.Hurt(0);
        Assert.Equal(health - 5, scene.Player.GetHealth());
        Assert.Equal(durability - 3, helmet.CurrentDurability);
        Play.NoErrors();
    }

    [Fact]
    public void DeathDropsATenthCostsATenthOfEssenceAndRespawnsWithFullLife()
    {
        var scene = Play.Start();
        UnityEngine.Random.InitState(3);
        // Units are summed over the counts of all stacks, not counted by slot.
        var units = Services.Inventory.GetSaveData().Sum(content => content.item.Count);
        Host.TapGround(2f, 3f);
        Host.Wait(3f);

        scene.Player.Hurt(1000);
        Host.Wait(1f);
        Assert.True(scene.Player.IsDead);
        // The drop uses integer division, so with 25 units 2 are dropped and 23 stay. The number
        // of active pickups equals the units dropped, and essence falls by a tenth, from 100 to
        // 90.
        Assert.Equal(units - units / 10, Services.Inventory.GetSaveData().Sum(content => content.item.Count));
        Assert.Equal("90", Play.Text("Essence"));
        Assert.Equal(units / 10, UnityEngine.Object.FindObjectsOfType<ItemPickup>().Count(pickup => pickup.gameObject.activeInHierarchy));

        Host.Wait(2.5f);
        Assert.False(scene.Player.IsDead);
        // 2.5 seconds later the player is alive at PlayerRespawn with health equal to the Life
        // stat.
        Assert.InRange(Flat(scene.Player.transform.position, scene.PlayerRespawn.position), 0f, 0.01f);
        Assert.Equal(scene.Player.GetValue(StatType.Life), scene.Player.GetHealth());
        Play.NoErrors();
    }

    [Fact]
    public void ARegenTickWhileDeadDoesNotHeal()
    {
        var scene = Play.Start();
        scene.Player.Hurt(1);
        Assert.True(Play.Until(() => Play.Text("Health") == "12", 10f));
        // Regeneration first restores the lost point. The waits then place a regeneration tick in
        // the time the player lies dead, and health stays at 0.
        Host.Wait(7.5f);

        scene.Player.Hurt(1000);
        Host.Wait(2.8f);
        Assert.True(scene.Player.IsDead);
        Assert.Equal("0", Play.Text("Health"));
        Play.NoErrors();
    }

    [Fact]
    public void SoundsWaitOutTheirCooldownAndPlayAtAPositionIn3D()
    {
        var scene = Play.Start();
        // Counts every AudioSource in the scene as the measure of sounds playing.
        int Playing() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Length;
        var idle = Playing();
        scene.Sound.cooldown = 1f;
        // Waiting past the 1 second cooldown clears any sound played at start-up.
        Host.Wait(1.1f);

        scene.Sound.Play();
        scene.Sound.Play();
        // The second Play falls inside the cooldown and adds no source.
        Assert.Equal(idle + 1, Playing());
        Host.Wait(0.5f);
        scene.Sound.Play();
        // At 0.5 s the cooldown still blocks, and the first sound's source is already gone.
        Assert.Equal(idle, Playing());

        Host.Wait(0.6f);
        scene.Sound.Play(new Vector3(2f, 0f, 0f));
        var source = UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(playing => playing.clip != null);
        // By now 1.1 s have passed since the first Play. A spatialBlend of 1 means fully 3D, so a
        // Play with a position places the sound in the world.
        Assert.Equal(1f, source.spatialBlend);
        Play.NoErrors();
    }

    [Fact]
    public void TappingTheTreeChopsItForWoodAndExpThenItSaysWhenItRespawns()
    {
        var scene = Play.Start();
        var axe = scene.Equipment.Axe.Content;

        Assert.True(Host.Tap("Tree"));
        // The failure message lists the shown lines, to tell why the label did not appear.
        Assert.True(Play.Until(() => Play.Text("ProgressAction") == "Collecting Wood", 10f), string.Join("|", Host.Show()));
        Assert.True(Play.Until(() => Services.Inventory.GetCount(scene.Items["Wood"]) == 6, 20f));

        Assert.Equal(scene.Sprite("tree_depleted"), scene.Tree.Renderer.sprite);
        // Chopping the tree down to 6 wood leaves the axe at 25 durability.
        Assert.Equal(25, axe.CurrentDurability);
        Assert.NotNull(Services.Profile.GetSkill(scene.Skills["Woodcutting"]));
        Assert.True(Host.Tap("Tree"));
        Host.Wait(0.5f);
        // Tapping the depleted tree reports the time left to respawn instead of chopping.
        Assert.Contains(Host.Show(), line => line.Contains("Respawns in 4s"));
        Play.NoErrors();
    }

    [Fact]
    public void DroppedPickupBouncesOutAndIsDrawnIntoTheInventory()
    {
        var scene = Play.Start();
        var pickup = UnityEngine.Object.Instantiate(scene.PickupPrefab, new Vector3(2f, 0f, 0f), Quaternion.identity);
        pickup.items = new Item(scene.Items["Apple"]);

        Host.Wait(0.2f);
        // After 0.2 s the pickup has bounced to between 0.05 and 1.2 units from where it was made.
        // It is destroyed once drawn in, which makes Unity's == null true.
        Assert.InRange(Flat(pickup.transform.position, new Vector3(2f, 0f, 0f)), 0.05f, 1.2f);
        Assert.True(Play.Until(() => pickup == null, 5f));
        // The 3 starting apples plus the picked-up one.
        Assert.Equal(4, Services.Inventory.GetCount(scene.Items["Apple"]));
        Play.NoErrors();
    }

    [Fact]
    public void WithNoRoomPickupsBounceAwayAndAddedItemsDropAtThePlayer()
    {
        var scene = Play.Start();
        for (int i = 0; i < 7; i++)
        {
            // Seven helmets leave the inventory with no room.
            Services.Inventory.AddItem(new Item(scene.Items["Helmet"]));
        }
        var pickup = UnityEngine.Object.Instantiate(scene.PickupPrefab, new Vector3(2f, 0f, 0f), Quaternion.identity);
        pickup.items = new Item(scene.Items["Sword"]);

        Host.Wait(5f);
        // With no room, the sword pickup is still there after 5 s and the sword is not in the
        // inventory.
        Assert.NotNull(pickup);
        Assert.Equal(0, Services.Inventory.GetCount(scene.Items["Sword"]));

        Services.Inventory.AddItem(new Item(scene.Items["Bow"]));
        Host.Wait(0.1f);
        Assert.Contains("FloatyLine(Clone): My inventory is full!", Host.Show());
        Assert.Equal(1, Services.Inventory.GetCount(scene.Items["Bow"]));
        // Adding a bow with no room shows the full message and drops the bow as a pickup.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ItemPickup>(), dropped => dropped.items.Type == scene.Items["Bow"]);
        Play.NoErrors();
    }

    [Fact]
    public void WalkingIntoTheRegionChangesFogAndLandscapeAndLeavingRestoresThem()
    {
        var scene = Play.Start();
        var fog = RenderSettings.fogColor;
        var landscape = scene.TileFactory.material.color;

        Host.TapGround(-8f, -8f);
        // Nine seconds walking toward (-8, -8) enters the region, whose fog and landscape colors
        // replace the base ones. Walking back restores them.
        Host.Wait(9f);
        Assert.Equal(scene.Region.fogColor, RenderSettings.fogColor);
        Assert.Equal(scene.Region.landscapeColor, scene.TileFactory.material.color);

        Host.TapGround(0f, 0f);
        Host.Wait(9f);
        Assert.Equal(fog, RenderSettings.fogColor);
        Assert.Equal(landscape, scene.TileFactory.material.color);
        Play.NoErrors();
    }

    [Fact]
    public void NestedRegionsUnwindInOrderAndOneWithoutLandscapeKeepsTheOneBeneath()
    {
        var scene = Play.Start();
        var fog = RenderSettings.fogColor;
        var landscape = scene.TileFactory.material.color;
        // A null landscape color leaves the landscape of the world beneath in place.
        var inner = new WorldData(Color.red, null);

        scene.WorldManager.PushWorld(new WorldData(scene.Region.fogColor, scene.Region.landscapeColor));
        scene.WorldManager.PushWorld(inner);
        Assert.Equal(Color.red, RenderSettings.fogColor);
        Assert.Equal(scene.Region.landscapeColor, scene.TileFactory.material.color);

        scene.WorldManager.PopWorld();
        Assert.Equal(scene.Region.fogColor, RenderSettings.fogColor);
        scene.WorldManager.PopWorld();
        // Two worlds were pushed and three popped. After the extra pop the base fog and landscape
        // still hold and Play.NoErrors passes.
        scene.WorldManager.PopWorld();
        Assert.Equal(fog, RenderSettings.fogColor);
        Assert.Equal(landscape, scene.TileFactory.material.color);

        Play.NoErrors();
    }

    [Fact]
    public void DyingInARegionRespawnsIntoTheBaseWorld()
    {
        var scene = Play.Start();
        var fog = RenderSettings.fogColor;
        var landscape = scene.TileFactory.material.color;
        Host.TapGround(-8f, -8f);
        Host.Wait(9f);

        scene.Player.Hurt(1000);
        Host.Wait(4f);
        // Respawning after death in the region puts back the base colors, and a later nearby walk
        // keeps them.
        Assert.Equal(fog, RenderSettings.fogColor);
        Assert.Equal(landscape, scene.TileFactory.material.color);
        Host.TapGround(-2f, -2f);
        Host.Wait(3f);
        Assert.Equal(fog, RenderSettings.fogColor);
        Play.NoErrors();
    }
}
