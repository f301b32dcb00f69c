// Shared steps of the tests: a fresh scene, started and played as the player would.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>
    /// Builds and starts the scene and runs the intro until the UI shows.
    /// </summary>
    public static GameScene Start(bool mobile = false, bool sameDevice = false)
    {
        var scene = GameScene.Build(mobile, sameDevice);
        scene.Start();
        Host.Wait(8f);
        return scene;
    }

    /// <summary>
    /// The text an active Text of that name shows, or null.
    /// </summary>
    public static string Text(string name)
    {
        return Host.Show().FirstOrDefault(line => line.StartsWith(name + ": "))?.Substring(name.Length + 2);
    }

    public static void NoErrors()
    {
        Assert.Empty(Engine.Exceptions);
    }
}
