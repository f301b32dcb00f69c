// The host's scene, UI part: the HUD canvas, its panels and prefabs, the intro, and the wiring of the boot object.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class GameScene
{
    // UI roots
    public EventSystem EventSystem;
    /// <summary>
    /// The canvas's raycaster; BuildDragging hands it to the dragging handler, so the canvas must
    /// be built before BuildDragging runs.
    /// </summary>
    public GraphicRaycaster Raycaster;
    /// <summary>
    /// The UIStack on the HUD node. BuildCrafting gives it the crafting panel, and Wire puts the
    /// OpenShop button under its transform, so both need BuildUI to have run first.
    /// </summary>
    public UIStack UIStack;

    // Presenters
    public Inventory Inventory;
    public EquipmentPresenter Equipment;
    public ItemDetailsPresenter Details;
    /// <summary>
    /// Created inactive as the last child of the HUD, and listens for ItemDragStarted, which every
    /// slot made by Slot raises.
    /// </summary>
    public ItemDraggingHandler Dragging;
    public BankPresenter Bank;
    public ShopPresenter Shop;
    public InAppPurchase InAppPurchase;
    public RewardVideo RewardVideo;
    public Crafting2Presenter Crafting;
    public CraftingMinigamePresenter Minigame;
    public SkillsPanelPresenter SkillsPanel;
    public StatsPresenter Stats;
    public SettingsPresenter Settings;
    public TabSelectionPresenter Tabs;
    public StatsBarPresenter StatsBar;
    public NotificationPresenter Notification;
    public ProgressPanelPresenter Progress;
    public ConfirmationPresenter Confirmation;
    public DebugText DebugText;
    public IntroVideo Intro;

    // Prefab templates
    public ItemSlot SlotPrefab;
    public ShopItemCard ShopCardPrefab;
    public Crafting2RecipyCard RecipeCardPrefab;
    public CombatStatCard StatCardPrefab;

    /// <summary>
    /// Four materials, Quality0 to Quality3. The same list instance is handed to every ItemSlot and
    /// to the shop card template, so a change to one entry shows in all of them.
    /// </summary>
    private List<Material> qualityMaterials;
    /// <summary>
    /// The Events node under the HUD, which holds the GameEventListener components for UI events.
    /// World-facing listeners go under Game in Wire instead.
    /// </summary>
    private Transform uiEvents;

    /// <summary>
    /// Builds everything under the inactive Boot, so the EventSystem, the canvas and the intro wake
    /// with the GameLoader: the UIStack is awake before GameLoader.Start hides it, and the HUD is
    /// hidden by the intro before any of its Starts run. Presenters that read Services.Profile when
    /// they wake sit on inactive panels (skills) or under Game (notifications).
    /// </summary>
    private void BuildUI()
    {
        // Each pass adds one material named "Quality" plus the index, so i = 2 gives "Quality2".
        qualityMaterials = new List<Material>();
        for (int i = 0; i < 4; i++)
        {
            qualityMaterials.Add(new Material("Quality" + i));
        }

        // The EventSystem is a direct child of Boot rather than of the canvas, so it wakes with
        // Boot.
        var eventSystem = new GameObject("EventSystem");
        eventSystem.transform.SetParent(Boot.transform, false);
        EventSystem = eventSystem.AddComponent<EventSystem>();
        // The canvas is also parented to Boot. The Canvas field, declared elsewhere in this class,
        // keeps its transform, and the raycaster sits on the same object.
        var canvas = Node("Canvas", Boot.transform);
        Canvas = canvas.transform;
        Raycaster = canvas.AddComponent<GraphicRaycaster>();
        // Kept outside the HUD so it is found while the HUD is hidden (PlayerEquipment.Start looks for it).
        Equipment = canvas.AddComponent<EquipmentPresenter>();
        // The DebugText component and the Text it writes to share one object.
        DebugText = Add<DebugText>("DebugText", Canvas);
        DebugText.msg = DebugText.gameObject.AddComponent<Text>();

        // The Events node is made before any Build call, because each of them registers listeners
        // on uiEvents. The call order matters: BuildDetails precedes BuildCrafting, which hands
        // Details to the crafting and minigame presenters. BuildTabs precedes BuildCrafting, which
        // reuses StatCardPrefab. BuildDragging comes last so its icon is drawn over everything.
        var hud = Node("HUD", Canvas).transform;
        UIStack = hud.gameObject.AddComponent<UIStack>();
        uiEvents = Node("Events", hud).transform;
        BuildStatsBar(hud);
        BuildTabs(hud);
        BuildEquipment(hud);
        BuildDetails(hud);
        BuildBank(hud);
        BuildShop(hud);
        BuildCrafting(hud);
        BuildNotifications(hud);
        BuildConfirmation(hud);
        BuildDragging(hud);
        // The intro is built under Boot rather than under the HUD, so hiding the HUD leaves it
        // running.
        BuildIntro();
    }

    private void BuildStatsBar(Transform hud)
    {
        // Each pair gives a presenter member name and the object built for it. Health, Essence,
        // Juice and Ammo are labels; AmmoIcon is an image; the six gear entries are the objects of
        // their "No…" images.
        StatsBar = Add<StatsBarPresenter>("StatsBar", hud);
        var bar = StatsBar.transform;
        Set(StatsBar, ("Health", Label("Health", bar)), ("Essence", Label("Essence", bar)), ("Juice", Label("Juice", bar)),
            ("Ammo", Label("Ammo", bar)), ("AmmoIcon", Img("AmmoIcon", bar, "Ammo")),
            ("Weapon", Img("NoWeapon", bar, "NoWeapon").gameObject), ("Pickaxe", Img("NoPickaxe", bar, "NoPickaxe").gameObject),
            ("Axe", Img("NoAxe", bar, "NoAxe").gameObject), ("Helmet", Img("NoHelmet", bar, "NoHelmet").gameObject),
            ("Body", Img("NoBody", bar, "NoBody").gameObject), ("Boots", Img("NoBoots", bar, "NoBoots").gameObject));

        // The progress panel starts inactive. It is refreshed only through the ProgressUpdate
        // event, which calls OnProgressChange.
        Progress = Add<ProgressPanelPresenter>("ProgressPanel", hud, false);
        Progress.actionName = Label("ProgressAction", Progress.transform);
        Progress.progressBar = Img("ProgressBar", Progress.transform, "Bar");
        Listen(uiEvents, "ProgressUpdate", Progress, "OnProgressChange");

        RewardVideo = Add<RewardVideo>("RewardVideo", hud);
        // No Btn overload takes a string argument, so the listener is added directly: a click
        // calls ShowVideo with "StartingRegion".
        Btn("WatchAd", hud).onClick.AddPersistentListener(RewardVideo, "ShowVideo", "StartingRegion");
        InAppPurchase = Add<InAppPurchase>("InAppPurchase", hud);
    }

    private void BuildTabs(Transform hud)
    {
        Tabs = Add<TabSelectionPresenter>("Tabs", hud);
        var tabs = Tabs.transform;
        // TabButton wires each button to the method named on the Tabs field, so Tabs has to be
        // assigned above before any TabButton call.
        Tabs.InventoryButton = TabButton("InventoryTab", tabs, "ShowInventory");
        Tabs.SkillsButton = TabButton("SkillsTab", tabs, "ShowSkills");
        Tabs.StatsButton = TabButton("StatsTab", tabs, "ShowStats");
        Tabs.SettingsButton = TabButton("SettingsTab", tabs, "ShowSettings");
        // One lit sprite per tab, kept beside the plain sprites that TabButton puts on the
        // buttons.
        Tabs.InventoryHighlightSprite = Sprite("InventoryTabLit");
        Tabs.SkillsHighlightSprite = Sprite("SkillsTabLit");
        Tabs.StatsHighlightSprite = Sprite("StatsTabLit");
        Tabs.SettingsHighlightSprite = Sprite("SettingsTabLit");
        // Bank raises the same OpenInventoryTab event, so closing into the bank and pressing the
        // tab both land on ShowInventory.
        Listen(uiEvents, "OpenInventoryTab", Tabs, "ShowInventory");

        // Inventory tab: a 5x4 grid; Inventory clones the slot template and names the slots "x, y".
        Tabs.InventoryDisplay = Node("InventoryDisplay", hud);
        // The slot template lives under PrefabRoot and raises ContentUpdate. That event is
        // separate from EquipmentContentUpdate and BankContentUpdate, so inventory moves neither
        // recompute gear nor save the bank.
        SlotPrefab = Slot("Slot", Engine.PrefabRoot, Event("ContentUpdate"));
        Inventory = Add<Inventory>("Inventory", Tabs.InventoryDisplay.transform);
        // A 5 by 4 grid makes 20 slots, which fill rows 0 to 3 of the cell strip. Equipment uses
        // rows 4 and 5 and the bank starts at row 6, so the drag targets never overlap.
        Inventory.GridSize = new Vector2Int(5, 4);
        Inventory.Spacing = new Vector2Int(20, 20);
        // Empty padding and 20-pixel spacing. The cells themselves come from ScreenGrid, not from
        // these values.
        Inventory.Padding = new RectOffset();
        Set(Inventory, ("SlotPrefab", SlotPrefab.transform), ("TabSelectionPanel", tabs));
        // ScreenGrid is added after Inventory on the same object, so its Awake runs after
        // Inventory's and places the slots. With 5 columns from row 0, child 7 lands at Cell(2,
        // 1), a rect at (1630, 920).
        var grid = Inventory.gameObject.AddComponent<ScreenGrid>();
        grid.Columns = 5;
        grid.FirstRow = 0;
        // Items reach the inventory through the AddItemToInventory event rather than by direct
        // calls.
        Listen(uiEvents, "AddItemToInventory", Inventory, "AddNewItem");

        // Skills tab (inactive: the presenter reads the profile in Awake).
        SkillsPanel = Add<SkillsPanelPresenter>("SkillsDisplay", hud, false);
        // The tab presenter gets the panel object itself, while the skills presenter keeps its own
        // fields below.
        Tabs.SkillsDisplay = SkillsPanel.gameObject;
        var skills = SkillsPanel.transform;
        // Only the label's object is kept, so the presenter can show or hide the "No skills yet"
        // line as a whole.
        SkillsPanel.NoSkillsYet = Label("NoSkillsYet", skills, "No skills yet").gameObject;
        var info = Node("SkillInformation", skills).transform;
        SkillsPanel.Information = info.gameObject;
        SkillsPanel.SkillText = Label("SkillName", info);
        SkillsPanel.BonusText = Label("SkillBonus", info);
        SkillsPanel.LevelText = Label("SkillLevel", info);
        SkillsPanel.ProgressText = Label("SkillProgress", info);
        SkillsPanel.SkillIcon = Img("SkillIcon", info);
        SkillsPanel.ProgressFill = Img("SkillProgressFill", info, "Bar");
        var group = Node("GroupInformation", skills).transform;
        SkillsPanel.GroupInformation = group.gameObject;
        SkillsPanel.GroupSkillText = Label("GroupName", group);
        SkillsPanel.GroupBonusText = Label("GroupBonus", group);
        SkillsPanel.GroupLevelText = Label("GroupLevel", group);
        // These casts hold because Node always creates its object with a RectTransform.
        SkillsPanel.SkillGroupsT = (RectTransform)Node("SkillGroups", skills).transform;
        SkillsPanel.SkillsT = (RectTransform)Node("SkillCards", skills).transform;

        // The group card template lives under PrefabRoot. SkillGroupBg serves both as its
        // background and as its SecondarySprite.
        var groupCard = Node("SkillGroupCard", Engine.PrefabRoot);
        groupCard.AddComponent<Image>().sprite = Sprite("SkillGroupBg");
        var groupCardC = groupCard.AddComponent<SkillGroupCard>();
        groupCardC.SkillText = Label("GroupCardName", groupCard.transform);
        groupCardC.Icon = Img("GroupCardIcon", groupCard.transform);
        groupCardC.HighlightBorder = Img("Highlight", groupCard.transform).gameObject;
        groupCardC.SecondaryBorder = Img("Secondary", groupCard.transform).gameObject;
        groupCardC.HighlightSprite = Sprite("SkillGroupLit");
        groupCardC.SecondarySprite = Sprite("SkillGroupBg");
        // The click targets the card component on the template itself, in the same way as the shop
        // card.
        groupCard.AddComponent<Button>().onClick.AddPersistentListener(groupCardC, "CardClicked");
        SkillsPanel.SkillGroupPrefab = groupCardC;

        var skillCard = Node("SkillCard", Engine.PrefabRoot);
        var skillCardC = skillCard.AddComponent<SkillCard>();
        // The card's background is the Image on the card root, and Border is kept as a whole
        // object.
        Set(skillCardC, ("Border", Img("Border", skillCard.transform).gameObject), ("Icon", Img("SkillCardIcon", skillCard.transform)),
            ("Background", skillCard.AddComponent<Image>()));
        skillCard.AddComponent<Button>().onClick.AddPersistentListener(skillCardC, "CardClicked");
        SkillsPanel.SkillPrefab = skillCardC;

        // Stats tab: the presenter's own children are its cards, rebuilt on enable.
        StatCardPrefab = Add<CombatStatCard>("StatCard", Engine.PrefabRoot);
        // The stat card template is shared: the stats tab and the crafting minigame both use it.
        StatCardPrefab.Type = Label("StatName", StatCardPrefab.transform);
        StatCardPrefab.Value = Label("StatValue", StatCardPrefab.transform);
        StatCardPrefab.Icon = Img("StatIcon", StatCardPrefab.transform);
        StatCardPrefab.icons = new List<StatIconPair>();
        // One icon per StatType value, looked up by the sprite named "Stat" followed by the
        // value's name, so a new enum value needs a matching sprite.
        foreach (StatType type in System.Enum.GetValues(typeof(StatType)))
        {
            StatCardPrefab.icons.Add(new StatIconPair { Type = type, Icon = Sprite("Stat" + type) });
        }
        // Stats starts inactive, and the tab presenter shows it through StatsDisplay.
        Stats = Add<StatsPresenter>("StatsDisplay", hud, false);
        Stats.StatCardPrefab = StatCardPrefab;
        Tabs.StatsDisplay = Stats.gameObject;
        // Refresh when the player's stats change: re-enabling rebuilds the cards, and does nothing while the tab is hidden.
        var statsUpdated = Listen(uiEvents, "PlayerStatsUpdated", Stats, "set_enabled", false);
        // Registered after the disable, so PlayerStatsUpdated turns the presenter off and then on,
        // which rebuilds its cards.
        statsUpdated.AddPersistentListener(Stats, "set_enabled", true);

        // Settings tab.
        Settings = Add<SettingsPresenter>("SettingsDisplay", hud, false);
        Tabs.SettingsDisplay = Settings.gameObject;
        var settings = Settings.transform;
        Settings.msg = Label("SettingsMessage", settings);
        Settings.RegularButtonSprite = Sprite("Button");
        Settings.SelectedButtonSprite = Sprite("ButtonLit");
        // Each quality button passes its QualityLevel as an int to QualityLevelChanged. The
        // presenter keeps the three button images together with the regular and selected sprites.
        Settings.QualityLowButton = Btn("QualityLow", settings, Settings, "QualityLevelChanged", (int)QualityLevel.Low).image;
        Settings.QualityMediumButton = Btn("QualityMedium", settings, Settings, "QualityLevelChanged", (int)QualityLevel.Medium).image;
        Settings.QualityHighButton = Btn("QualityHigh", settings, Settings, "QualityLevelChanged", (int)QualityLevel.High).image;
        var slider = Add<Slider>("MusicVolume", settings);
        // The slider starts at full volume, and any change to its value is routed to
        // MusicVolumeChanged.
        slider.value = 1f;
        slider.onValueChanged.AddPersistentListener(Settings, "MusicVolumeChanged");
        Settings.musicVolumeSlider = slider;
        // The slider takes no typed drag; these set its value as a drag would.
        Btn("MusicOff", settings).onClick.AddPersistentListener(slider, "set_value", 0f);
        Btn("MusicHalf", settings).onClick.AddPersistentListener(slider, "set_value", 0.5f);
        Btn("MusicFull", settings).onClick.AddPersistentListener(slider, "set_value", 1f);
        // ResetProgress and Welcome are handled entirely by the settings presenter.
        Btn("ResetProgress", settings).onClick.AddPersistentListener(Settings, "ResetProgress");
        Btn("Welcome", settings).onClick.AddPersistentListener(Settings, "Welcome");
    }

    private void BuildEquipment(Transform hud)
    {
        // The equipment panel starts hidden. The presenter lives on the canvas and toggles the
        // panel from the EquipmentTab button through TogglePanel.
        var panel = Node("EquipmentPanel", hud, false).transform;
        Equipment.Panel = panel.gameObject;
        Equipment.TabButton = Btn("EquipmentTab", hud, Equipment, "TogglePanel").image;
        Equipment.selectedSprite = Sprite("EquipmentTabLit");
        // This is the event that Wire routes to the player's sprites and stats under Game.
        Equipment.EquipmentChanged = Event("EquipmentChanged");
        // The list only counts slots made so far, and that count decides each slot's cell.
        var slots = new List<ItemSlot>();
        // The k-th gear slot goes to Cell(k % 5, 4 + k / 5). The tags given become the slot's
        // required Tags.
        ItemSlot Gear(string name, params ItemTag[] tags)
        {
            var slot = Slot(name + "Slot", panel, Event("EquipmentContentUpdate"));
            slot.Tags = new List<ItemTag>(tags);
            ((RectTransform)slot.transform).screenRect = Cell(slots.Count % 5, 4 + slots.Count / 5);
            slots.Add(slot);
            return slot;
        }
        // Melee weapons by AnyTag, ranged ones (RangedWeapon without Weapon) by Tags.
        Equipment.Weapon = Gear("Weapon", ItemTag.RangedWeapon);
        // Weapon now requires RangedWeapon through Tags and accepts Weapon through AnyTag.
        Equipment.Weapon.AnyTag.Add(ItemTag.Weapon);
        Equipment.Helmet = Gear("Helmet", ItemTag.Helmet);
        Equipment.Armor = Gear("Armor", ItemTag.Body);
        Equipment.Mobility = Gear("Mobility", ItemTag.Legs);
        // Pick is the fifth slot (k = 4) and ends row 4; Axe (k = 5) starts row 5 at Cell(0, 5).
        Equipment.Pick = Gear("Pick", ItemTag.Pick);
        Equipment.Axe = Gear("Axe", ItemTag.Axe);
        Equipment.Ammo = Gear("Ammo", ItemTag.Arrows);
        // Set replaces the empty override list that Slot gave the ammo slot, so arrows and bullets
        // each show their own slot sprite.
        Set(Equipment.Ammo, ("SpriteOverrides", new List<SlotOverrideSprite>
        {
            new SlotOverrideSprite { Tag = ItemTag.Arrows, Sprite = Sprite("ArrowsSlot") },
            new SlotOverrideSprite { Tag = ItemTag.Bullets, Sprite = Sprite("BulletsSlot") },
        }));
        // Slot created this list empty, so AddRange here cannot hit a null list.
        Equipment.Ammo.ExcludeTags.AddRange(new[] { ItemTag.Weapon, ItemTag.RangedWeapon });
        // Though hidden, the ammo slot still took index 6, at Cell(1, 5), a rect at (1550, 600).
        // The utility slots therefore fill indexes 7 to 9.
        Equipment.Ammo.gameObject.SetActive(false);
        Equipment.Utility1 = Gear("Utility1", ItemTag.Utility);
        Equipment.Utility2 = Gear("Utility2", ItemTag.Utility);
        Equipment.Utility3 = Gear("Utility3", ItemTag.Utility);
        // Equipment slots raise their own content event, so only gear changes recompute the equipment.
        Listen(uiEvents, "EquipmentContentUpdate", Equipment, "OnEquipmentChanged");
    }

    private void BuildDetails(Transform hud)
    {
        // The details presenter's node stays active while its panel starts hidden.
        Details = Add<ItemDetailsPresenter>("ItemDetails", hud);
        var panel = Node("ItemDetailsPanel", Details.transform, false).transform;
        Details.Panel = (RectTransform)panel;
        // The panel and the icon each get a disabled 0 to 1 scale animation that plays when
        // enabled.
        Details.panelScaleAnim = Scale(panel.gameObject, 0f, 1f);
        Details.Name = Label("ItemName", panel);
        Details.Description = Label("ItemDescription", panel);
        Details.Durability = Label("ItemDurability", panel);
        Details.JuiceValue = Label("ItemEssence", panel);
        Details.Icon = Img("ItemIcon", panel);
        Details.iconScaleAnim = Scale(Details.Icon.gameObject, 0f, 1f);
        Details.StatsGroup = (RectTransform)Node("ItemStats", panel).transform;
        // A Text template under PrefabRoot, used for the item's stat lines.
        Details.StatCard = Label("StatLine", Engine.PrefabRoot);
        // The Equip, Consume and Destroy buttons get no listener here.
        Details.EquipButton = Btn("EquipButton", panel);
        Details.ConsumeButton = Btn("ConsumeButton", panel);
        Details.DestroyButton = Btn("DestroyButton", panel);
        Btn("CloseDetails", panel, Details, "Close");
        // Slots raise OpenItemDetails and shop cards raise ShowItemDetails. Both end in
        // ShowSlotItem.
        Listen(uiEvents, "OpenItemDetails", Details, "ShowSlotItem");
        Listen(uiEvents, "ShowItemDetails", Details, "ShowSlotItem");
    }

    private void BuildBank(Transform hud)
    {
        Bank = Add<BankPresenter>("Bank", hud);
        var panel = Node("BankPanel", Bank.transform, false).transform;
        Bank.MainPanel = panel.gameObject;
        // The bank uses the same event that the Tabs presenter listens to for ShowInventory.
        Bank.OpenInventoryTab = Event("OpenInventoryTab");
        Bank.InactiveTab = Sprite("BankTab");
        Bank.SelectedTab = Sprite("BankTabLit");
        Bank.Slots = new List<ItemSlot>();
        // The slot count is BankPresenter.Width times Height. For i = 7 the name is "Bank 2, 1"
        // and the cell is Cell(2, 7), a rect at (1630, 440).
        for (int i = 0; i < BankPresenter.Width * BankPresenter.Height; i++)
        {
            // Slot i holds position (i % 5, i / 5) when the bank saves.
            var slot = Slot($"Bank {i % 5}, {i / 5}", panel, Event("BankContentUpdate"));
            ((RectTransform)slot.transform).screenRect = Cell(i % 5, 6 + i / 5);
            Bank.Slots.Add(slot);
        }
        Bank.Tabs = new List<Image>();
        // There are four tabs, BankTab1 to BankTab4, with TabIndex 0 to 3, laid on row 11. Tab
        // index 2 gets Cell(2, 11), a rect at (1630, 120).
        for (int i = 0; i < 4; i++)
        {
            var tab = Node("BankTab" + (i + 1), panel).AddComponent<BankTab>();
            tab.TabIndex = i;
            tab.Presenter = Bank;
            var image = tab.gameObject.AddComponent<Image>();
            // Every tab starts with the inactive sprite. Each tab's Image is collected in
            // Bank.Tabs in index order.
            image.sprite = Bank.InactiveTab;
            ((RectTransform)tab.transform).screenRect = Cell(i, 11);
            // A click calls the tab's own OnTabClicked, and the tab knows its index and presenter.
            tab.gameObject.AddComponent<Button>().onClick.AddPersistentListener(tab, "OnTabClicked");
            Bank.Tabs.Add(image);
        }
        // Bank slots raise their own content event, so each change is written into the open stash.
        Listen(uiEvents, "BankContentUpdate", Bank, "Save");
        // CloseBank sits inside the hidden panel, while OpenBank sits on the HUD, so the bank can
        // be opened while its panel is down.
        Btn("CloseBank", panel, Bank, "CloseUI");
        Btn("OpenBank", hud, Bank, "OpenUI");
    }

    private void BuildShop(Transform hud)
    {
        Shop = Add<ShopPresenter>("Shop", hud);
        // The overlay starts hidden, and its TargetingBlocker comes up with it.
        var overlay = Node("ShopOverlay", Shop.transform, false).transform;
        overlay.gameObject.AddComponent<TargetingBlocker>();
        // Two store products: juice_small gives 100 and juice_large gives 500 with Shininess 2.
        Shop.IAPStore = new PlayStore
        {
            Items = new List<PlayStoreItem>
            {
                new PlayStoreItem { Name = "juice_small", ItemId = "juice_small", Icon = Sprite("JuiceSmall"), Count = 100 },
                new PlayStoreItem { Name = "juice_large", ItemId = "juice_large", Icon = Sprite("JuiceLarge"), Count = 500, Shininess = 2 },
            }
        };
        // The bank page costs 3. The juice-to-essence offer costs 1 with conversionRate 10.
        var bankPage = new AdditionalBankPage();
        Set(bankPage, ("name", "Bank tab"), ("price", 3), ("icon", Sprite("BankUpgrade")));
        var juiceToEssence = new JuiceToEssence();
        Set(juiceToEssence, ("name", "Essence"), ("price", 1), ("conversionRate", 10), ("icon", Sprite("Essence")));

        // The card template: buttons call the card itself, so each clone calls its own card.
        var card = Add<ShopItemCard>("ShopItemCard", Engine.PrefabRoot);
        var c = card.transform;
        var single = Node("SingleView", c).transform;
        var multi = Node("MultiView", c).transform;
        Set(card, ("singleViewPanel", single.gameObject), ("multiViewPanel", multi.gameObject),
            ("singleIcon", Img("SingleIcon", single)), ("multiIcon", Img("MultiIcon", multi)),
            ("countField", Label("CardCount", multi)), ("title", Label("CardTitle", c)), ("cost", Label("CardCost", c)),
            ("currencyIcon", Img("CurrencyIcon", c)), ("buyButton", Btn("BuyButton", c, card, "Buy")),
            ("buyButtonText", Label("BuyText", c.Find("BuyButton"), "Buy")),
            ("QualityMaterials", qualityMaterials),
            ("CurrencyIcons", new List<Sprite> { Sprite("Essence"), Sprite("SpaceJuice"), Sprite("Hidden") }),
            ("ShowItemDetails", Event("ShowItemDetails")),
            ("AvailableButtonSprite", Sprite("Button")), ("UnavailableButtonSprite", Sprite("ButtonOff")));
        // The count buttons live in the multi view, so they show only when that panel does.
        Btn("CountUp", multi, card, "IncreaseCount");
        Btn("CountDown", multi, card, "DecreaseCount");
        ShopCardPrefab = card;

        // The three tab buttons pass 0, 1 and 2 to OpenTab, in the order of the items, special and
        // juice panels.
        Set(Shop, ("BankUpgrade", bankPage), ("JuiceToEssence", juiceToEssence),
            ("itemsButton", Btn("ShopItemsTab", overlay, Shop, "OpenTab", 0).image),
            ("specialButton", Btn("ShopSpecialTab", overlay, Shop, "OpenTab", 1).image),
            ("juiceButton", Btn("ShopJuiceTab", overlay, Shop, "OpenTab", 2).image),
            ("selectedTabSprite", Sprite("ShopTabLit")), ("backgroundOverlay", overlay.gameObject),
            ("itemsPanel", Node("ShopItems", overlay).gameObject), ("specialPanel", Node("ShopSpecial", overlay).gameObject),
            ("juicePanel", Node("ShopJuice", overlay).gameObject), ("itemCard", card),
            ("essenceCountText", Label("ShopEssence", overlay)), ("spaceJuiceCountText", Label("ShopSpaceJuice", overlay)));
        // Close is wired inside the overlay, next to the tab buttons.
        Btn("CloseShop", overlay, Shop, "Close");
    }

    private void BuildCrafting(Transform hud)
    {
        Crafting = Add<Crafting2Presenter>("Crafting", hud);
        var panel = Node("CraftingPanel", Crafting.transform, false).transform;
        // While the crafting panel is up, its TargetingBlocker is up with it.
        panel.gameObject.AddComponent<TargetingBlocker>();
        Crafting.CraftingPanel = panel.gameObject;
        // UIStack gets the same panel object that the crafting presenter shows and hides.
        UIStack.CraftingPanel = panel.gameObject;
        Crafting.openingAnimation = Scale(panel.gameObject, 0f, 1f);
        Crafting.BenchTitle = Label("BenchTitle", panel);
        Crafting.CardsGrid = Node("RecipeCards", panel).transform;
        Crafting.ItemName = Label("CraftItemName", panel);
        Crafting.Icon = Img("CraftItemIcon", panel);
        Crafting.ItemStats = Node("CraftItemStats", panel).transform;
        var quantity = Node("QuantityArea", panel).transform;
        Crafting.QuantityArea = quantity.gameObject;
        Crafting.CountText = Label("CraftCount", quantity);
        // ChangeQuantity gets a signed step: +1, -1, +10 or -10.
        Btn("QuantityUp", quantity, Crafting, "ChangeQuantity", 1);
        Btn("QuantityDown", quantity, Crafting, "ChangeQuantity", -1);
        Btn("QuantityUp10", quantity, Crafting, "ChangeQuantity", 10);
        Btn("QuantityDown10", quantity, Crafting, "ChangeQuantity", -10);
        Crafting.Materials = new List<Crafting2CostCard>();
        // Three cost cards, Material1 to Material3, each with a lacking and a satisfied border.
        for (int i = 1; i <= 3; i++)
        {
            var cost = Add<Crafting2CostCard>("Material" + i, panel);
            cost.Icon = Img("MaterialIcon", cost.transform);
            cost.MaterialName = Label("MaterialName", cost.transform);
            cost.LackingBorder = Img("Lacking", cost.transform).gameObject;
            cost.SatisfiedBorder = Img("Satisfied", cost.transform).gameObject;
            Crafting.Materials.Add(cost);
        }
        Crafting.SkillText = Label("CraftSkill", panel);
        Crafting.SkillIcon = Img("CraftSkillIcon", panel);
        Crafting.ExpText = Label("CraftExp", panel);
        Crafting.CraftButton = Btn("CraftButton", panel, Crafting, "Craft");
        // The craft text is a child of the craft button, so it is found under the button.
        Crafting.CraftText = Label("CraftText", Crafting.CraftButton.transform, "Craft");
        Crafting.UnavailableColor = Color.red;
        Crafting.DisabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        Btn("CloseCrafting", panel, Crafting, "Close");
        // Details must already exist here, so BuildDetails has to run before this method.
        Crafting.itemPresenter = Details;

        // The recipe card template: its Button calls Select on the card itself, and its root Image
        // is the background.
        var recipe = Node("RecipeCard", Engine.PrefabRoot);
        RecipeCardPrefab = recipe.AddComponent<Crafting2RecipyCard>();
        Set(RecipeCardPrefab, ("background", recipe.AddComponent<Image>()), ("itemIcon", Img("RecipeIcon", recipe.transform)),
            ("SelectedBorder", Img("Selected", recipe.transform).gameObject), ("levelText", Label("RecipeLevel", recipe.transform)));
        RecipeCardPrefab.defaultColor = Color.white;
        RecipeCardPrefab.levelNotReached = new Color(0.5f, 0.5f, 0.5f, 1f);
        RecipeCardPrefab.lackingMaterials = Color.red;
        recipe.AddComponent<Button>().onClick.AddPersistentListener(RecipeCardPrefab, "Select");
        Crafting.CardPrefab = RecipeCardPrefab;
        Crafting.TextLinePrefab = Label("CraftStatLine", Engine.PrefabRoot);
        // Stations open the crafting UI by raising OpenCrafting2Station, which calls
        // PresentStation.
        Listen(uiEvents, "OpenCrafting2Station", Crafting, "PresentStation");

        // The minigame is its own panel; Init shows it and Finish hides it.
        Minigame = Add<CraftingMinigamePresenter>("Minigame", hud, false);
        Minigame.gameObject.AddComponent<TargetingBlocker>();
        Crafting.minigame = Minigame;
        var game = Minigame.transform;
        Minigame.MissIcon = Sprite("Miss");
        // These are the minigame's tuning numbers as given: 2 to 5 stat hexes, 5 levels per bonus
        // hex, and a reroll cost of 10 juice.
        Minigame.minStatHexes = 2;
        Minigame.maxStatHexes = 5;
        Minigame.levelsPerBonusHex = 5;
        Minigame.JuiceRerollCost = 10;
        // StatCardPrefab comes from BuildTabs, which has to run before this method.
        Minigame.CombatStatCardPrefab = StatCardPrefab;
        Minigame.ItemPresenter = Details;
        Minigame.InactiveButtonSprite = Sprite("ButtonOff");
        // Both sounds use the scene's single Sound.
        Minigame.RollSound = Sound;
        Minigame.FinishSound = Sound;
        Minigame.hexes = new List<CraftingHex>();
        // Seven hexes, Hex1 to Hex7. Each has a disabled pop-out (1 to 0) and pop-in (0 to 1)
        // scale animation on its own object.
        for (int i = 1; i <= 7; i++)
        {
            var hex = Add<CraftingHex>("Hex" + i, game);
            hex.hexImage = hex.gameObject.AddComponent<Image>();
            hex.Icon = Img("HexIcon", hex.transform);
            hex.popOut = Scale(hex.gameObject, 1f, 0f);
            hex.popIn = Scale(hex.gameObject, 0f, 1f);
            hex.Selected = new Color(1f, 0.92f, 0.016f, 1f);
            hex.Inactive = new Color(0.5f, 0.5f, 0.5f, 1f);
            hex.HitBackground = Sprite("HexHit");
            hex.MissBackground = Sprite("HexMiss");
            Minigame.hexes.Add(hex);
        }
        Minigame.StatLines = new List<Text>();
        // Three result lines, each given a disabled 0 to 1 scale animation on its own object.
        for (int i = 1; i <= 3; i++)
        {
            var line = Label("ResultLine" + i, game);
            Scale(line.gameObject, 0f, 1f);
            Minigame.StatLines.Add(line);
        }
        // The free and juice rerolls each get a text child. The ad reroll and finish buttons get
        // none.
        Minigame.FreeRerollButton = Btn("FreeReroll", game, Minigame, "FreeReroll");
        Minigame.FreeRerollButtonText = Label("FreeRerollText", Minigame.FreeRerollButton.transform);
        Minigame.JuiceRerollButton = Btn("JuiceReroll", game, Minigame, "JuiceReroll");
        Minigame.JuiceRerollButtonText = Label("JuiceRerollText", Minigame.JuiceRerollButton.transform);
        Minigame.AdRerollButton = Btn("AdReroll", game, Minigame, "AdReroll");
        Minigame.FinishButton = Btn("FinishButton", game, Minigame, "Finish");
    }

    private void BuildNotifications(Transform hud)
    {
        // The panel lives under the HUD, but the presenter that drives it lives under Game.
        var panel = Node("NotificationPanel", hud, false).transform;
        // Under Game: it subscribes to the profile in Start.
        var notifications = new GameObject("Notifications");
        notifications.transform.SetParent(Game.transform, false);
        Notification = notifications.AddComponent<NotificationPresenter>();
        Notification.MainPanel = panel.gameObject;
        Notification.levelNumber = Label("LevelNumber", panel);
        Notification.message = Label("LevelMessage", panel);
        Notification.image = Img("LevelIcon", panel);
        // The notification's duration value, 3.
        Notification.duration = 3f;
    }

    private void BuildConfirmation(Transform hud)
    {
        Confirmation = Add<ConfirmationPresenter>("Confirmation", hud);
        var panel = Node("ConfirmationPanel", Confirmation.transform, false).transform;
        panel.gameObject.AddComponent<TargetingBlocker>();
        Confirmation.Panel = panel.gameObject;
        Confirmation.QuestionText = Label("Question", panel);
        // The confirm text is a child of the confirm button, and cancel calls Close.
        var confirm = Btn("ConfirmButton", panel, Confirmation, "Confirm");
        Confirmation.ConfirmText = Label("ConfirmText", confirm.transform);
        Btn("CancelButton", panel, Confirmation, "Close");
    }

    private void BuildDragging(Transform hud)
    {
        // Last in the HUD, so the dragged icon is drawn on top; it has no screen rect, so it never hides a slot.
        Dragging = Add<ItemDraggingHandler>("ItemDragging", hud, false);
        // The dragging handler gets the canvas raycaster, its own drag icon and the equipment
        // presenter that lives on the canvas.
        Set(Dragging, ("raycaster", Raycaster), ("itemImage", Img("DragIcon", Dragging.transform)), ("equipmentPresenter", Equipment));
        Listen(uiEvents, "ItemDragStarted", Dragging, "StartDragging");
    }

    /// <summary>
    /// The landing intro: its own camera (not the main one) and props far above the play area, and
    /// a text canvas of its own that stays up until the game hides it.
    /// </summary>
    private void BuildIntro()
    {
        // On the phone the intro plays sounds before Game (and the world's pool) wakes, so a pool lives beside it.
        var source = new GameObject("AudioSource");
        // The AudioSource object is turned into a prefab. The pool on Boot then takes the
        // AudioSource on it as its template.
        Engine.MakePrefab(source);
        var pool = new GameObject("BootAudioSourcePool");
        pool.transform.SetParent(Boot.transform, false);
        pool.AddComponent<AudioSourcePool>().prefab = source.AddComponent<AudioSource>();

        // The intro has its own canvas under Boot, separate from the HUD canvas.
        var introCanvas = Node("IntroCanvas", Boot.transform);
        var intro = new GameObject("Intro");
        intro.transform.SetParent(Boot.transform, false);
        // Props are placed in local space under this object, so they all sit around y = 200.
        intro.transform.position = new Vector3(0f, 200f, 0f);
        Intro = intro.AddComponent<IntroVideo>();
        Intro.IntroCanvas = introCanvas;
        Intro.IntroText = Label("IntroText", introCanvas.transform);

        // Prop makes a plain Transform, not the RectTransform that Node makes, and sets a local
        // position.
        Transform Prop(string name, Transform parent, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go.transform;
        }
        var props = Prop("IntroProps", intro.transform, Vector3.zero);
        // The props start inactive. The intro camera is one of them, so it stays off until the
        // props are shown.
        props.gameObject.SetActive(false);
        Intro.props = props.gameObject;
        // The camera ends up at world (0, 200, -10), and Capsule2 at (3, 201, 2).
        var cam = Prop("IntroCamera", props, new Vector3(0f, 0f, -10f));
        Intro.Cam = cam.gameObject.AddComponent<Camera>();
        Intro.Camera = cam;
        Intro.Capsule1 = Prop("Capsule1", props, Vector3.zero);
        Intro.Capsule2 = Prop("Capsule2", props, new Vector3(3f, 1f, 2f));
        Intro.Capsule3 = Prop("Capsule3", props, new Vector3(-3f, -1f, 2f));
        // The thrusters and engines are children of Capsule1, so they move with it.
        Intro.Thruster1 = Prop("Thruster1", Intro.Capsule1, new Vector3(-1f, 0.5f, 0f)).gameObject;
        Intro.Thruster2 = Prop("Thruster2", Intro.Capsule1, new Vector3(-1f, -0.5f, 0f)).gameObject;
        Intro.Thruster3 = Prop("Thruster3", Intro.Capsule1, new Vector3(-1.2f, 0f, 0f)).gameObject;
        Intro.CapsuleEngine1 = Prop("CapsuleEngine1", Intro.Capsule1, new Vector3(-0.8f, 0.3f, 0f)).gameObject.AddComponent<ParticleSystem>();
        Intro.CapsuleEngine2 = Prop("CapsuleEngine2", Intro.Capsule1, new Vector3(-0.8f, -0.3f, 0f)).gameObject.AddComponent<ParticleSystem>();
        Intro.Clouds = Prop("Clouds", props, new Vector3(0f, -5f, 0f)).gameObject.AddComponent<ParticleSystem>();
        Intro.Background = Prop("Background", props, new Vector3(0f, 0f, 20f)).gameObject;
        Intro.CloudColor = new Color(0.8f, 0.85f, 0.9f, 1f);
        // All five intro sounds use the same Sound.
        Intro.FlyingSound = Sound;
        Intro.DoorsSound = Sound;
        Intro.LandSound = Sound;
        Intro.SignatureSound = Sound;
        Intro.EnginesSound = Sound;
    }

    /// <summary>
    /// The boot object's GameLoader and what needs both the world and the UI.
    /// </summary>
    private void Wire()
    {
        // The GameLoader sits on Boot and gets the profile, the player, the game, the intro and
        // the presenters it calls directly.
        Loader = Boot.AddComponent<GameLoader>();
        Loader.DefaultProfile = DefaultProfile;
        Loader.Player = Player;
        Loader.Game = Game;
        Loader.IntroVideo = Intro;
        Loader.Settings = Settings;
        Loader.StatsBarPresenter = StatsBar;
        Loader.ShopPresenter = Shop;
        // All three lists start empty.
        Loader.DisableList = new List<GameObject>();
        Loader.DisableChildrenList = new List<GameObject>();
        Loader.EnableList = new List<GameObject>();

        // Set here rather than in BuildTabs because the pickup prefab belongs to the world.
        Set(Inventory, ("pickupPrefab", PickupPrefab));
        // This uses the Object-argument Btn, so a click calls Shop.Open with the vending machine.
        Btn("OpenShop", UIStack.transform, Shop, "Open", VendingMachine);

        // Listeners that reach the world live under Game, so they hear the gear load before the HUD shows.
        var worldEvents = new GameObject("WorldEvents");
        worldEvents.transform.SetParent(Game.transform, false);
        // EquipmentChanged first updates the equipment's sprites and then the player's stats, in
        // the order they are registered.
        var equipmentChanged = Listen(worldEvents.transform, "EquipmentChanged", Player.Equipment, "UpdateSprites");
        equipmentChanged.AddPersistentListener(Player, "UpdateStats");
        // Both highlight events go to the same highlighter, one calling HighlightEnemy and the
        // other HighlightResource.
        Listen(worldEvents.transform, "HighlightEnemy", Highlighter, "HighlightEnemy");
        Listen(worldEvents.transform, "HiglightInteractable", Highlighter, "HighlightResource");
    }

    // ---- helpers ----

    // Drag and drop targets get distinct 60x60 cells in the UI strip: 5 columns, rows 80 px apart from the top.
    internal static Rect Cell(int column, int row)
    {
        // For example, Cell(4, 5) gives x = 1470 + 320 = 1790 and y = 1000 - 400 = 600. The y
        // value falls as the row grows.
        return new Rect(1470 + column * 80, 1000 - row * 80, 60, 60);
    }

    private static GameObject Node(string name, Transform parent, bool active = true)
    {
        // Every node carries a RectTransform, which the casts elsewhere rely on. Because SetParent
        // is called with false, local values stay as given.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    private static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        // The component is added after SetActive, so on an inactive node it is added while the
        // object is off.
        return Node(name, parent, active).AddComponent<T>();
    }

    private static Text Label(string name, Transform parent, string text = "")
    {
        // Labels do not take raycasts, so text never blocks clicks on the buttons or slots under
        // it.
        var label = Add<Text>(name, parent);
        label.text = text;
        label.raycastTarget = false;
        return label;
    }

    private Image Img(string name, Transform parent, string sprite = null)
    {
        var image = Add<Image>(name, parent);
        // With no sprite name the image has no sprite. Either way it ignores raycasts, unlike the
        // images that Btn and Slot add, which keep their default.
        image.sprite = sprite == null ? null : Sprite(sprite);
        image.raycastTarget = false;
        return image;
    }

    private Button Btn(string name, Transform parent)
    {
        var go = Node(name, parent);
        // Every button gets the generic Button sprite; TabButton later replaces it.
        go.AddComponent<Image>().sprite = Sprite("Button");
        return go.AddComponent<Button>();
    }

    private Button Btn(string name, Transform parent, Object target, string method)
    {
        var button = Btn(name, parent);
        // The overloads only differ in the listener argument: none, an int, or an Object.
        button.onClick.AddPersistentListener(target, method);
        return button;
    }

    private Button Btn(string name, Transform parent, Object target, string method, int argument)
    {
        var button = Btn(name, parent);
        button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    private Button Btn(string name, Transform parent, Object target, string method, Object argument)
    {
        var button = Btn(name, parent);
        button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    private Image TabButton(string name, Transform parent, string method)
    {
        // Reads the Tabs field, then replaces the generic sprite with the one named after the tab,
        // so "InventoryTab" shows the InventoryTab sprite.
        var image = Btn(name, parent, Tabs, method).image;
        image.sprite = Sprite(name);
        return image;
    }

    private ItemSlot Slot(string name, Transform parent, GameEvent contentUpdate)
    {
        var go = Node(name, parent);
        // A slot's own background image uses the Slot sprite, while its child images ignore
        // raycasts.
        go.AddComponent<Image>().sprite = Sprite("Slot");
        var slot = go.AddComponent<ItemSlot>();
        var focus = Img("Focus", go.transform, "SlotFocus");
        // The focus frame starts off.
        focus.enabled = false;
        var back = Img("DurabilityBack", go.transform, "Bar");
        // Every slot raises the shared ItemDragStarted and OpenItemDetails events, but its content
        // event comes from the caller.
        Set(slot, ("itemImage", Img("Icon", go.transform)), ("focusImage", focus), ("counter", Label("Count", go.transform)),
            ("DurabilityBack", back), ("DurabilityFront", Img("DurabilityFront", back.transform, "Bar")),
            ("ItemDragStarted", Event("ItemDragStarted")), ("ContentUpdate", contentUpdate),
            ("OpenItemDetails", Event("OpenItemDetails")), ("QualityMaterials", qualityMaterials),
            ("SpriteOverrides", new List<SlotOverrideSprite>()));
        // The tag lists start empty and non-null, because Gear and the ammo setup add to them
        // right after Slot returns.
        slot.AnyTag = new List<ItemTag>();
        slot.Tags = new List<ItemTag>();
        slot.ExcludeTags = new List<ItemTag>();
        return slot;
    }

    // A disabled scale animation along a straight curve; enabling it plays it once.
    private static ScaleAnimation Scale(GameObject go, float from, float to)
    {
        // The curve runs from `from` at time 0 to `to` at time 1, over 0.25 of animation time.
        // Scale(go, 1, 0) therefore shrinks its object.
        var animation = go.AddComponent<ScaleAnimation>();
        animation.AnimationCurve = AnimationCurve.Linear(0f, from, 1f, to);
        animation.animationTime = 0.25f;
        animation.enabled = false;
        return animation;
    }

    private UnityEventComponent Listen(Transform parent, string eventName, Object target, string method)
    {
        // Each call adds another listener component to the parent, so one node such as Events
        // holds many. Every listener gets its own response.
        var listener = parent.gameObject.AddComponent<GameEventListener>();
        listener.Event = Event(eventName);
        listener.Response = new UnityEventComponent();
        listener.Response.AddPersistentListener(target, method);
        // The response is returned so callers can chain more targets, as the stats refresh and
        // EquipmentChanged do.
        return listener.Response;
    }

    private UnityEventComponent Listen(Transform parent, string eventName, Object target, string method, bool argument)
    {
        var listener = parent.gameObject.AddComponent<GameEventListener>();
        listener.Event = Event(eventName);
        listener.Response = new UnityEventComponent();
        // Same as the other Listen, but every raise passes the fixed bool to the method.
        listener.Response.AddPersistentListener(target, method, argument);
        return listener.Response;
    }
}

/// <summary>
/// Stands in for the grid layout's placement (no renderer lays out the UI here): when the grid
/// wakes, after the Inventory on the same object made its slots, each child gets its own cell.
/// </summary>
public class ScreenGrid : MonoBehaviour
{
    /// <summary>
    /// The defaults give 5 columns starting at row 0.
    /// </summary>
    public int Columns = 5;
    public int FirstRow;

    private void Awake()
    {
        // Placement happens once, in Awake, so children added after that keep whatever rect they
        // had.
        for (int i = 0; i < transform.childCount; i++)
        {
            // The index counts every child, so a child without a RectTransform still uses up a
            // cell. With 20 slots, child 19 gets Cell(4, 3), a rect at (1790, 760).
            if (transform.GetChild(i) is RectTransform cell)
            {
                cell.screenRect = GameScene.Cell(i % Columns, FirstRow + i / Columns);
            }
        }
    }
}
