/*
 * Exercises quests and respawn timers held by the task manager. Helpers find a task by a detail's
 * DetailId, move a RespawnTask's StartTime to set how long is left, and read speech from
 * floaty-line objects listed by Host.Show. Tests then advance time with Host.Wait or Play.Until
 * and check sprites, enemies, inventory and whether tasks exist.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TaskTests
{
    private static bool Said(string line)
    {
        return Host.Show().Contains("FloatyLine(Clone): " + line);
    }

    private static string Id(Component detail)
    {
        return detail.GetComponent<IdentifiedMapDetail>().DetailId;
    }

    private static void Expire(Component owner, double secondsLeft)
    {
        var task = (RespawnTask)Services.TaskManager.GetTask(Id(owner));
        // StartTime is set so that StartTime + Duration = now + secondsLeft. So 1 leaves one
        // second, 0 makes the task due now, and -1 means it ran out a second ago.
        task.StartTime = DateTime.Now - task.Duration + TimeSpan.FromSeconds(secondsLeft);
    }

    private static void Deplete(GameScene scene, Resource resource)
    {
        // The loop has no limit and ends only when the resource reports Done.
        while (resource.AddProgress(scene.Player) != InteractionResult.Done)
        {
        }
    }

    private static Enemy LiveSlime()
    {
        // Returns null when every enemy is dead or inactive.
        return UnityEngine.Object.FindObjectsOfType<Enemy>().FirstOrDefault(enemy => enemy.gameObject.activeInHierarchy && !enemy.IsDead);
    }

    [Fact]
    public void QuestGiverTellsTheQuestTakesTheItemsRewardsAndGoesOnToTheNext()
    {
        var scene = Play.Start();
        Assert.True(Said("Psst! Over here!"));

        Assert.True(Host.Tap("QuestGiver"));
        Assert.True(Play.Until(() => Said("Bring me their goo."), 10f));
        Assert.True(Play.Until(() => Said("I need:"), 5f));
        Host.Tap("QuestGiver");
        Host.Wait(1f);
        // Tapping without the goo leaves the giver repeating what it needs.
        Assert.True(Said("I need:"));

        Services.Inventory.AddItem(new Item(scene.Items["SlimeGoo"]) { Count = 2 });
        Host.Tap("QuestGiver");
        Assert.True(Play.Until(() => Said("Thank you!"), 2f));
        // The two goo are taken at hand-in, but the rewards arrive later, so they are polled.
        Assert.Equal(0, Services.Inventory.GetCount(scene.Items["SlimeGoo"]));
        Assert.True(Play.Until(() => Services.Inventory.GetCount(scene.Items["Apple"]) == 5
            && Services.Inventory.GetCount(scene.Items["EssenceOrb"]) == 2, 10f));
        Assert.True(Play.Until(() => Said("My fence is broken."), 10f));
        // The quest index lives in the giver's QuestStateTask and is now 1.
        Assert.Equal(1, ((QuestStateTask)Services.TaskManager.GetTask(Id(scene.QuestGiver))).QuestIndex);
        Play.NoErrors();
    }

    [Fact]
    public void AfterTheLastQuestTheGiverHasNothingMore()
    {
        var scene = Play.Start();
        scene.QuestGiver.SetQuestIndex(1);
        Assert.True(Said("One more thing..."));

        Host.Tap("QuestGiver");
        Assert.True(Play.Until(() => Said("I need:"), 10f));
        Host.Tap("QuestGiver");
        Assert.True(Play.Until(() => Said("Splendid!"), 2f));
        Assert.Equal(1, Services.Inventory.GetCount(scene.Items["Wood"]));
        Assert.True(Play.Until(() => Services.Inventory.GetCount(scene.Items["JuiceFlask"]) == 2, 5f));
        Host.Wait(3f);

        Host.Tap("QuestGiver");
        Assert.True(Play.Until(() => Said("I have nothing more for you."), 2f));
        // After the last quest the index stays at 2 and the giver has nothing more.
        Assert.Equal(2, scene.QuestGiver.QuestIndex);
        Play.NoErrors();
    }

    [Fact]
    public void AResourceAndAnEnemyRespawnAfterTheirTimeAndNotBefore()
    {
        var scene = Play.Start();
        Deplete(scene, scene.Tree);
        LiveSlime().Hurt(100);
        Host.Wait(1f);

        Expire(scene.Tree, 1);
        Expire(scene.Spawner, 1);
        Host.Wait(0.2f);
        Assert.Equal(scene.Sprite("tree_depleted"), scene.Tree.Renderer.sprite);
        // With 1 second left, 0.2 s later the tree is still depleted and no slime is alive.
        Assert.Null(LiveSlime());

        Expire(scene.Tree, 0);
        Expire(scene.Spawner, 0);
        Host.Wait(0.1f);
        Assert.NotEqual(scene.Sprite("tree_depleted"), scene.Tree.Renderer.sprite);
        Assert.Null(Services.TaskManager.GetTask(Id(scene.Tree)));
        Assert.Equal(scene.Spawner.transform.position, LiveSlime().transform.position);
        // Once due, each object respawns, the slime at its spawner's position, and its task is
        // removed.
        Assert.Null(Services.TaskManager.GetTask(Id(scene.Spawner)));
        Play.NoErrors();
    }

    [Fact]
    public void AnEnemyDueNearThePlayerWaitsTenSecondsMore()
    {
        var scene = Play.Start();
        LiveSlime().Hurt(100);
        // The player is moved next to the spawner before the timer runs out.
        scene.Player.Movement.Warp(new Vector3(-6f, 0f, -10f));

        Expire(scene.Spawner, 0);
        Host.Wait(0.1f);

        Assert.Null(LiveSlime());
        var task = (RespawnTask)Services.TaskManager.GetTask(Id(scene.Spawner));
        // The respawn is put off: the task remains and its Duration becomes 10 seconds.
        Assert.Equal(TimeSpan.FromSeconds(10), task.Duration);
        Play.NoErrors();
    }

    [Fact]
    public void RespawnTimersComeBackWithTheSaveAndOnesThatRanOutMeanwhileAreGone()
    {
        var scene = Play.Start(mobile: true);
        scene.Equipment.Equip(Host.Find("2, 0").GetComponent<ItemSlot>());
        Deplete(scene, scene.Tree);
        Deplete(scene, scene.Rock);
        // The rock's timer has already run out before the restart.
        Expire(scene.Rock, -1);
        Engine.Pause(true);

        // Restarting on the same device brings back the tree's timer. The rock's expired timer is
        // gone and the rock is restored.
        scene = Play.Start(mobile: true, sameDevice: true);

        Assert.Equal(scene.Sprite("tree_depleted"), scene.Tree.Renderer.sprite);
        Assert.NotEqual(scene.Sprite("rock_depleted"), scene.Rock.Renderer.sprite);
        Assert.Null(Services.TaskManager.GetTask(Id(scene.Rock)));
        Expire(scene.Tree, 0);
        Host.Wait(0.1f);
        Assert.NotEqual(scene.Sprite("tree_depleted"), scene.Tree.Renderer.sprite);
        Play.NoErrors();
    }
}
