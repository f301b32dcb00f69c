/// <summary>
/// The state of the player's gear that the stats bar shows: a status per gear slot and the ammo.
/// </summary>
public class EquipmentReport
{
    public GearStatus Weapon;
    public GearStatus Pickaxe;
    public GearStatus Axe;
    public GearStatus Helmet;
    public GearStatus Body;
    public GearStatus Boots;
    public int AmmoCount;
    public bool RangedWeapon;
}
