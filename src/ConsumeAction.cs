/// <summary>
/// What a ConsumeEffect does when its item is consumed.
/// </summary>
public enum ConsumeAction
{
    InstantHeal,
    AddBonusForDuration,
    InstantEssence,
    InstantJuice
}
