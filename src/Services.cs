using UnityEngine;

/// <summary>
/// Global registry of shared game systems held as settable static properties. Each is null until
/// some code assigns it, which is why callers such as QuestItems check for null.
/// </summary>
public static class Services
{
    public static TileFactory TileFactory { get; set; }
    public static TaskManager TaskManager { get; set; }
    public static DataTypeLookup DataLookup { get; set; }
    public static PlayerProfile Profile { get; set; }
    public static InAppPurchase InAppPurchase { get; set; }
    public static RewardVideo RewardVideo { get; set; }
    public static WorldManager WorldManager { get; set; }
    public static UIStack UIStack { get; set; }
    public static ConfirmationPresenter Confirmation { get; set; }
    public static Inventory Inventory { get; set; }
    public static EquipmentPresenter Equipment { get; set; }
}
