/*
 * Plays inventory, equipment and bank actions on a freshly started scene, by drags between named
 * slots, clicks in item details and direct Inventory and Equipment calls, then reads slot
 * contents, shown texts and player stats. Grid slots are named "x, y", bank slots "Bank x, y" and
 * equipment slots by their role. Slot and TypeIn read whatever a slot holds at the moment of the
 * assertion, and Engine.Step runs one frame before state the player refreshes is read.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    private static ItemSlot Slot(string name)
    {
        return Host.Find(name).GetComponent<ItemSlot>();
    }

    private static string TypeIn(string slot)
    {
        // Null for an empty slot, through the null-conditional on Content.
        return Slot(slot).Content?.Type.name;
    }

    [Fact]
    public void DragsMoveAndSwapAndTheDetailsConsumeAnOrb()
    {
        Play.Start();

        // Apples move from 2, 1 into the empty 1, 3, the wood in 1, 2 and the stone in 2, 2 trade
        // places, and the click opens the bow's details.
        Host.Drag("2, 1", "1, 3");
        Host.Drag("1, 2", "2, 2");
        Host.Click("0, 0");

        Assert.Null(Slot("2, 1").Content);
        Assert.Equal(3, Slot("1, 3").Content.Count);
        Assert.Equal(("Stone", "Wood"), (TypeIn("1, 2"), TypeIn("2, 2")));
        Assert.Equal("Bow", Play.Text("ItemName"));
        Assert.Equal("Shoots arrows.", Play.Text("ItemDescription"));
        Assert.Equal("Durability: 50 / 50", Play.Text("ItemDurability"));
        Assert.Equal("Contains 12 essence", Play.Text("ItemEssence"));
        // Host.Show lists active texts as "Name: text", so an instantiated stat line appears under
        // its clone name.
        Assert.Contains("StatLine(Clone): +40 attack range", Host.Show());

        Host.Click("CloseDetails");
        Host.Click("4, 1");
        // The orb in 4, 1 adds 50 essence, 100 to 150, and its slot empties.
        Host.Click("ConsumeButton");

        Assert.Equal("150", Play.Text("Essence"));
        Assert.Null(Slot("4, 1").Content);
        Play.NoErrors();
    }

    [Fact]
    public void AddedItemsTopUpStacksBeforeTakingAnEmptySlot()
    {
        var scene = Play.Start();

        // 4 wood in 1, 2 plus 18 added: 16 fill 1, 2 to the limit of 20 and 2 go to the empty 1,
        // 3; AddItem returns the first slot it touched.
        var first = scene.Inventory.AddItem(new Item(scene.Items["Wood"]) { Count = 18 });

        Assert.Same(Slot("1, 2"), first);
        Assert.Equal(20, Slot("1, 2").Content.Count);
        Assert.Equal(2, Slot("1, 3").Content.Count);
        Assert.Equal(22, scene.Inventory.GetCount(scene.Items["Wood"]));
    }

    [Fact]
    public void DragsMergeToTheStackLimitAndSlotTagsRefuseOrSwap()
    {
        var scene = Play.Start();
        Slot("3, 3").SilentFill(new Item(scene.Items["Wood"]) { Count = 18 });
        Host.Click("EquipmentTab");

        // 18 wood dropped on 4 tops the target to 20 and leaves 2 behind. An apple in HelmetSlot
        // is refused. The sword cannot swap into 2, 1, since the apple would land in WeaponSlot,
        // but bow and sword do swap.
        Host.Drag("3, 3", "1, 2");
        Host.Drag("2, 1", "HelmetSlot");
        Host.Drag("WeaponSlot", "2, 1");
        Host.Drag("0, 0", "WeaponSlot");

        Assert.Equal((20, 2), (Slot("1, 2").Content.Count, Slot("3, 3").Content.Count));
        Assert.Null(Slot("HelmetSlot").Content);
        Assert.Equal("Apple", TypeIn("2, 1"));
        Assert.Equal(("Sword", "Bow"), (TypeIn("0, 0"), TypeIn("WeaponSlot")));
        Play.NoErrors();
    }

    [Fact]
    public void ARefusedDragLeavesTheSlotFollowingItsItem()
    {
        var scene = Play.Start();
        Host.Click("EquipmentTab");
        Host.Drag("WeaponSlot", "2, 1");

        // After the refused drag, breaking the worn sword must still empty WeaponSlot and raise
        // the warning, so the slot kept following its item.
        scene.Player.Equipment.DamageWeapon(50);
        Engine.Step();

        Assert.Null(Slot("WeaponSlot").Content);
        Assert.NotNull(Host.Find("NoWeapon"));
    }

    [Fact]
    public void BreakAsksFirstAndTurnsTheItemIntoEssence()
    {
        Play.Start();

        Host.Click("0, 0");
        Host.Click("DestroyButton");
        // The question quotes the bow's 12 essence; cancel keeps the bow, and confirming turns it
        // into essence, 100 to 112.
        Assert.Equal("Are you sure you wish to break this item into 12 essence?", Play.Text("Question"));
        Host.Click("CancelButton");
        Assert.Equal("Bow", TypeIn("0, 0"));

        Host.Click("0, 0");
        Host.Click("DestroyButton");
        Host.Click("ConfirmButton");

        Assert.Null(Slot("0, 0").Content);
        Assert.Equal("112", Play.Text("Essence"));
        Play.NoErrors();
    }

    [Fact]
    public void ConsumingHealsBuffsForItsDurationAndAddsJuice()
    {
        var scene = Play.Start();
        // Health goes from 3 to 8, the item in 3, 1 lifts damage from 4 to 6 until the 31 s wait
        // ends it, and the flask adds 5 juice to the 10.
        scene.Player.SetLife(3);

        Host.Click("2, 1");
        Host.Click("ConsumeButton");
        Host.Click("3, 1");
        Host.Click("ConsumeButton");
        Host.Click("0, 2");
        Host.Click("ConsumeButton");

        Assert.Equal("8", Play.Text("Health"));
        Assert.Equal(6, scene.Player.GetValue(StatType.Damage));
        Assert.Equal("15", Play.Text("Juice"));
        Assert.Equal((2, 1), (Slot("2, 1").Content.Count, Slot("3, 1").Content.Count));
        Host.Wait(31f);
        Assert.Equal(4, scene.Player.GetValue(StatType.Damage));
        Play.NoErrors();
    }

    [Fact]
    public void EssenceValueAddsTheRecipeSplitsTheCraftedCountAndFollowsDurability()
    {
        var scene = Play.Start();
        var plank = scene.Items["Plank"];

        // A plank gives 3 at argument 10, 1 at 1 and 0 at 0, and 2 once CraftedCount is 2. Adding
        // plank to wood's recipe closes a cycle, and the value must still come back positive.
        Assert.Equal(3, plank.GetEssenceValue(10));
        Assert.Equal(3, scene.Items["StoneSword"].GetEssenceValue(10));
        Assert.Equal(1, plank.GetEssenceValue(1));
        Assert.Equal(0, plank.GetEssenceValue(0));
        plank.CraftedCount = 2;
        Assert.Equal(2, plank.GetEssenceValue(10));
        scene.Items["Wood"].Crafting2Recipy.Add(new ItemType.MaterialCost { Amount = 1, ItemType = plank });
        Assert.True(plank.GetEssenceValue(10) > 0);

        // A sword at durability 15 gives 3, 20 arrows give 20, and 9 apples at argument 2 give 4.
        Assert.Equal(3, new Item(scene.Items["Sword"]) { CurrentDurability = 15 }.GetEssenceValue());
        Assert.Equal(20, new Item(scene.Items["Arrow"]) { Count = 20 }.GetEssenceValue());
        Assert.Equal(4, new Item(scene.Items["Apple"]) { Count = 9 }.GetEssenceValue(2));
    }

    [Fact]
    public void EquipmentWarningIsOffWithAWeaponWornAndOnWithTheSlotEmpty()
    {
        Play.Start();
        // At start a weapon is worn and no helmet is.
        Assert.Null(Host.Find("NoWeapon"));
        Assert.NotNull(Host.Find("NoHelmet"));

        Host.Click("EquipmentTab");
        Host.Drag("WeaponSlot", "3, 3");
        Assert.NotNull(Host.Find("NoWeapon"));

        Host.Click("0, 0");
        Host.Click("EquipButton");
        // The bow goes on through its details, then the 10 arrows from 1, 0 fill the ammo slot.
        Host.Drag("1, 0", "AmmoSlot");

        Assert.Equal("Bow", TypeIn("WeaponSlot"));
        Assert.Null(Host.Find("NoWeapon"));
        Assert.Equal("10", Play.Text("Ammo"));
        Play.NoErrors();
    }

    [Fact]
    public void GearRecomputesStatsRangeAndSprites()
    {
        var scene = Play.Start();
        // Starting values: life 12, armor 1, targeting range 2.
        Assert.Equal((12, 1, 2f), (scene.Player.GetValue(StatType.Life), scene.Player.GetValue(StatType.Armor), scene.Player.Targeting.Range));

        // Equipping the bow from 0, 0 sends the worn sword back there. With all three worn, life
        // is 17, armor 4, movement speed 20 and range 4.
        scene.Equipment.Equip(Slot("4, 0"));
        scene.Equipment.Equip(Slot("0, 1"));
        scene.Equipment.Equip(Slot("0, 0"));
        Engine.Step();

        Assert.Equal(17, scene.Player.GetValue(StatType.Life));
        Assert.Equal(4, scene.Player.GetValue(StatType.Armor));
        Assert.Equal(20, scene.Player.GetValue(StatType.MovementSpeed));
        Assert.Equal(4f, scene.Player.Targeting.Range);
        Assert.Same(scene.Items["Bow"].WorldSprite, scene.Player.Equipment.Weapon.sprite);
        Assert.Null(Host.Find("NoBody"));
        Assert.Equal("Sword", TypeIn("0, 0"));

        Host.Click("EquipmentTab");
        // Taking the armor back to 4, 0 returns the armor and hands sprites to body_0 and hands_0.
        Host.Drag("ArmorSlot", "4, 0");
        Engine.Step();
        Assert.Equal(("body_0", "hands_0"), (scene.Player.Equipment.Armor.sprite.name, scene.Player.Equipment.Hands.sprite.name));
        Play.NoErrors();
    }

    [Fact]
    public void FullUtilitySlotsShiftDownAndTheLastGoesBack()
    {
        var scene = Play.Start();
        var lantern = scene.Items["Lantern"];
        // The lantern in 1, 1 plus three more added through AddItem, each returning its own slot.
        var slots = new[] { Slot("1, 1") }
            .Concat(Enumerable.Range(0, 3).Select(_ => scene.Inventory.AddItem(new Item(lantern)))).ToArray();
        var items = slots.Select(slot => slot.Content).ToArray();

        foreach (var slot in slots)
        {
            // The first three fill Utility1 to Utility3 in order. The fourth takes Utility1, the
            // others shift down, and Utility3's item goes back into the slot the fourth came from.
            // The three worn lanterns take life from 12 to 18.
            scene.Equipment.Equip(slot);
        }

        Assert.Same(items[3], scene.Equipment.Utility1.Content);
        Assert.Same(items[0], scene.Equipment.Utility2.Content);
        Assert.Same(items[1], scene.Equipment.Utility3.Content);
        Assert.Same(items[2], slots[3].Content);
        Assert.Equal(18, scene.Player.GetValue(StatType.Life));
    }

    [Fact]
    public void AmmoSlotFollowsTheRangedWeaponAndBrokenGearSaysSo()
    {
        var scene = Play.Start();
        scene.Equipment.Equip(Slot("0, 0"));
        Host.Click("EquipmentTab");
        Host.Drag("1, 0", "AmmoSlot");
        Assert.Equal(10, scene.Equipment.Ammo.Content.Count);

        // Equipping 0, 0 again brings the sword back in place of the bow; with it the ammo slot
        // and Ammo text vanish and the 10 arrows return to the inventory.
        scene.Equipment.Equip(Slot("0, 0"));
        Assert.Null(Host.Find("AmmoSlot"));
        Assert.Equal(10, scene.Inventory.GetCount(scene.Items["Arrow"]));
        Assert.Null(Host.Find("Ammo"));

        // 50 damage breaks the sword, a floaty line says so and WeaponSlot empties.
        scene.Player.Equipment.DamageWeapon(50);
        Engine.Step();
        Assert.Contains("FloatyLine(Clone): My weapon broke!", Host.Show());
        Assert.Null(Slot("WeaponSlot").Content);
        Assert.NotNull(Host.Find("NoWeapon"));
        Play.NoErrors();
    }

    [Fact]
    public void BankKeepsWhatIsDroppedInItsGridAndWhatIsTakenOut()
    {
        Play.Start();

        Host.Click("OpenBank");
        Assert.NotNull(Host.Find("BankTab1"));
        // Only the first bank tab exists at start.
        Assert.Null(Host.Find("BankTab2"));
        Host.Drag("2, 1", "Bank 3, 1");
        // Closing and reopening rebuilds the view from the profile, whose first stash holds the 3
        // apples at 3, 1.
        Host.Click("CloseBank");
        Host.Click("OpenBank");

        Assert.Equal("Apple", TypeIn("Bank 3, 1"));
        Assert.Equal(3, Services.Profile.GetStash(0).GetContents()[3, 1].Count);
        Assert.Null(Slot("2, 1").Content);
        Host.Drag("Bank 3, 1", "2, 1");
        Host.Click("CloseBank");
        Host.Click("OpenBank");
        Assert.Null(Slot("Bank 3, 1").Content);
        Assert.Equal("Apple", TypeIn("2, 1"));
        Play.NoErrors();
    }

    [Fact]
    public void BankTabsKeepTheirOwnGridThroughTheProfileCopy()
    {
        Play.Start();
        // Adds a second tab, so BankTab2 exists when the bank opens.
        Services.Profile.AddBankTab();
        Host.Click("OpenBank");
        Host.Drag("2, 1", "Bank 4, 0");
        Host.Drag("1, 2", "Bank 0, 4");

        // Tab two shows its own empty grid; the stone goes to its 1, 3, which tab one then shows
        // empty.
        Host.Click("BankTab2");
        Assert.Null(Slot("Bank 4, 0").Content);
        Host.Drag("2, 2", "Bank 1, 3");
        Host.Click("BankTab1");

        Assert.Equal(("Apple", "Wood", null), (TypeIn("Bank 4, 0"), TypeIn("Bank 0, 4"), TypeIn("Bank 1, 3")));
        // The profile copy keeps each tab's grid: stash 0 holds apple and wood, stash 1 the stone.
        var copy = Services.Profile.Copy();
        Assert.Equal("Apple", copy.GetStash(0).GetContents()[4, 0].Type.name);
        Assert.Equal("Wood", copy.GetStash(0).GetContents()[0, 4].Type.name);
        Assert.Equal("Stone", copy.GetStash(1).GetContents()[1, 3].Type.name);
        Play.NoErrors();
    }
}
