// Shared steps of the tests: a fresh scene, started and played as the player would.
using System;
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

    /// <summary>
    /// Runs frames until the condition holds, for at most the given seconds.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (float waited = 0f; waited < seconds; waited += 0.1f)
        {
            if (condition())
            {
                return true;
            }
            Host.Wait(0.1f);
        }
        return condition();
    }

    public static void NoErrors()
    {
        Assert.Empty(Engine.Exceptions);
    }
}
