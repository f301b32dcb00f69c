/// <summary>
/// What a store item is paid with. ShopItemCard indexes CurrencyIcons by this value, so the shown
/// currencies come first; Hidden shows no icon.
/// </summary>
public enum CurrencyType
{
    Essence,
    SpaceJuice,
    Hidden
}
