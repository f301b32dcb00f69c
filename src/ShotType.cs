/// <summary>
/// How ProjectileSystem fires a shot.
/// </summary>
public enum ShotType
{
    Single,
    Radial,
    Spread
}
