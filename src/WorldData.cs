using UnityEngine;

/// <summary>
/// The look of a world: its fog colour, and its landscape colour or none to keep the one beneath.
/// </summary>
public class WorldData
{
    public readonly Color FogColor;
    public readonly Color? LandscapeColor;

    public WorldData(Color fogColor, Color? landscape)
    {
        FogColor = fogColor;
        LandscapeColor = landscape;
    }
}
