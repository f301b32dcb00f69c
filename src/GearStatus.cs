/// <summary>
/// Whether a gear slot holds an item, as reported to the stats bar.
/// </summary>
public enum GearStatus
{
    Empty,
    Equipped
}
