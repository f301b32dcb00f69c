/// <summary>
/// What an interaction step asks of the player: stop, or keep going with the given tool.
/// </summary>
public enum InteractionResult
{
    Done,
    WeaponHit,
    AxeHit,
    PickaxeHit,
    StrengthTooLow
}
