using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the worlds pushed by effect regions over the base world the scene starts with. The top
/// world sets the fog colour, and the topmost one with a landscape colour colours the landscape
/// material of TileFactory.
/// </summary>
public class WorldManager : MonoBehaviour
{
    private readonly List<WorldData> worlds = new List<WorldData>();

    private void Awake()
    {
        Services.WorldManager = this;
    }

    private void Start()
    {
        // Read after every Awake, so TileFactory has registered itself.
        KeepBaseWorld();
    }

    public void PushWorld(WorldData world)
    {
        KeepBaseWorld();
        worlds.Add(world);
        Apply();
    }

    /// <summary>
    /// The base world is never popped, so an exit after a reset changes nothing.
    /// </summary>
    public void PopWorld()
    {
        KeepBaseWorld();
        if (worlds.Count > 1)
        {
            worlds.RemoveAt(worlds.Count - 1);
            Apply();
        }
    }

    public void ResetWorld()
    {
        KeepBaseWorld();
        worlds.RemoveRange(1, worlds.Count - 1);
        Apply();
    }

    private Material LandscapeMaterial
    {
        get { return Services.TileFactory != null ? Services.TileFactory.material : null; }
    }

    private void KeepBaseWorld()
    {
        if (worlds.Count > 0)
        {
            return;
        }

        var material = LandscapeMaterial;
        Color? landscape = null;
        if (material != null)
        {
            landscape = material.color;
        }
        worlds.Add(new WorldData(RenderSettings.fogColor, landscape));
    }

    private void Apply()
    {
        RenderSettings.fogColor = worlds[worlds.Count - 1].FogColor;

        var material = LandscapeMaterial;
        if (material == null)
        {
            return;
        }

        for (int i = worlds.Count - 1; i >= 0; i--)
        {
            if (worlds[i].LandscapeColor.HasValue)
            {
                material.color = worlds[i].LandscapeColor.Value;
                return;
            }
        }
    }
}
