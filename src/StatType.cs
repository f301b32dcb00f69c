/// <summary>
/// The stats of the player and its gear; CombatStat.StatNames holds a display name for each.
/// </summary>
public enum StatType
{
    Life,
    Armor,
    Damage,
    EnergyDamage,
    AcidDamage,
    AttackSpeed,
    MiningStrength,
    CuttingStrength,
    MovementSpeed,
    AttackRange
}
