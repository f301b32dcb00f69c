/// <summary>
/// The saved place of an equipment slot: one value per entry of EquipmentPresenter's allSlots, in
/// the same order.
/// </summary>
public enum EquipmentSlotOrder
{
    Weapon,
    Helmet,
    Armor,
    Mobility,
    Pick,
    Axe,
    Ammo,
    Utility1,
    Utility2,
    Utility3
}
