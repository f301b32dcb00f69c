// The host's scene, world part: the assets (items, skills, recipes, quests, enemy, effects, map, default
// profile) and everything under Game/World (services, camera, player, map and its details).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public partial class GameScene
{
    // Shared effect assets (one blip sound and two particle groups serve every slot).
    public AudioClipGroup Sound;
    public ParticleGroup ShotParticle, PuffParticle;
    public Material SpriteMaterial;

    // Data assets
    public EnemyData SlimeData;
    public List<Quest> Quests;
    public Crafting2RecipyCollection Workbench, Forge;
    public Map MapAsset;

    // Services
    public DataTypeLookup DataLookup;
    public TaskManager TaskManager;
    public WorldManager WorldManager;
    public EnemySystem EnemySystem;
    public ProjectileSystem ProjectileSystem;
    public AudioSourcePool AudioPool;
    public ObjectHighlighter Highlighter;

    // World things
    public CinemachineVirtualCamera VirtualCamera;
    public Player Player;
    public GameObject TargetMarker;
    public MapLoader Map;
    public TileFactory TileFactory;
    public EnemySpawner Spawner;
    public Resource Tree, Rock;
    public QuestGiver QuestGiver;
    public Crafting2Station PlainStation, MinigameStation;
    public VendingMachine VendingMachine;
    public EffectRegion Region;
    public Transform PlayerRespawn;

    // Prefab templates
    public ItemPickup PickupPrefab;
    public Enemy EnemyPrefab;
    public Text FloatyLinePrefab;
    public FloatyItemsLine FloatyItemsPrefab;

    // The project's own layers. Its collision matrix lets each trigger meet only what it is for: pickups
    // the collector, an effect region the player's body, the wake-up trigger enemies.
    const int PlayerLayer = 8, CollectorLayer = 9, PickupLayer = 10, WakeupLayer = 11, EnemyLayer = 12, RegionLayer = 13;

    /// <summary>
    /// Turns off every layer pairing for the four trigger layers except each layer's own partner.
    /// Physics.IgnoreLayerCollision changes global physics state and works both ways, so ignoring
    /// (A, B) also ignores (B, A). Every call here only adds an ignore. A later pass therefore
    /// cannot undo an earlier partner: the region pass ignores (Region, Collector), and no pass
    /// ever touches (Pickup, Collector). Pairs among the other layers, such as player body against
    /// enemy, keep the project's own settings.
    /// </summary>
    private static void BuildLayerMatrix()
    {
        // Each listed layer also ends up ignoring itself, because `other` runs over its own index.
        // Listing pickup and collector both ways matters: only the collector's own pass cuts it
        // off from layers other than pickups.
        foreach (var (layer, partner) in new[] { (PickupLayer, CollectorLayer), (CollectorLayer, PickupLayer), (RegionLayer, PlayerLayer), (WakeupLayer, EnemyLayer) })
        {
            // Unity has 32 layers, numbered 0 to 31.
            for (int other = 0; other < 32; other++)
            {
                if (other != partner)
                {
                    Physics.IgnoreLayerCollision(layer, other);
                }
            }
        }
    }

    /// <summary>
    /// Builds every ScriptableObject asset through WorldAsset, which names the asset, runs its
    /// setup lambda, then gives still-null serialized lists empty values. Order matters here. Sound
    /// and both particle groups come first because WorldShot reads them. Skills come before the
    /// items that name them as combat or craft skills. Items come before the recipes, quests, enemy
    /// loot and profile that point at them. WorldItem and WorldSkill also register each asset in
    /// Items and Skills under its name.
    /// </summary>
    private void BuildAssets()
    {
        // AudioClip.Create with 4410 samples on one channel at 44100 Hz gives a 0.1 second mono
        // clip. This clip is the single Sound shared by every sound slot below.
        Sound = WorldAsset<AudioClipGroup>("Blip", g => g.Clips = new[] { AudioClip.Create("blip", 4410, 1, 44100, false) });
        // Shot systems last 1.5 s and puffs 0.5 s; ParticleAsset stores each as a ParticleGroup
        // around a prefab template.
        ShotParticle = ParticleAsset("Shot", 1.5f);
        PuffParticle = ParticleAsset("Puff", 0.5f);
        // The one material that SpriteThing assigns as sharedMaterial to every sprite it makes.
        SpriteMaterial = new Material("Sprite");

        // Skills: three groups, each with its sub skills.
        var combat = WorldSkill("Combat", null, StatType.Life, 1, "+1 life per level");
        // Sub skills pass their group as parent, and WorldSkill gives them the second background
        // colour. The last two arguments are the stat added per level and the line shown for it.
        var melee = WorldSkill("Melee", combat, StatType.Damage, 1, "+1 damage per level");
        var ranged = WorldSkill("Ranged", combat, StatType.AttackSpeed, 2, "+2 attack speed per level");
        var gathering = WorldSkill("Gathering", null, StatType.Life, 1, "+1 life per level");
        var woodcutting = WorldSkill("Woodcutting", gathering, StatType.CuttingStrength, 1, "+1 cutting strength per level");
        var mining = WorldSkill("Mining", gathering, StatType.MiningStrength, 1, "+1 mining strength per level");
        var crafting = WorldSkill("Crafting", null, StatType.Life, 1, "+1 life per level");
        var smithing = WorldSkill("Smithing", crafting, StatType.Armor, 1, "+1 armor per level");

        // Items
        var sword = WorldItem("Sword", "A short blade.", 10, 1, t =>
        {
            WorldTags(t, ItemTag.Weapon);
            t.MaxDurability = 50;
            t.Stats = new List<CombatStat> { WorldStat(StatType.Damage, 2), WorldStat(StatType.AttackRange, 20) };
            // Every projectile comes from WorldShot: the sword's flies at speed 8 for 1 damage,
            // the bow's at 12.
            t.Projectile = WorldShot(8f, 1);
            t.CombatSkill = melee;
        });
        var bow = WorldItem("Bow", "Shoots arrows.", 12, 1, t =>
        {
            // The bow carries both the ranged-weapon and the arrows tag, the latter shared with
            // the Arrow item.
            WorldTags(t, ItemTag.RangedWeapon, ItemTag.Arrows);
            t.MaxDurability = 50;
            t.Stats = new List<CombatStat> { WorldStat(StatType.Damage, 2), WorldStat(StatType.AttackRange, 40) };
            t.Projectile = WorldShot(12f, 1);
            t.CombatSkill = ranged;
        });
        // Arrows stack to 50. Wood, stone, goo and planks stack to 20, and food, flasks and crates
        // to 10.
        var arrow = WorldItem("Arrow", "Ammo for a bow.", 1, 50, t => WorldTags(t, ItemTag.Arrows));
        var axe = WorldItem("Axe", "Cuts trees.", 8, 1, t =>
        {
            WorldTags(t, ItemTag.Axe);
            t.MaxDurability = 30;
            t.Stats = new List<CombatStat> { WorldStat(StatType.CuttingStrength, 25) };
        });
        var pickaxe = WorldItem("Pickaxe", "Breaks rocks.", 8, 1, t =>
        {
            WorldTags(t, ItemTag.Pick);
            t.MaxDurability = 30;
            t.Stats = new List<CombatStat> { WorldStat(StatType.MiningStrength, 30) };
        });
        var helmet = WorldItem("Helmet", "Guards the head.", 6, 1, t =>
        {
            WorldTags(t, ItemTag.Helmet);
            t.MaxDurability = 40;
            t.Stats = new List<CombatStat> { WorldStat(StatType.Armor, 1) };
        });
        var armor = WorldItem("BodyArmor", "Guards the body.", 10, 1, t =>
        {
            WorldTags(t, ItemTag.Body);
            t.MaxDurability = 40;
            t.Stats = new List<CombatStat> { WorldStat(StatType.Armor, 2), WorldStat(StatType.Life, 5) };
            t.AnimationOverrideSprites = new List<Sprite> { Sprite("armor_0"), Sprite("armor_1") };
        });
        var boots = WorldItem("Boots", "Light on the feet.", 6, 1, t =>
        {
            WorldTags(t, ItemTag.Legs);
            t.MaxDurability = 40;
            t.Stats = new List<CombatStat> { WorldStat(StatType.MovementSpeed, 20), WorldStat(StatType.Armor, 1) };
        });
        var lantern = WorldItem("Lantern", "A charm of light.", 5, 1, t =>
        {
            // Lantern, compass and charm all carry the utility tag and differ only in their single
            // stat.
            WorldTags(t, ItemTag.Utility);
            t.Stats = new List<CombatStat> { WorldStat(StatType.Life, 2) };
        });
        var compass = WorldItem("Compass", "Points the way.", 5, 1, t =>
        {
            WorldTags(t, ItemTag.Utility);
            t.Stats = new List<CombatStat> { WorldStat(StatType.MovementSpeed, 10) };
        });
        var charm = WorldItem("Charm", "A lucky charm.", 5, 1, t =>
        {
            WorldTags(t, ItemTag.Utility);
            t.Stats = new List<CombatStat> { WorldStat(StatType.Armor, 1) };
        });
        // The four consumables give an instant heal of 5, a 30-second damage bonus of 2, 50
        // essence and 5 juice.
        var apple = WorldItem("Apple", "A fresh apple.", 2, 10,
            t => t.ConsumeEffects = new List<ConsumeEffect> { new ConsumeEffect { Action = ConsumeAction.InstantHeal, Value = 5 } });
        var stew = WorldItem("Stew", "A hearty stew.", 4, 10, t => t.ConsumeEffects = new List<ConsumeEffect>
        {
            new ConsumeEffect { Action = ConsumeAction.AddBonusForDuration, Duration = 30f, StatBonus = WorldStat(StatType.Damage, 2) }
        });
        // The essence orb, juice flask and stone sword all have a base essence value of 0.
        var essence = WorldItem("EssenceOrb", "Holds raw essence.", 0, 10,
            t => t.ConsumeEffects = new List<ConsumeEffect> { new ConsumeEffect { Action = ConsumeAction.InstantEssence, Value = 50 } });
        var juice = WorldItem("JuiceFlask", "A flask of space juice.", 0, 10,
            t => t.ConsumeEffects = new List<ConsumeEffect> { new ConsumeEffect { Action = ConsumeAction.InstantJuice, Value = 5 } });
        // Plain materials pass no lambda, so any list fields they have stay null until
        // WorldAsset's Fill pass swaps in empty lists.
        var wood = WorldItem("Wood", "A log.", 1, 20);
        var stone = WorldItem("Stone", "A chunk of stone.", 1, 20);
        var goo = WorldItem("SlimeGoo", "Sticky.", 2, 20);
        // A plank costs 2 wood, yields 1 and needs no minigame, at smithing level 1 for 5
        // experience. The crate costs 3 wood at level 3 for 15.
        var plank = WorldItem("Plank", "A sawn board.", 1, 20, t =>
        {
            t.Crafting2Recipy = new List<ItemType.MaterialCost> { new ItemType.MaterialCost { Amount = 2, ItemType = wood } };
            t.CraftedCount = 1;
            t.Crafting2NoMinigame = true;
            t.CraftSkill = smithing;
            t.CraftLevel = 1;
            t.CraftExp = 5;
        });
        var crate = WorldItem("Crate", "A sturdy box.", 4, 10, t =>
        {
            t.Crafting2Recipy = new List<ItemType.MaterialCost> { new ItemType.MaterialCost { Amount = 3, ItemType = wood } };
            t.CraftedCount = 1;
            t.Crafting2NoMinigame = true;
            t.CraftSkill = smithing;
            t.CraftLevel = 3;
            t.CraftExp = 15;
        });
        // The stone sword costs 1 wood and 2 stone. Unlike plank and crate it sets no
        // Crafting2NoMinigame flag and has a bonus collection of four stats. It sits in the Forge
        // collection used by MinigameStation.
        var stoneSword = WorldItem("StoneSword", "A heavy stone blade.", 0, 1, t =>
        {
            WorldTags(t, ItemTag.Weapon);
            t.MaxDurability = 60;
            t.Stats = new List<CombatStat> { WorldStat(StatType.Damage, 3), WorldStat(StatType.AttackRange, 20) };
            t.Projectile = WorldShot(8f, 1);
            t.CombatSkill = melee;
            t.Crafting2Recipy = new List<ItemType.MaterialCost>
            {
                new ItemType.MaterialCost { Amount = 1, ItemType = wood },
                new ItemType.MaterialCost { Amount = 2, ItemType = stone }
            };
            t.CraftedCount = 1;
            // A nested WorldAsset call: the bonus collection is created, named and filled inside
            // the sword's own setup lambda.
            t.BonusCollection = WorldAsset<Crafting2BonusCollection>("SwordBonuses", b => b.Bonuses = new List<CombatStat>
            {
                WorldStat(StatType.Damage, 1), WorldStat(StatType.AttackSpeed, 10), WorldStat(StatType.Life, 2), WorldStat(StatType.Armor, 1)
            });
            t.CraftSkill = smithing;
            t.CraftLevel = 1;
            t.CraftExp = 20;
            // The stone sword is the only item given a craft analytics id.
            t.AnalyticsOnCraftId = "CRAFT_STONESWORD";
        });

        // BuildWorld hands Workbench to PlainStation and Forge to MinigameStation.
        Workbench = WorldAsset<Crafting2RecipyCollection>("Workbench", c => c.Items = new List<ItemType> { plank, crate });
        Forge = WorldAsset<Crafting2RecipyCollection>("Forge", c => c.Items = new List<ItemType> { stoneSword });

        // The order of this list is the order handed to QuestGiver.Quests in BuildWorld.
        Quests = new List<Quest>
        {
            WorldAsset<Quest>("SlimeQuest", q =>
            {
                q.PreInteractionLine = "Psst! Over here!";
                q.IntroLines = new List<string> { "Slimes keep raiding my garden.", "Bring me their goo." };
                q.QuestInProgressLine = "I need:";
                q.OutroLines = new List<string> { "Thank you!", "Take these." };
                q.TakeTaskItems = true;
                // The slime quest asks for 2 goo, which slimes drop per SlimeData's common loot.
                // It rewards 2 apples and 1 essence orb.
                q.Tasks = new List<QuestItems> { new QuestItems { Type = goo, amount = 2 } };
                q.Rewards = new List<QuestItems> { new QuestItems { Type = apple, amount = 2 }, new QuestItems { Type = essence, amount = 1 } };
            }),
            WorldAsset<Quest>("WoodQuest", q =>
            {
                q.PreInteractionLine = "One more thing...";
                q.IntroLines = new List<string> { "My fence is broken." };
                q.QuestInProgressLine = "I need:";
                q.OutroLines = new List<string> { "Splendid!" };
                q.TakeTaskItems = true;
                // The wood quest asks for 3 wood and rewards one juice flask.
                q.Tasks = new List<QuestItems> { new QuestItems { Type = wood, amount = 3 } };
                q.Rewards = new List<QuestItems> { new QuestItems { Type = juice, amount = 1 } };
            })
        };

        // The slime's attack clip: 0.6 s, the shot leaves halfway.
        var slimeController = new RuntimeAnimatorController { name = "Slime" };
        slimeController.AddEvent("Attack", "FireProjectile", 0.6f, 0.3f);
        // Slime stats: level 1, 5 health, 10 experience per kill and 3 respawn seconds. Its shot,
        // from WorldShot, flies at speed 5 for 1 damage.
        SlimeData = WorldAsset<EnemyData>("Slime", e =>
        {
            e.Level = 1;
            e.KillExp = 10;
            e.MaxHealth = 5;
            e.RespawnSeconds = 3;
            e.AttackRange = 3f;
            e.AttackSpeed = 100;
            e.MoveSpeed = 2f;
            e.AttackInfo = WorldShot(5f, 1);
            e.AnimatorController = slimeController;
            // Vector2Int(1, 2) is the min and max count of the goo drop. The essence orb is the
            // rare drop, with Chance 25.
            e.CommonLoot = new List<CommonDrop> { new CommonDrop { LootType = goo, MinMaxCount = new Vector2Int(1, 2) } };
            e.RareLoot = new List<RareDrop> { new RareDrop { LootType = essence, Chance = 25f } };
        });

        // An empty map: MapLoader makes chunk (0, 0) for it.
        MapAsset = WorldAsset<Map>("Map");

        // The starting profile has the combat, melee, crafting and smithing skills but none from
        // gathering, and no ranged skill, though its inventory holds a bow.
        DefaultProfile = WorldAsset<PlayerProfile>("DefaultProfile", p =>
        {
            p.Name = "Player";
            p.Position = Vector3.zero;
            p.SavedHP = 100;
            p.SavedEssence = 100;
            p.SavedJuice = 10;
            p.SavedRerolls = 1;
            p.Skills = new List<PlayerSkill> { new PlayerSkill(combat), new PlayerSkill(melee), new PlayerSkill(crafting), new PlayerSkill(smithing) };
            // start and counts are parallel arrays of 16 entries, so entry i pairs start[i] with
            // counts[i]. Both must change together or the loop misreads or overruns counts.
            // Lantern is listed twice, so it fills two slots.
            var start = new[] { bow, arrow, pickaxe, helmet, armor, boots, lantern, apple, stew, essence, juice, wood, stone, compass, charm, lantern };
            var counts = new[] { 1, 10, 1, 1, 1, 1, 1, 3, 2, 1, 1, 4, 4, 1, 1, 1 };
            p.Inventory = new List<InventoryContent>();
            for (int i = 0; i < start.Length; i++)
            {
                var item = new Item(start[i]) { Count = counts[i] };
                // Slots fill a grid five wide, row by row. For example i = 8 (stew) lands at (3,
                // 1) and i = 15 (the second lantern) at (0, 3). TypeName is the asset name, the
                // same key WorldItem used in Items.
                p.Inventory.Add(new InventoryContent { position = new Vector2Int(i % 5, i / 5), item = item, TypeName = start[i].name });
            }
            // The sword goes in the weapon slot and the axe in the axe slot, while the pickaxe
            // starts in the inventory.
            p.Equipment = new List<EquipmentContent>
            {
                new EquipmentContent { position = EquipmentSlotOrder.Weapon, Item = new Item(sword), TypeName = sword.name },
                new EquipmentContent { position = EquipmentSlotOrder.Axe, Item = new Item(axe), TypeName = axe.name }
            };
            p.Tasks = new List<SavedTask>();
            // The bank starts as one empty container.
            p.Bank = new List<ItemContainer> { new ItemContainer() };
        });
    }

    /// <summary>
    /// Builds the Game/World hierarchy and expects BuildAssets to have run first: it reads Items,
    /// Skills, Sound, the particle groups, the recipe collections, Quests and SlimeData.
    /// </summary>
    private void BuildWorld()
    {
        // Unity starts play with fresh static state; the enemy pool is static, so a new scene drops the last one's.
        typeof(EnemySpawner).GetField("pool", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Scene-wide fog; the effect region below carries its own fog colour.
        RenderSettings.fog = true;
        RenderSettings.fogColor = new Color(0.7f, 0.8f, 0.9f);
        // The layer matrix is global physics state, so it is set once here, no matter which
        // objects already exist.
        BuildLayerMatrix();

        // Services, first in the hierarchy so they wake before the things that use them.
        DataLookup = WorldKit.Add<DataTypeLookup>(WorldKit.Child("DataTypeLookup", World));
        foreach (var pair in Items)
        {
            DataLookup.serializedItems.Add(new ItemTypePair { Key = pair.Key, Value = pair.Value });
        }
        foreach (var pair in Skills)
        {
            DataLookup.serializedSkills.Add(new SkillTypePair { Key = pair.Key, Value = pair.Value });
        }
        TaskManager = WorldKit.Add<TaskManager>(WorldKit.Child("TaskManager", World));
        WorldManager = WorldKit.Add<WorldManager>(WorldKit.Child("WorldManager", World));
        EnemySystem = WorldKit.Add<EnemySystem>(WorldKit.Child("EnemySystem", World));
        ProjectileSystem = WorldKit.Add<ProjectileSystem>(WorldKit.Child("ProjectileSystem", World));
        AudioPool = WorldKit.Add<AudioSourcePool>(WorldKit.Child("AudioSourcePool", World));
        // The pool's template is an AudioSource on a separate prefab object, not on a child of
        // World.
        AudioPool.prefab = WorldKit.Add<AudioSource>(Engine.MakePrefab(new GameObject("AudioSource")));
        Highlighter = WorldKit.Add<ObjectHighlighter>(WorldKit.Child("ObjectHighlighter", World));
        // Two separate materials, one for highlighting resources and one for enemies.
        Highlighter.ResourceHighlight = new Material("ResourceHighlight");
        Highlighter.EnemyHighlight = new Material("EnemyHighlight");
        // Four named, empty container objects under World; no component is added to them here.
        WorldKit.Child("ParticlePool", World);
        WorldKit.Child("MonsterPool", World);
        WorldKit.Child("ActiveStuff", World);
        WorldKit.Child("Spawn", World);
        // The respawn point sits 2 units behind the origin and carries the PlayerRespawn tag.
        PlayerRespawn = WorldKit.Child("PlayerRespawn", World, new Vector3(0f, 0f, -2f)).transform;
        PlayerRespawn.gameObject.tag = "PlayerRespawn";

        // The main camera sees the whole play area (about 12 units around the origin).
        var cameraObject = WorldKit.Child("Main Camera", World, new Vector3(0f, 30f, -18f));
        cameraObject.tag = "MainCamera";
        // LookRotation of the negated position points the camera at the origin: from (0, 30, -18)
        // it looks down and forward.
        cameraObject.transform.rotation = Quaternion.LookRotation(-cameraObject.transform.position, Vector3.up);
        Camera = WorldKit.Add<Camera>(cameraObject);
        // The projectile system gets the same Camera component just added to the main camera
        // object.
        ProjectileSystem.Camera = Camera;
        // The virtual camera starts at exactly the main camera's position and rotation.
        var vcam = WorldKit.Child("CM vcam", World, cameraObject.transform.position);
        vcam.transform.rotation = cameraObject.transform.rotation;
        VirtualCamera = WorldKit.Add<CinemachineVirtualCamera>(vcam);

        // Templates come before the player because FloatyThing uses the floaty prefabs. The player
        // comes before the map because the map loads around Player.transform. The details below
        // follow BuildMap because DetailThing asks Map for their chunk.
        BuildTemplates();
        BuildPlayer();
        BuildMap();

        // Map details, each under the detail chunk of its position.
        Tree = ResourceThing("Tree", new Vector3(-4f, 0f, 2f), Items["Wood"], StatType.CuttingStrength, InteractionResult.AxeHit,
            Skills["Woodcutting"], 5, "tree_0", "tree_1");
        Rock = ResourceThing("Rock", new Vector3(-4f, 0f, -2f), Items["Stone"], StatType.MiningStrength, InteractionResult.PickaxeHit,
            Skills["Mining"], 10, "rock_0", "rock_1");

        // The quest giver is a tappable detail whose floaty text sits 1.5 units above it.
        var giver = TappableThing("QuestGiver", new Vector3(0f, 0f, 4f));
        QuestGiver = WorldKit.Add<QuestGiver>(giver);
        QuestGiver.Quests = Quests;
        QuestGiver.textWriter = FloatyThing(giver.transform);
        QuestGiver.LineDuration = 3f;
        QuestGiver.PickupPrefab = PickupPrefab;
        QuestGiver.NoQuestAvailableLine = new List<string> { "I have nothing more for you." };
        QuestGiver.QuestCompleted = Sound;
        QuestGiver.CompletedParticle = PuffParticle;

        // Two stations, each a tappable detail holding its own recipe collection.
        PlainStation = StationThing("CraftingStation", new Vector3(4f, 0f, -1f), Workbench);
        MinigameStation = StationThing("MinigameStation", new Vector3(4f, 0f, 2f), Forge);

        var vending = DetailThing("VendingMachine", new Vector3(2f, 0f, -5f));
        SpriteThing(vending, "vending");
        VendingMachine = WorldKit.Add<VendingMachine>(vending);
        // The stock list is set by field name through Set. Stew alone overrides its price, to 2
        // space juice; the helmet is the one entry without MultiBuy.
        Set(VendingMachine, ("stock", new List<StoreItem>
        {
            new StoreItem { item = new Item(Items["Apple"]), Currency = CurrencyType.Essence, MultiBuy = true },
            new StoreItem { item = new Item(Items["Arrow"]), Currency = CurrencyType.Essence, MultiBuy = true },
            new StoreItem { item = new Item(Items["Helmet"]), Currency = CurrencyType.Essence },
            new StoreItem { item = new Item(Items["Stew"]), Currency = CurrencyType.SpaceJuice, OverridePrice = 2, MultiBuy = true }
        }));

        // Away from the stations, and 4 units from the effect region: its slime fights a player standing in it.
        var spawner = DetailThing("Spawner", new Vector3(-8f, 0f, -12f));
        // The spawner takes the enemy prefab from BuildTemplates and SlimeData from BuildAssets.
        Spawner = WorldKit.Add<EnemySpawner>(spawner);
        Spawner.EnemyPrefab = EnemyPrefab;
        Spawner.enemyData = SlimeData;

        // Away from the stations and the resources.
        var region = WorldKit.Child("EffectRegion", World, new Vector3(-8f, 0f, -8f));
        // The region is a plain child of World, not a map detail, so it gets no detail id. On
        // RegionLayer its trigger meets only colliders on PlayerLayer, and the player's body is
        // the one built here.
        region.layer = RegionLayer;
        // A trigger sphere of radius 2. The spawner at (-8, 0, -12) is 4 units from its centre at
        // (-8, 0, -8), twice the radius.
        WorldKit.Sphere(region, 2f, true);
        Region = WorldKit.Add<EffectRegion>(region);
        Region.fogColor = new Color(0.5f, 0.2f, 0.6f);
        Region.setLandscapeColor = true;
        Region.landscapeColor = new Color(0.4f, 0.3f, 0.5f);
    }

    // Prefab templates: item pickup, enemy, floaty text lines.
    private void BuildTemplates()
    {
        // On PickupLayer the pickup's trigger meets only the player's collector sphere.
        var pickup = Engine.MakePrefab(new GameObject("ItemPickup"));
        pickup.layer = PickupLayer;
        var area = WorldKit.Sphere(pickup, 0.1f, true);
        // The pickup area collider starts disabled on the template.
        area.enabled = false;
        PickupPrefab = WorldKit.Add<ItemPickup>(pickup);
        // The sprite sits on a child named Bouncy, and that same transform becomes bouncyPart.
        PickupPrefab.Renderer = SpriteThing(WorldKit.Child("Bouncy", pickup.transform), "pickup");
        PickupPrefab.bouncyPart = PickupPrefab.Renderer.transform;
        PickupPrefab.pickupArea = area;
        // DropBounce rises from 0 to 0.6 at the curve's midpoint and falls back to 0.
        PickupPrefab.DropBounce = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.6f), new Keyframe(1f, 0f));
        PickupPrefab.DropSpeedMultiplier = 2f;
        PickupPrefab.PickupAcceleration = 1f;
        PickupPrefab.CollectSound = Sound;
        PickupPrefab.CantCollectSound = Sound;

        // A floaty line is a bare Text on a RectTransform. An items line gets ItemPrefab, an
        // object with Text and Icon children.
        FloatyLinePrefab = WorldKit.Add<Text>(Engine.MakePrefab(new GameObject("FloatyLine", typeof(RectTransform))));
        var floatyItem = Engine.MakePrefab(new GameObject("FloatyItem", typeof(RectTransform)));
        WorldKit.Add<Text>(WorldKit.Child("Text", floatyItem.transform));
        WorldKit.Add<Image>(WorldKit.Child("Icon", floatyItem.transform));
        FloatyItemsPrefab = WorldKit.Add<FloatyItemsLine>(Engine.MakePrefab(new GameObject("FloatyItems", typeof(RectTransform))));
        FloatyItemsPrefab.ItemPrefab = floatyItem;

        var enemy = Engine.MakePrefab(new GameObject("Enemy"));
        // On EnemyLayer, the enemy's solid 0.5 sphere is what the player's wakeup trigger meets.
        // The same collider is stored as myCollider.
        enemy.layer = EnemyLayer;
        WorldKit.Add<Animator>(enemy);
        WorldKit.Add<NavMeshAgent>(enemy);
        var body = WorldKit.Sphere(enemy, 0.5f, false);
        WorldKit.Feedback(enemy);
        EnemyPrefab = WorldKit.Add<Enemy>(enemy);
        EnemyPrefab.myCollider = body;
        // Enemy projectiles start 0.5 units above the enemy's root.
        EnemyPrefab.projectileSpawn = WorldKit.Child("ProjectileSpawn", enemy.transform, new Vector3(0f, 0.5f, 0f)).transform;
        EnemyPrefab.GraphicsTransform = SpriteThing(WorldKit.Child("Graphics", enemy.transform), "slime").transform;
        EnemyPrefab.PickupPrefab = PickupPrefab;
        // Enemy bars show the level; the player's bar, built with false, does not.
        EnemyPrefab.StatusBar = WorldKit.Bar(enemy.transform, true);
        EnemyPrefab.HurtMaterial = new Material("Hurt");
    }

    private void BuildPlayer()
    {
        // All player scripts sit on one object on PlayerLayer and are linked to each other by
        // field assignment further down.
        var player = WorldKit.Child("Player", World);
        player.layer = PlayerLayer;
        Player = WorldKit.Add<Player>(player);
        var targeting = WorldKit.Add<PlayerTargeting>(player);
        var movement = WorldKit.Add<PlayerMovement>(player);
        var agent = WorldKit.Add<NavMeshAgent>(player);
        var attacking = WorldKit.Add<PlayerAttacking>(player);
        var equipment = WorldKit.Add<PlayerEquipment>(player);
        var interacter = WorldKit.Add<PlayerInteracter>(player);
        // The player's solid body is a 0.4 sphere raised 0.5 off the ground.
        WorldKit.Sphere(player, 0.4f, false).center = new Vector3(0f, 0.5f, 0f);

        // Graphics: the animator and its event receiver, and the sprites the equipment drives.
        var graphics = WorldKit.Child("Graphics", player.transform);
        // Unity sends animation events to components on the Animator's own object, which is why
        // PlayerAnimationEvents is added to Graphics and not to the player root.
        var animator = WorldKit.Add<Animator>(graphics);
        // The swing, shot and heavy swing clips, each with its hit event about halfway.
        animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Player" };
        animator.runtimeAnimatorController.AddEvent("Attack", "HitFeedback", 0.5f, 0.25f);
        animator.runtimeAnimatorController.AddEvent("Fire", "HitFeedback", 0.6f, 0.35f);
        animator.runtimeAnimatorController.AddEvent("HeavyAttack", "HitFeedback", 0.8f, 0.45f);
        animator.runtimeAnimatorController.AddSprite("Body", Sprite("body_0"));
        animator.runtimeAnimatorController.AddSprite("Hands", Sprite("hands_0"));
        var events = WorldKit.Add<PlayerAnimationEvents>(graphics);
        events.Targeting = targeting;
        events.Equipment = equipment;
        events.Animator = animator;
        events.FootstepSound = Sound;
        equipment.Player = Player;
        equipment.Attacking = attacking;
        equipment.Armor = SpriteThing(WorldKit.Child("Body", graphics.transform), "body_0");
        equipment.Hands = SpriteThing(WorldKit.Child("Hands", graphics.transform), "hands_0");
        // The head sprite sits 0.8 up, and weapon, pickaxe and axe share the hand position (0.3,
        // 0.5).
        equipment.Helmet = SpriteThing(WorldKit.Child("Head", graphics.transform, new Vector3(0f, 0.8f, 0f)), "head");
        equipment.defaultHead = Sprite("head");
        equipment.Weapon = SpriteThing(WorldKit.Child("Weapon", graphics.transform, new Vector3(0.3f, 0.5f, 0f)), "weapon");
        equipment.PickAxe = SpriteThing(WorldKit.Child("PickAxe", graphics.transform, new Vector3(0.3f, 0.5f, 0f)), "pickaxe");
        equipment.Axe = SpriteThing(WorldKit.Child("Axe", graphics.transform, new Vector3(0.3f, 0.5f, 0f)), "axe");
        // Only the weapon sprite starts visible.
        equipment.PickAxe.gameObject.SetActive(false);
        equipment.Axe.gameObject.SetActive(false);

        // The wakeup and collector triggers are children, so they follow the player while keeping
        // their own layers. The matrix applies per collider: the radius-4 wakeup sphere meets only
        // enemies, and the radius-3 collector sphere meets only pickups.
        var wakeup = WorldKit.Child("WakeupSource", player.transform);
        wakeup.layer = WakeupLayer;
        WorldKit.Add<EnemyWakeupSource>(wakeup);
        WorldKit.Sphere(wakeup, 4f, true);
        var collector = WorldKit.Child("Collector", player.transform);
        collector.layer = CollectorLayer;
        WorldKit.Sphere(collector, 3f, true);

        // The marker hangs under World, not the player, so it does not move with the player; it
        // starts hidden.
        TargetMarker = SpriteThing(WorldKit.Child("TargetMarker", World), "marker").gameObject;
        TargetMarker.SetActive(false);

        Player.Targeting = targeting;
        Player.Equipment = equipment;
        Player.Collector = WorldKit.Add<ItemCollector>(collector);
        Player.Attacking = attacking;
        Player.Movement = movement;
        Player.StatusBar = WorldKit.Bar(player.transform, false);
        Player.Writer = FloatyThing(player.transform);
        Player.PlayerStatsUpdated = Event("PlayerStatsUpdated");
        Player.MyAnimator = animator;
        Player.HurtSound = Sound;
        Player.HurtParticle = PuffParticle;
        Player.HurtMaterial = new Material("Hurt");
        Player.DeathSound = Sound;
        Player.DeathParticle = PuffParticle;
        Player.LineDuration = 2f;

        targeting.Movement = movement;
        targeting.Attacking = attacking;
        targeting.Interacter = interacter;
        // HighlightEnemy is requested by name here and again for attacking's HighlightEvent.
        targeting.HighlightEnemy = Event("HighlightEnemy");
        targeting.HiglightInteractable = Event("HiglightInteractable");
        targeting.GraphicsTransform = graphics.transform;
        targeting.Equipment = equipment;

        movement.MaxNavDistance = 15f;
        movement.InteractStopDistance = 0.9f;
        // Set assigns non-public fields by name from name-value pairs, here the movement script's
        // animator, sprite transform, virtual camera, marker and agent.
        Set(movement, ("animator", animator), ("spriteTransform", graphics.transform), ("vCam", VirtualCamera),
            ("TargetMarker", TargetMarker), ("agent", agent));

        // Unarmed attacks fire the same kind of shot as the sword: speed 8, 1 damage.
        attacking.cooldown = 1.2f;
        attacking.UnarmedProjectile = WorldShot(8f, 1);
        attacking.playerTargeting = targeting;
        attacking.player = Player;
        attacking.animator = animator;
        attacking.Weapon = equipment.Weapon.transform;
        attacking.HighlightEvent = Event("HighlightEnemy");

        Set(interacter, ("animator", animator), ("equipment", equipment), ("player", Player));
    }

    private void BuildMap()
    {
        // The landscape is one green material plus a triangle mesh per piece kind. Flat pieces sit
        // at height 0, edges at ±0.15, and edge tops, bottoms and corners at ±0.3.
        TileFactory = WorldKit.Add<TileFactory>(WorldKit.Child("TileFactory", World));
        TileFactory.material = new Material("Landscape") { color = new Color(0.3f, 0.6f, 0.2f) };
        TileFactory.flat = WorldKit.Triangle("flat", 0f);
        TileFactory.flatCutLeft = WorldKit.Triangle("flatCutLeft", 0f);
        TileFactory.flatCutRight = WorldKit.Triangle("flatCutRight", 0f);
        // Each edge and corner kind is a one-element list.
        TileFactory.edges = new List<Mesh> { WorldKit.Triangle("edge", 0.15f) };
        TileFactory.edgesFlipped = new List<Mesh> { WorldKit.Triangle("edgeFlipped", -0.15f) };
        TileFactory.edgeTops = new List<Mesh> { WorldKit.Triangle("edgeTop", -0.3f) };
        TileFactory.edgeBottoms = new List<Mesh> { WorldKit.Triangle("edgeBottom", 0.3f) };
        TileFactory.cornerOuters = new List<Mesh> { WorldKit.Triangle("cornerOuter", -0.3f) };
        TileFactory.cornerInners = new List<Mesh> { WorldKit.Triangle("cornerInner", 0.3f) };

        // Both chunk prefabs below use this tile prefab, made of TileLoader and MeshFilter, as
        // their prefab.
        var tile = Engine.MakePrefab(new GameObject("Tile"));
        var tileLoader = WorldKit.Add<TileLoader>(tile);
        WorldKit.Add<MeshFilter>(tile);
        // Streaming loads use one combined mesh; whole-map loads (the editor's Load) use per-tile loaders.
        var emptyChunk = WorldKit.Add<ChunkLoader>(Engine.MakePrefab(new GameObject("Chunk")));
        WorldKit.Add<MeshFilter>(emptyChunk.gameObject);
        emptyChunk.prefab = tileLoader;
        var tiledChunk = WorldKit.Add<ChunkLoader>(Engine.MakePrefab(new GameObject("TiledChunk")));
        WorldKit.Add<MeshFilter>(tiledChunk.gameObject);
        tiledChunk.prefab = tileLoader;
        // Only the tiled chunk runs CreateTiles on the prefab itself; the empty chunk is left
        // without it.
        tiledChunk.CreateTiles();

        var map = WorldKit.Child("Map", World);
        Map = WorldKit.Add<MapLoader>(map);
        Map.LoadWholeMap = false;
        Map.LoadAtStart = MapAsset;
        Map.chunkPrefab = tiledChunk;
        Map.emptyChunkPrefab = emptyChunk;
        // DetailChunks is the parent under which Map keeps the detail chunks that DetailThing asks
        // for.
        Map.detailChunks = WorldKit.Child("DetailChunks", map.transform).transform;
        // Chunks load around the player, within 50 units.
        Map.loadingTarget = Player.transform;
        Map.LoadDistance = 50f;
        Map.NewChunkRandomness = 0;
    }

    /// <summary>
    /// Creates a named asset. The setup lambda runs before WorldKit.Fill, so Fill only swaps in
    /// empty lists and objects where the lambda left a field null, and never overwrites what it
    /// set.
    /// </summary>
    private T WorldAsset<T>(string name, Action<T> fill = null) where T : ScriptableObject
    {
        return Engine.CreateAsset<T>(asset =>
        {
            asset.name = name;
            fill?.Invoke(asset);
            WorldKit.Fill(asset, 0);
        });
    }

    /// <summary>
    /// Sets the common item fields, then the lambda, then registers the asset under its name. The
    /// icon is the sprite of the name and the world sprite adds "_world": "Sword" gives
    /// "Sword_world".
    /// </summary>
    private ItemType WorldItem(string name, string description, int essence, int stackSize, Action<ItemType> fill = null)
    {
        var type = WorldAsset<ItemType>(name, t =>
        {
            t.Description = description;
            t.Icon = Sprite(name);
            t.WorldSprite = Sprite(name + "_world");
            t.BaseEssenceValue = essence;
            t.MaxStackSize = stackSize;
            fill?.Invoke(t);
        });
        Items.Add(name, type);
        return type;
    }

    /// <summary>
    /// A skill with no parent gets the first background colour, and a sub skill the second. Each
    /// level gives one bonus of perLevel. The analytics id upper-cases the name: "Woodcutting"
    /// gives "SKILL_WOODCUTTING". The skill is registered under its name in Skills.
    /// </summary>
    private SkillType WorldSkill(string name, SkillType parent, StatType bonus, int perLevel, string line)
    {
        var skill = WorldAsset<SkillType>(name, s =>
        {
            s.DisplayName = name;
            s.Icon = Sprite(name);
            s.BGSprite = Sprite("skill_bg");
            s.BGColor = parent == null ? new Color(0.8f, 0.7f, 0.4f) : new Color(0.5f, 0.7f, 0.9f);
            s.BonusPerLevel = WorldStat(bonus, perLevel);
            s.ParentSkill = parent;
            s.BonusLine = line;
            s.LevelsPerBonus = 1;
            s.AnalyticsId = "SKILL_" + name.ToUpperInvariant();
        });
        Skills.Add(name, skill);
        return skill;
    }

    /// <summary>
    /// system.main returns a struct that writes straight through to the particle system, so setting
    /// fields on the local copy changes the template. The group stores the system, which stays idle
    /// until played because playOnAwake is off.
    /// </summary>
    private ParticleGroup ParticleAsset(string name, float duration)
    {
        var template = Engine.MakePrefab(new GameObject(name + "Particle"));
        var system = template.AddComponent<ParticleSystem>();
        var main = system.main;
        main.duration = duration;
        main.playOnAwake = false;
        template.AddComponent<ParticlesStoppedCallback>();
        return WorldAsset<ParticleGroup>(name, g => g.ParticlePrefab = system);
    }

    /// <summary>
    /// Every shot shares ShotParticle, PuffParticle and Sound, so these must be set before the
    /// first call. All shots are Single.
    /// </summary>
    private ProjectileInfo WorldShot(float speed, int damage)
    {
        return new ProjectileInfo { ProjectileParticle = ShotParticle, HitParticle = PuffParticle, HitSound = Sound, Speed = speed, Type = ShotType.Single, Damage = damage };
    }

    /// <summary>
    /// A stat that adds a flat amount of the given type.
    /// </summary>
    private static CombatStat WorldStat(StatType type, int added)
    {
        return new CombatStat { Type = type, AddedValue = added };
    }

    /// <summary>
    /// The tags field is set by name through Set, which has to be static, as this method is.
    /// </summary>
    private static void WorldTags(ItemType type, params ItemTag[] tags)
    {
        Set(type, ("tags", new List<ItemTag>(tags)));
    }

    /// <summary>
    /// The renderer uses sharedMaterial, so every sprite shares the one SpriteMaterial.
    /// </summary>
    private SpriteRenderer SpriteThing(GameObject go, string sprite)
    {
        var renderer = WorldKit.Add<SpriteRenderer>(go);
        renderer.sprite = Sprite(sprite);
        renderer.sharedMaterial = SpriteMaterial;
        return renderer;
    }

    // A map detail: under the detail chunk that holds its position, with that chunk's next id.
    private GameObject DetailThing(string name, Vector3 position)
    {
        // The detail goes under the chunk that holds its position and takes that chunk's next id
        // from GetUniqueId.
        var chunk = Map.GetDetailChunk(position);
        var go = WorldKit.Child(name, chunk.transform);
        // Child places the object at local zero under the chunk; setting the world position
        // afterwards puts it at `position` whatever the chunk's own offset.
        go.transform.position = position;
        WorldKit.Add<IdentifiedMapDetail>(go).DetailId = chunk.GetUniqueId();
        return go;
    }

    // A detail the player taps: sprite, hit feedback and a solid sphere on the same object.
    private GameObject TappableThing(string name, Vector3 position)
    {
        var go = DetailThing(name, position);
        // The sprite name is the lower-cased detail name: "QuestGiver" gives "questgiver".
        SpriteThing(go, name.ToLowerInvariant());
        WorldKit.Feedback(go);
        // This solid 0.4 sphere is the only collider TappableThing adds, so ResourceThing can
        // fetch it with GetComponent<Collider>.
        WorldKit.Sphere(go, 0.4f, false);
        return go;
    }

    private Resource ResourceThing(string name, Vector3 position, ItemType item, StatType stat, InteractionResult tool,
        SkillType skill, int armor, params string[] sprites)
    {
        var go = TappableThing(name, position);
        var shadows = WorldKit.Add<Shadows>(go);
        shadows.shadowMaterial = new Material("Shadow");
        var resource = WorldKit.Add<Resource>(go);
        resource.ItemType = item;
        // Every resource gets count 2, 10 experience and a 5-second respawn; only item, stat,
        // tool, skill, armor and sprites vary.
        resource.count = 2;
        resource.ProgressUpdate = Event("ProgressUpdate");
        // Array.ConvertAll runs Sprite on each name, such as "tree_0" and "tree_1".
        resource.Sprites = new List<Sprite>(Array.ConvertAll(sprites, Sprite));
        // The depleted sprite is the lower-cased name plus "_depleted": "Tree" gives
        // "tree_depleted".
        resource.DepletedSprite = Sprite(name.ToLowerInvariant() + "_depleted");
        resource.PickupPrefab = PickupPrefab;
        resource.InteractionStat = stat;
        resource.Tool = tool;
        resource.Skill = skill;
        resource.ResourceArmor = armor;
        resource.ExpAmount = 10;
        resource.SecondsToRespawn = 5;
        resource.HitSound = Sound;
        resource.DestroySound = Sound;
        resource.RespawnSound = Sound;
        resource.HitParticle = PuffParticle;
        resource.DestroyParticle = PuffParticle;
        resource.Shadow = shadows;
        // GetComponent finds the feedback and renderer that TappableThing added to the same
        // object.
        resource.Feedback = go.GetComponent<HitFeedback>();
        resource.Renderer = go.GetComponent<SpriteRenderer>();
        resource.Colliders = new List<Collider> { go.GetComponent<Collider>() };
        return resource;
    }

    private Crafting2Station StationThing(string name, Vector3 position, Crafting2RecipyCollection recipes)
    {
        // A station is a tappable detail with its recipe collection and two events fetched by
        // name.
        var station = WorldKit.Add<Crafting2Station>(TappableThing(name, position));
        station.RecipyCollection = recipes;
        station.OpenCrafting2Station = Event("OpenCrafting2Station");
        station.AddItemToInventory = Event("AddItemToInventory");
        station.InteractSound = Sound;
        return station;
    }

    private FloatyText FloatyThing(Transform parent)
    {
        // Floaty text hangs 1.5 units above its parent, above the 1.2 of a status bar.
        var go = WorldKit.Child("FloatyText", parent, new Vector3(0f, 1.5f, 0f));
        var floaty = WorldKit.Add<FloatyText>(go);
        floaty.TextLocation = WorldKit.Child("Lines", go.transform).transform;
        floaty.FloatyLinePrefab = FloatyLinePrefab;
        floaty.ItemsLinePrefab = FloatyItemsPrefab;
        floaty.NewLineSound = Sound;
        return floaty;
    }

    // Scene-independent helpers of the world part.
    private static class WorldKit
    {
        /// <summary>
        /// DeclaredOnly makes each class in the chain list only its own fields, so Fill reads each
        /// field once at its own level, private ones included.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// SetParent with false keeps the local values, and the position defaults to zero under the
        /// parent.
        /// </summary>
        public static GameObject Child(string name, Transform parent, Vector3 localPosition = default)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        // AddComponent, then serialized lists and [Serializable] classes made empty, as a loaded scene has them.
        public static T Add<T>(GameObject go) where T : Component
        {
            var component = go.AddComponent<T>();
            // On an active GameObject Unity runs Awake and OnEnable inside AddComponent, so those
            // run before Fill and before any field the caller sets afterwards.
            Fill(component, 0);
            return component;
        }

        public static SphereCollider Sphere(GameObject go, float radius, bool trigger)
        {
            // Uses AddComponent directly, so colliders skip the Fill pass.
            var sphere = go.AddComponent<SphereCollider>();
            sphere.radius = radius;
            sphere.isTrigger = trigger;
            return sphere;
        }

        // A squash-and-stretch that starts off and runs when a script enables it.
        public static HitFeedback Feedback(GameObject go)
        {
            var feedback = Add<HitFeedback>(go);
            feedback.XScale = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 1.2f), new Keyframe(1f, 1f));
            feedback.YScale = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.8f), new Keyframe(1f, 1f));
            feedback.SpeedMultiplier = 4f;
            feedback.enabled = false;
            return feedback;
        }

        public static StatusBar Bar(Transform parent, bool showLevel)
        {
            // The bar sits 1.2 units above its parent, with a level text and quick and lazy images
            // as children.
            var go = Child("StatusBar", parent, new Vector3(0f, 1.2f, 0f));
            var bar = Add<StatusBar>(go);
            bar.Level = Add<Text>(Child("Level", go.transform));
            bar.quick = Add<Image>(Child("Quick", go.transform));
            bar.lazy = Add<Image>(Child("Lazy", go.transform));
            bar.ShowLevel = showLevel;
            return bar;
        }

        /// <summary>
        /// A single flat triangle at the given height. The third vertex at z 0.87 makes each side
        /// about 1 unit long.
        /// </summary>
        public static Mesh Triangle(string name, float height)
        {
            return new Mesh
            {
                name = name,
                vertices = new[] { new Vector3(0f, height, 0f), new Vector3(1f, height, 0f), new Vector3(0.5f, height, 0.87f) },
                triangles = new[] { 0, 1, 2 }
            };
        }

        /// <summary>
        /// Replaces null serialized lists and arrays with empty ones and creates missing nested
        /// objects, recursing into them and into existing list elements. Depth stops at 5, which
        /// bounds self-referencing types.
        /// </summary>
        public static void Fill(object target, int depth)
        {
            if (target == null || depth > 5)
            {
                return;
            }
            // Walks from the runtime type up through base classes and stops at Unity's own types
            // or object, so MonoBehaviour and ScriptableObject internals are never touched.
            for (var type = target.GetType(); type != null && type.Assembly != typeof(UnityEngine.Object).Assembly && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Fields))
                {
                    // Skips readonly and [NonSerialized] fields, and non-public fields without
                    // [SerializeField], which is the field set Unity itself serializes.
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)
                        || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    var fieldType = field.FieldType;
                    var value = field.GetValue(target);
                    if (fieldType.IsArray)
                    {
                        // A null array becomes an empty one of its element type; elements of an
                        // existing array are never visited.
                        if (value == null)
                        {
                            field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                        }
                    }
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (value == null)
                        {
                            value = Activator.CreateInstance(fieldType);
                            field.SetValue(target, value);
                        }
                        // Existing list elements are filled only when the element type counts as
                        // nested; lists of strings, numbers or Unity objects are left as they are.
                        if (IsNested(fieldType.GetGenericArguments()[0]))
                        {
                            foreach (var element in (IList)value)
                            {
                                Fill(element, depth + 1);
                            }
                        }
                    }
                    else if (IsNested(fieldType))
                    {
                        // A missing nested object is created through Create, then filled one level
                        // deeper.
                        if (value == null)
                        {
                            value = Create(fieldType);
                            field.SetValue(target, value);
                        }
                        Fill(value, depth + 1);
                    }
                }
            }
        }

        /// <summary>
        /// A nested type is a class other than string, a Unity object or a delegate. Its namespace
        /// must not start with "System", and it must come from UnityEngine's core assembly or be
        /// marked [Serializable]. Value types never count.
        /// </summary>
        static bool IsNested(Type type)
        {
            return type.IsClass && type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal)
                && (type.Assembly == typeof(UnityEngine.Object).Assembly || type.IsDefined(typeof(SerializableAttribute), false));
        }

        static object Create(Type type)
        {
            try
            {
                // The true argument allows a non-public parameterless constructor. Without one,
                // GetUninitializedObject makes the object with no constructor and no field
                // initializers run, so every field starts at its default.
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
