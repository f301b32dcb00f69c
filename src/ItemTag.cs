/// <summary>
/// Tags of an item type, which decide the slots it fits; None stands for no tag found.
/// </summary>
public enum ItemTag
{
    None,
    Weapon,
    RangedWeapon,
    Helmet,
    Body,
    Legs,
    Pick,
    Axe,
    Utility,
    Arrows,
    Bullets
}
