// The scenes, built as the editor would have built them: objects, the project's own components, the
// inspector values and references. Shared by the start (Program.cs) and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using NorbeLor.EnemyObject.Idol;
using NorbeLor.EnemyObject.Thicket;
using NorbeLor.Spikes;
using UnityEngine.Audio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Registers every scene and loads the first one, as the player does at launch.</summary>
    public static void Start()
    {
        // The project's layers (its settings): the dog (Player) stands on Map, Stones and Spikes (the code's mask 18944).
        LayerMask.SetLayerName(8, "Player");
        LayerMask.SetLayerName(9, "Map");
        LayerMask.SetLayerName(11, "Stones");
        LayerMask.SetLayerName(14, "Spikes");
        // Items lying about or carried neither push the dog nor set off the triggers of the default layer.
        LayerMask.SetLayerName(10, "Items");
        Physics2D.IgnoreLayerCollision(8, 10);
        Physics2D.IgnoreLayerCollision(0, 10);
        // Enemies (layer 12) go through the dog; their bite is a trigger of the default layer. A shell's waking area
        // (layer 13) meets the dog alone.
        Physics2D.IgnoreLayerCollision(8, 12);
        Physics2D.IgnoreLayerCollision(13, 12);
        Physics2D.IgnoreLayerCollision(13, 0);
        Physics2D.IgnoreLayerCollision(15, 0);
        Physics2D.IgnoreLayerCollision(15, 12);
        Physics2D.IgnoreLayerCollision(15, 13);
        Host.RegisterScene("Boot", Boot);
        Host.RegisterScene("_Begin", Begin);
        Host.RegisterScene("Loading", Loading);
        SceneManager.LoadScene("Boot");
        Host.Frame();
    }

    // Build index 0: the loader that brings in "_Begin".
    private static void Boot()
    {
        new GameObject("FirstSceneGameLoader").AddComponent<FirstSceneGameLoader>();
    }

    // The splash, the main menu and the controllers that live across scenes (shown after the splash).
    private static void Begin()
    {
        var controllers = new GameObject("Controllers");
        controllers.SetActive(false);
        controllers.AddComponent<SQOController>();
        controllers.AddComponent<SQLiteController>();
        controllers.AddComponent<DBController>();
        controllers.AddComponent<SaveController>();
        controllers.AddComponent<LogOutputHandler>();
        // The store's products and their prices, as its console lists them; the billing bridge sells them.
        var store = new com.dataeye.apptutti.supersdk.TuttiApi();
        foreach (var (id, price) in new[] { ("crystals_10", "0.99$"), ("crystals_50", "3.99$"), ("week_offer", "1.99$"), ("scroll_offer", "2.99$"), ("help_dev", "0.99$") })
            store.billingProducts.Add(new com.dataeye.apptutti.supersdk.BillingProducts(id, price));
        Singleton<com.dataeye.apptutti.supersdk.TuttiApi>.Instance = store;
        controllers.AddComponent<BillingController>();
        var levels = controllers.AddComponent<LevelController>();
        // The first location is pre-created: its template buries a round stone and a box.
        var template = Child(controllers.transform, "Location0Template");
        template.SetActive(false);
        var layout = template.AddComponent<GenerateTemplate>();
        // The round stone is one that only dynamite breaks.
        var roundStone = Child(template.transform, "RoundStone").AddComponent<DropStoneBehaviour>();
        roundStone.IsUnDestroy = true;
        layout.entries.Add(new GenerateTemplate.Entry { prefab = roundStone.gameObject, x = 14, depth = 0 });
        layout.entries.Add(new GenerateTemplate.Entry { prefab = Child(template.transform, "Box").AddComponent<BoxBehaviour>().gameObject, x = 11, depth = 1 });
        // An in-cell enemy asleep in cell (25, 2), a shell enemy asleep in its shell in cell (47, 3).
        layout.entries.Add(new GenerateTemplate.Entry { prefab = Child(template.transform, "InCellEnemy").AddComponent<IncellEnemyBehaviour>().gameObject, x = 25, depth = 2 });
        layout.entries.Add(new GenerateTemplate.Entry { prefab = Child(template.transform, "ShellEnemy").AddComponent<ShellEnemyBehaviour>().gameObject, x = 47, depth = 3 });
        // A line enemy patrolling a hollow of 4 cells right of the torch, and a shooter at the left end of a hollow of 3 cells.
        layout.entries.Add(new GenerateTemplate.Entry { prefab = Child(template.transform, "LineEnemy").AddComponent<LineEnemyBehaviour>().gameObject, x = 33, depth = 1, spawnParams = Params(("size", "4")) });
        layout.entries.Add(new GenerateTemplate.Entry { prefab = Child(template.transform, "ShooterEnemy").AddComponent<StayShooterEnemyBehaviour>().gameObject, x = 41, depth = 1, spawnParams = Params(("size", "3")) });
        // A tunnel from the surface at x 16 down to a hollow at depth 5, where gates of number 1 stand either side of its end.
        var tunnel = Tunnel(template.transform);
        var gate = Gate(template.transform);
        foreach (var (prefab, x, depth) in new[] { (tunnel.gameObject, 16, -1), (tunnel.gameObject, 17, 5), (gate.gameObject, 16, 5), (gate.gameObject, 18, 5) })
            layout.entries.Add(new GenerateTemplate.Entry { prefab = prefab, x = x, depth = depth, spawnParams = Params(("number", "1")) });
        // Further right in the ground a generator rolls stones from x 24 leftwards to x 20, once the dog digs them a way.
        layout.entries.Add(new GenerateTemplate.Entry { prefab = BlockGenerator(template.transform).gameObject, x = 24, depth = 5 });
        // A thicket in cell (6, 5), spikes on the floor of cell (6, 6) below it, and an idol in cell (4, 6) that shoots poison
        // arrows to its right.
        layout.entries.Add(new GenerateTemplate.Entry { prefab = Thicket(template.transform).gameObject, x = 6, depth = 5 });
        layout.entries.Add(new GenerateTemplate.Entry { prefab = Spikes(template.transform).gameObject, x = 6, depth = 6, spawnParams = Params(("position", "down")) });
        layout.entries.Add(new GenerateTemplate.Entry { prefab = Idol(template.transform).gameObject, x = 4, depth = 6, spawnParams = Params(("position", "down"), ("side", "right")) });
        // A treasure of the location's item data (a Resources asset of location 0), buried in cells (9, 2) and (9, 3).
        var treasure = Child(template.transform, "OldCoin").AddComponent<LocationItemData>();
        treasure.gameObject.AddComponent<GuidForObject>().ItemGUIDString = "2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b";
        treasure.icon = new Sprite("OldCoin");
        treasure.price = 40;
        Resources.Register("Items/0/OldCoin", treasure);
        layout.entries.Add(new GenerateTemplate.Entry { prefab = treasure.gameObject, x = 9, depth = 2 });
        layout.entries.Add(new GenerateTemplate.Entry { prefab = treasure.gameObject, x = 9, depth = 3 });
        // The old coin belongs to the location's collection of coins, with a silver coin buried in cell (30, 2).
        var coins = Child(template.transform, "Coins").AddComponent<Collection>();
        coins.gameObject.AddComponent<GuidForObject>().ItemGUIDString = "a7c2e9f4-3b6d-4e1a-8f5c-9d0b2a4c6e83";
        coins.Name = "Collections.Name.Coins";
        var silver = Child(template.transform, "SilverCoin").AddComponent<LocationItemData>();
        silver.gameObject.AddComponent<GuidForObject>().ItemGUIDString = "b8d3f0a5-4c7e-4f2b-9a6d-0e1c3b5d7f94";
        silver.icon = new Sprite("SilverCoin");
        silver.price = 60;
        treasure.collection = silver.collection = coins;
        Resources.Register("Items/0/SilverCoin", silver);
        layout.entries.Add(new GenerateTemplate.Entry { prefab = silver.gameObject, x = 30, depth = 2 });
        // The two parts of the location's portal, buried in cells (20, 1) and (20, 2).
        var parts = new[] { "e1f4a7b0-5c8d-4e2f-9a3b-6c7d8e9f0a15", "f2a5b8c1-6d9e-4f3a-0b4c-7d8e9f0a1b26" }.Select((guid, i) =>
        {
            var part = Pickup<PortalPartItem>(template.transform, "PortalPart" + (i + 1), guid);
            part.isPortalItem = true;
            layout.entries.Add(new GenerateTemplate.Entry { prefab = part.gameObject, x = 20, depth = i + 1 });
            return (ItemBehaviour)part;
        }).ToList();
        // The items of the inventory and the shop, in a Resources folder: potions of health, food and energy, a beacon,
        // dynamite; each with its price. Location 0 starts with some in the inventory and the chest.
        var catalogue = Child(controllers.transform, "Inventory");
        catalogue.SetActive(false);
        var health = Item<HPBehaviour>(catalogue.transform, "HealthPotion", "5d1f0c3a-7b2e-4c6d-9a8f-1e2d3c4b5a61");
        health.HPRegen = 30;
        var food = Item<FoodBehaviour>(catalogue.transform, "FoodPotion", "6e2a1d4b-8c3f-4d7e-0b9a-2f3e4d5c6b72");
        food.HealthRegen = 30;
        var energy = Item<EnergyBehaviour>(catalogue.transform, "EnergyDrink", "9a4e2f61-3c7d-4b5a-8e1f-6d2c7b9a0e14");
        energy.EnergyRegenPercent = 0.5f;
        var tnt = Item<TNTBehaviour>(catalogue.transform, "TNT", "7f3b2e5c-9d4a-4e8f-1c0b-3a4f5e6d7c83");
        // Placed, an enemy that touches it sets it off.
        var fuse = Child(tnt.transform, "EnemyTrigger").AddComponent<CircleCollider2D>();
        fuse.radius = 0.4f;
        fuse.isTrigger = true;
        fuse.gameObject.AddComponent<TntEnemyTrigger>().tnt = tnt;
        var beacon = Beacon(catalogue.transform);
        // The shop lists them under their titles; each has its name and description keys.
        foreach (var (item, title) in new (AbstractItem, string)[] { (health, "UI.Shop.Potions"), (food, "UI.Shop.Potions"), (energy, "UI.Shop.Potions"),
            (tnt, "UI.Shop.Tools"), (beacon, "UI.Shop.Tools") })
        {
            item.title = title;
            item.Name = "Items.Name." + item.name;
            item.sortingOrder = item.transform.GetSiblingIndex();
        }
        // Crystal packs, sold for real money by the store (the donate window).
        foreach (var (money, guid) in new[] { (10, "a1c4e7b2-5d8f-4a3c-9e6b-1f2d3c4b5a10"), (50, "b2d5f8c3-6e9a-4b4d-8f7c-2a3e4d5c6b50") })
        {
            var pack = Item<CrystalsAsGoods>(catalogue.transform, "CrystalPack" + money, guid);
            pack.money = money;
            pack.Name = "Items.Name.CrystalPack" + money;
            pack.storeIDTutti = "crystals_" + money;
            pack.sprite.name = pack.name;
            Wire(pack.gameObject.AddComponent<BuyAbleItem>()).Currency = BuyAbleItem.CurrencyType.Real;
            Resources.Register("Inventory/" + pack.name, pack.gameObject);
        }
        foreach (var (item, cost, currency) in new (AbstractItem, int, BuyAbleItem.CurrencyType)[] { (health, 50, BuyAbleItem.CurrencyType.Gold),
            (food, 40, BuyAbleItem.CurrencyType.Gold), (energy, 60, BuyAbleItem.CurrencyType.Gold), (tnt, 3, BuyAbleItem.CurrencyType.Crystal), (beacon, 100, BuyAbleItem.CurrencyType.Gold) })
        {
            var price = Wire(item.gameObject.AddComponent<BuyAbleItem>());
            price.Cost = cost;
            price.Currency = currency;
            item.GetIcon().name = item.name;
            Resources.Register("Inventory/" + item.name, item.gameObject);
        }
        // An action scroll, which a new location buries in a random ground cell: picked up, it offers crystals and two days
        // of unlimited energy for real money.
        var scroll = Item<ActionScrollBehaviour>(catalogue.transform, "Scroll", "d4f7a0e5-8a1c-4d6f-0b9e-4c5f6e7d8a21");
        scroll.type = ActionScrollBehaviour.ActionScrollTypes.CRYSTALS_ENERGY;
        typeof(ActionScrollBehaviour).GetField("crystalsCountMin", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scroll, 20);
        typeof(ActionScrollBehaviour).GetField("crystalsCountMax", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scroll, 40);
        scroll.energyDays = 2;
        scroll.storeIDTutti = "scroll_offer";
        Wire(scroll.gameObject.AddComponent<BuyAbleItem>()).Currency = BuyAbleItem.CurrencyType.Real;
        scroll.icon.name = scroll.name;
        Resources.Register("Inventory/" + scroll.name, scroll.gameObject);
        levels.locations.Add(Location(Child(controllers.transform, "Location0"), 0, layout));
        levels.locations[0].defaultItemsInventory = new[] { new ItemData(health, 1), new ItemData(tnt, 1), new ItemData(beacon, 1) };
        levels.locations[0].defaultItemsChest = new[] { new ItemData(food, 1), new ItemData(energy, 1) };
        levels.locations[0].partsPrefabs = parts;
        levels.locations.Add(levels.locations[0].nextLocation = Location(Child(controllers.transform, "Location1"), 1));
        // Grandma's task location, off location 1 and back to it: its template buries her lost ring, an item of location 1,
        // in cell (10, 1) below the start.
        var taskTemplate = Child(controllers.transform, "TaskLocationTemplate");
        taskTemplate.SetActive(false);
        var taskLayout = taskTemplate.AddComponent<GenerateTemplate>();
        var ring = Child(taskTemplate.transform, "GrandmasRing").AddComponent<LocationItemData>();
        ring.gameObject.AddComponent<GuidForObject>().ItemGUIDString = "c9e4a1d6-2f5b-4c8e-9b7a-1d3e5f7a9c62";
        ring.icon = new Sprite("GrandmasRing");
        ring.isTaskItem = true;
        Resources.Register("Items/1/GrandmasRing", ring);
        taskLayout.entries.Add(new GenerateTemplate.Entry { prefab = ring.gameObject, x = 10, depth = 1 });
        var taskLocation = Location(Child(controllers.transform, "TaskLocation"), 20, taskLayout);
        taskLocation.IsAdditiveLocation = true;
        taskLocation.nextLocation = levels.locations[1];
        levels.locations.Add(taskLocation);
        levels.locations.Add(Location(Child(controllers.transform, "Tutorial"), LevelController.TUTORIAL_LEVEL));
        Sounds(controllers.transform);
        new GameObject("SceneChanger").AddComponent<SceneChanger>().objectsToDelete = new GameObject[0];

        var window = MainMenu();
        Settings(window.delayableStartObject.transform, controllers.GetComponentInChildren<SoundsController>(true));
        Languages(controllers, window.delayableStartObject.transform.Find("SettingsSticker"));
        var splash = new GameObject("Splash");
        var logo = splash.AddComponent<LogoVideoController>();
        logo.splash = Wire(splash.AddComponent<SplashController>());
        logo.mainMenuController = window;
        logo.controllers = controllers;
    }

    // The loading screen and the game it loads: the map, the dog, the HUD and the game's controllers.
    private static void Loading()
    {
        Wire(new GameObject("LoadingScreen").AddComponent<LoadingScreen>());
        var game = new GameObject("Game");
        // The inventory reads its items' folder as it wakes.
        var inventory = Child(game.transform, "InventoryItemsController");
        inventory.SetActive(false);
        var inventoryItems = Wire(inventory.AddComponent<InventoryItemsController>());
        inventoryItems.resourcePath = "Inventory";
        inventory.SetActive(true);
        var map = Child(game.transform, "Map");
        Wire(map.AddComponent<Map>());
        Wire(game.AddComponent<MapController>()).scrolls = new[] { InventoryItem("Scroll") };
        foreach (var type in new[]
        {
            typeof(CellPathfind), typeof(ItemsController), typeof(StonesController), typeof(EnemiesController),
            typeof(ChestController), typeof(UseableItemController), typeof(BagController),
            typeof(MoneyController), typeof(CrystalController), typeof(EnergyController), typeof(FoodController),
            typeof(HealthController), typeof(SleepController), typeof(DeathContoller), typeof(BuffController),
            typeof(ScareController), typeof(SpecialActionsController), typeof(TaskLocationController), typeof(PortalController),
            typeof(WearController), typeof(CollectionController), typeof(AchievementsController), typeof(RollController),
            typeof(DailyBonusController), typeof(FrameTutorialController), typeof(GateManager), typeof(NorbeLor.Tunnel.TunnelsController),
            typeof(InterfaceController), typeof(StatsController), typeof(PrefabLibrary), typeof(TopObjectRegistrator),
            typeof(BackgroundController), typeof(LightController),
            typeof(SocialWindowsController), typeof(TouchBehaviour), typeof(PausePanel), typeof(BowlSpawner),
            typeof(ItemPanelController), typeof(VegetableAutoSleepController), typeof(SlowDogController),
            typeof(DustSpawner), typeof(ParamsDecreaser), typeof(HealScreenController), typeof(PushNotifyController),
        })
            Wire(Child(game.transform, type.Name).AddComponent(type));
        var dog = new GameObject("Dog");
        dog.layer = 8;
        dog.AddComponent<Rigidbody2D>();
        var dogCollider = dog.AddComponent<BoxCollider2D>();
        dogCollider.size = new Vector2(0.8f, 0.9f);
        // A round collider takes over while the jetpack flies.
        var flyCollider = dog.AddComponent<CircleCollider2D>();
        flyCollider.radius = 0.45f;
        flyCollider.enabled = false;
        var dogSkeleton = new Spine.Unity.SkeletonDataAsset();
        foreach (var name in Enum.GetNames(typeof(DogAnimations)).Concat(new[] { "Run" })) dogSkeleton.AddAnimation(name, 1f);
        var dogAnimation = Child(dog.transform, "Skeleton").AddComponent<Spine.Unity.SkeletonAnimation>();
        dogAnimation.skeletonDataAsset = dogSkeleton;
        // The dog stands in its idle from the load on.
        dogAnimation.loop = true;
        dogAnimation.AnimationName = "Idle";
        dog.AddComponent<DogAnimator>().skeletonAnimation = dogAnimation;
        // At home the dog eats for gold once it stands still: its eating script meets the kennel's trigger.
        Wire(dog.AddComponent<AutoEatController>());
        Wire(Child(dog.transform, "EatProgress").AddComponent<ProgressBarController>());
        var kennel = Child(game.transform, "Kennel");
        kennel.transform.position = new Vector3(8, 1, 0);
        // The trigger takes in the dog's start place: the dog starts at home, as the trigger holds it.
        var kennelTrigger = kennel.AddComponent<BoxCollider2D>();
        kennelTrigger.isTrigger = true;
        kennelTrigger.size = new Vector2(5, 1);
        kennel.AddComponent<ComeHomeLowEnergyTrigger>();
        var home = Wire(kennel.AddComponent<MultipleTrigger>());
        // The kennel's stickers (shown at the start, as the trigger holds them): eat now, or for the home price; sleep.
        var stickers = new GameObject("KennelStickers", typeof(RectTransform));
        stickers.AddComponent<Canvas>();
        foreach (var name in new[] { "Eat", "Sleep", "Upgrade", "Wear" })
        {
            var sticker = Child(stickers.transform, name);
            home.Animators.Add(sticker.AddComponent<KennelSticker>());
            Button(sticker.transform, name, home, "OnClick" + name);
        }
        var dogBehaviour = Wire(dog.AddComponent<DogBehaviour>());
        dogBehaviour.DigSpeed = 1.5f;
        dogBehaviour.ClimbSpeed = 3f;
        dogBehaviour.JumpDownForce = 150f;
        dogBehaviour.otherCollider = dogCollider;
        dogBehaviour.flycollider = flyCollider;
        // Food and energy drain four times a second.
        game.GetComponentInChildren<ParamsDecreaser>(true).frequency = 4;
        // Falls of four cells and more hurt, more the deeper (capped at 14 cells).
        game.GetComponentInChildren<HealthController>(true).FallDamageForCells = Enumerable.Range(0, 15).Select(i => i < 4 ? 0 : i * 5).ToArray();
        // Death's stickers at the kennel: revive now (its price, or free) and the time left until the dog revives;
        // the heal screen plays over the kennel meanwhile.
        var death = game.GetComponentInChildren<DeathContoller>(true);
        death.RevivePrice = new[] { 2, 3, 4 };
        death.Button = Sticker(stickers.transform, "Revive");
        death.Button.animation.AddClip(Clip("RespButtonBlink", 0.5f, null), "RespButtonBlink");
        Button(death.Button.transform, "Revive", death, "RestoreButtonClick");
        death.respCost = Child(death.Button.transform, "Cost").AddComponent<Text>();
        death.timerResp = Sticker(stickers.transform, "ReviveTimer");
        death.TimeText = Child(death.timerResp.transform, "Time").AddComponent<Text>();
        var healSkeleton = new Spine.Unity.SkeletonDataAsset();
        foreach (var name in new[] { "in", "Idol", "Action", "Out" }) healSkeleton.AddAnimation(name, 1f);
        var heal = game.GetComponentInChildren<HealScreenController>(true);
        heal.anim.skeletonDataAsset = healSkeleton;
        heal.gameObject.SetActive(false);
        var player = Wire(dog.AddComponent<PlayerController>());
        // The home-eat button: a meal for the home price; the sticker's animator hides it once the bowl is full.
        var eatSticker = stickers.transform.Find("Eat");
        Button(eatSticker, "HomeEat", player, "HomeEat", eatSticker.gameObject.AddComponent<Animator>());
        foreach (var upgrader in game.GetComponentsInChildren<UpgradeWindowPanel>(true))
        {
            // The bag holds items; the other stats count in points.
            upgrader.ValuePerUpgrade = upgrader.GetComponentInParent<BagController>() != null ? new[] { 10, 15, 20, 25, 30 } : new[] { 100, 125, 150, 175, 200 };
            // The next level's price: gold, the last one crystals.
            upgrader.CostPerUpgrade = new[] { 0, 100, 200, 300, 5 };
            upgrader.CurrencyPerUpgrade = new[] { BuyAbleItem.CurrencyType.Gold, BuyAbleItem.CurrencyType.Gold, BuyAbleItem.CurrencyType.Gold,
                BuyAbleItem.CurrencyType.Gold, BuyAbleItem.CurrencyType.Crystal };
        }
        game.GetComponentInChildren<MoneyController>(true).Icon = new Sprite("Gold");
        game.GetComponentInChildren<CrystalController>(true).Icon = new Sprite("Crystal");
        Upgrades(game);
        // The HUD: gold, crystals and the round bars of food, energy, health, courage (the fear bar) and the bag.
        var hud = new GameObject("HUD", typeof(RectTransform));
        var hudCanvas = hud.AddComponent<Canvas>();
        game.GetComponentInChildren<MoneyController>(true).MoneyText.Add(Child(hud.transform, "Gold").AddComponent<Text>());
        game.GetComponentInChildren<CrystalController>(true).CrystalText.Add(Child(hud.transform, "Crystals").AddComponent<Text>());
        var bars = new[] { ("Food", game.GetComponentInChildren<FoodController>(true).Bar), ("Energy", game.GetComponentInChildren<EnergyController>(true).Bar),
            ("Health", game.GetComponentInChildren<HealthController>(true).Bar), ("Fear", game.GetComponentInChildren<ScareController>(true).Bar), ("Bag", game.GetComponentInChildren<BagController>(true).BagBar) };
        foreach (var (name, bar) in bars)
        {
            bar.name = name;
            bar.transform.SetParent(hud.transform, false);
            bar.fill.type = Image.Type.Filled;
        }
        // The sticker of the weekly special offer, shown on the offer's day.
        game.GetComponentInChildren<SpecialActionsController>(true).weekActionSticker = Label(hud.transform, "WeekOffer");
        var noGold = Child(hud.transform, "NoGoldCloud");
        noGold.SetActive(false);
        Wire(noGold.AddComponent<NoGoldCloudBehaviour>());
        // The seller on the surface: standing in front of him fills the sell bar, then the bag is sold for gold.
        var seller = Child(game.transform, "Seller");
        // Placed one cell right: the trigger's start moves it one cell left.
        seller.transform.position = new Vector3(5, 1, 0);
        seller.AddComponent<BoxCollider2D>().isTrigger = true;
        var trash = seller.AddComponent<TrashTrigger>();
        // A line of the seller's each time the dog comes to him.
        var voice = seller.AddComponent<ManAudioController>();
        voice.source = seller.AddComponent<AudioSource>();
        voice.sounds = new[] { AudioTypes.ANTIQUES_SELLER_1, AudioTypes.ANTIQUES_SELLER_2, AudioTypes.ANTIQUES_SELLER_3 };
        // With something in the bag, the seller's world button sells it at once.
        seller.AddComponent<TrashButtonTrigger>().type = WorldButtonsTypes.SELL;
        ButtonSettings(game, WorldButtonsTypes.SELL, "Sell", "Sell");
        var sellBar = Child(hud.transform, "SellBar");
        trash.progressBar = sellBar.AddComponent<ProgressBarController>();
        trash.progressBar.progressBar = sellBar;
        trash.progressBar.waitTime = 2f;
        trash.progressBar.action = new UnityEngine.Events.UnityEvent();
        trash.progressBar.action.AddPersistentListener(trash, "StartSell");
        (trash.progressBar.progressBarImage = Child(sellBar.transform, "fill").AddComponent<Image>()).type = Image.Type.Filled;
        Wire(trash.progressBar);
        dog.GetComponent<AutoEatController>().progressBar = dog.GetComponentInChildren<ProgressBarController>(true);
        // The depth meter: a scale of the map's depth that slides with the dog, hidden on the surface.
        var meter = Child(hud.transform, "DepthMeter");
        var depth = meter.AddComponent<DepthMeter>();
        depth.canvas = meter.AddComponent<CanvasGroup>();
        depth.dogTransform = dog.transform;
        depth.PanelHeight = 400;
        depth.PanelHeightWithCircleOffset = 360;
        Wire(depth).scalesTransform.sizeDelta = depth.countersTransform.sizeDelta = new Vector2(40, 900);
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;
        // The HUD is drawn by the camera, in front of the world: what flies to it flies through the world.
        hudCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        hudCanvas.worldCamera = camera.GetComponent<Camera>();
        hudCanvas.planeDistance = 10;
        var follow = camera.AddComponent<FollowBehaviour>();
        follow.isPlayerFollowObject = true;
        // The inventory ring, opened by a tap on the dog: a slot's button uses its item; its clips end by calling the panel.
        var panel = game.GetComponentInChildren<ItemPanelController>(true);
        panel.transform.SetParent(hud.transform, false);
        panel.mainUICanvas = hudCanvas;
        panel.CircleLayoutGroup = panel.gameObject.AddComponent<CircleLayoutGroup>();
        panel.animator = Animator(panel.gameObject, Clip("Hidden", 1f, null), Clip("CommonUIShowAnimation", 0.3f, "EndOpenAnim"),
            Clip("Shown", 1f, null), Clip("CommonUIHideAnimation", 0.3f, "EndCloseAnim"));
        panel.animator.runtimeAnimatorController.AddTransition(null, "Show", "CommonUIShowAnimation");
        panel.animator.runtimeAnimatorController.AddTransition("CommonUIShowAnimation", null, "Shown");
        // The game slows down while the ring is open; the ring plays on in real time.
        panel.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        panel.elements = Enumerable.Range(0, InventoryItemsController.MAX_ITEMS_IN_INVENTORY).Select(i =>
        {
            var slot = Wire(Child(panel.transform, "Slot" + i).AddComponent<InventoryElement>());
            slot.slotNumber = i;
            slot.blockedObjects = new[] { Label(slot.transform, "Locked") };
            Button(slot.transform, "Use", panel, "OnClick", slot);
            return slot;
        }).ToArray();
        game.GetComponentInChildren<SlowDogController>(true).fadeGO.AddComponent<Image>();
        var light = game.GetComponentInChildren<LightController>(true);
        light.gameObject.AddComponent<Image>();
        light.uilightGO.AddComponent<Image>();

        // Prefabs sit under an inactive root: the scene holds them, only their copies run.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var stones = game.GetComponentInChildren<StonesController>(true);
        stones.SquareStoneUnderMap = Child(prefabs.transform, "SquareStoneUnderMap");
        stones.SquareStoneUnderMap.AddComponent<SpriteRenderer>();
        Child(stones.SquareStoneUnderMap.transform, "Ground").AddComponent<SpriteRenderer>();
        stones.SquareStoneUnderMapSprites = new[] { new Sprite("StoneUnderMap0"), new Sprite("StoneUnderMap1") };
        int width = LevelController.currentLevelData != null ? LevelController.currentLevelData.Width : 52;
        stones.stonesUnderGroundOne = Enumerable.Range(0, width).Select(i => i % 2).ToArray();
        stones.stonesUnderGroundTwo = Enumerable.Range(0, width).Select(i => (i + 1) % 2).ToArray();
        stones.stonesUnderGroundThird = new int[width];
        // The map's sides, on the Map layer from over the flight's ceiling (y 5.6) down to the map's bottom: the dog in the air stops at either end.
        int height = LevelController.currentLevelData != null ? LevelController.currentLevelData.Height : MapController.MAP_HEIGTH;
        foreach (var (sideName, x) in new[] { ("LeftSide", -1f), ("RightSide", (float)width) })
        {
            var side = Child(map.transform, sideName);
            side.layer = 9;
            side.transform.position = new Vector3(x, (6.6f - height) / 2, 0);
            side.AddComponent<BoxCollider2D>().size = new Vector2(1, 5.6f + height);
        }
        // A round stone falls once the cell under it is dug, a square one stays; both on the Stones layer.
        stones.RoundStone = Stone(prefabs.transform, "RoundStone", true);
        stones.SquareStone = Stone(prefabs.transform, "SquareStone", false);
        // The dust where the ground breaks: its animation is the ground's of that depth, a controller each ten cells.
        var mapController = game.GetComponent<MapController>();
        mapController.digAnimations = new[] { "DigSand", "DigClay", "DigRock" }.Select(name =>
        {
            var controller = new RuntimeAnimatorController { name = name };
            controller.AddState(name, Clip(name, 0.5f, null));
            return controller;
        }).ToArray();
        mapController.dustPrefab = Child(prefabs.transform, "Dust");
        var dustAnimation = Child(mapController.dustPrefab.transform, "Animation");
        dustAnimation.SetActive(false);
        mapController.dustPrefab.AddComponent<DigAnimationController>().animator = dustAnimation.AddComponent<Animator>();
        // The full-bag sign that pops up over the bag bar.
        var stats = game.GetComponentInChildren<StatsController>(true);
        var bagSign = Child(stats.transform, "BagAnim");
        bagSign.SetActive(false);
        stats.BagAnimlist.Add(bagSign.AddComponent<Animator>());
        game.GetComponentInChildren<ChestController>(true).boxPrefab = Box(prefabs.transform);
        // The item that a location's item data is shown as: picked up, it flies to the bag (the "Action" event in
        // the middle of its sprite's clip starts the flight).
        var items = game.GetComponentInChildren<ItemsController>(true);
        items.ResourcesFolder = "Items/{0}";
        // Items out of the light fade away, and back in.
        items.hideByLightAnim = Clip("HideByLight", 0.3f, null);
        items.showByLightAnim = Clip("ShowByLight", 0.3f, null);
        items.UniversalItem = Pickup<ItemBehaviour>(prefabs.transform, "UniversalItem", "00000000-0000-0000-0000-000000000000");
        // A collection's item: once in the bag, it is collected.
        items.AchievementUniversalItem = Pickup<AchivementItemBehaviour>(prefabs.transform, "CollectionItem", "00000000-0000-0000-0000-000000000002");
        // The inventory's items lying loose, and the crystal and the roll ball that are picked up as such.
        items.UseableItemBehaviour = Pickup<ItemBehaviour>(prefabs.transform, "UseableItem", "00000000-0000-0000-0000-000000000001");
        items.UseableItemBehaviour.IsUseableItem = true;
        var crystals = Item<CrystalsAsGoods>(prefabs.transform, "Crystals", "4c8d2a7e-1f3b-4e9c-8a5d-6b0e2f4a1c95");
        crystals.money = 1;
        crystals.sprite.name = "Crystal";
        items.crystalPrefab = inventoryItems.crystalAsGood = Pickup<ItemBehaviour>(prefabs.transform, "Crystal", "0b6e4d2f-3a1c-4f8e-9d7b-5c2a0e8f6b16");
        items.crystalPrefab.isCrystalItem = true;
        items.crystalPrefab.useableItem = inventoryItems.crystalItem = crystals;
        items.rollBallPrefab = Pickup<ItemBehaviour>(prefabs.transform, "RollBall", "2d7f5e3a-4b2c-4a9f-8e6d-7c3b1f9a2d27");
        items.rollBallPrefab.isRollBallItem = true;
        items.rollBallPrefab.useableItem = Item<BallAsGood>(prefabs.transform, "Ball", "5e9a6f4b-5c3d-4b0a-9f7e-8d4c2a0b3e38");
        // The key the first box holds; picked up, it flies to the keys sticker on the HUD.
        var chests = game.GetComponentInChildren<ChestController>(true);
        chests.keysPrefabs = new[] { Pickup<KeyBehaviour>(prefabs.transform, "Key", "1a5c3e7f-7e6d-4d2c-9b1a-0f8e6d4c2b50") };
        chests.keysPrefabs[0].stickerSprite.name = "Key";
        var keys = Child(hud.transform, "Keys");
        keys.SetActive(false);
        var keysSticker = inventoryItems.keySticker = keys.AddComponent<KeysSticker>();
        keysSticker.stickerAnimation = Clips(keys, Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Wire(keysSticker).keyIconPrefab.gameObject.SetActive(false);
        // An opened box throws out eight crystals.
        game.GetComponentInChildren<UseableItemController>(true).boxLoots = new[] { new UseableItemController.BoxLoot { items = new AbstractItem[] { crystals }, minCount = 8, maxCount = 8 } };
        // The price the dog pays flies up from it.
        var moneyAnimation = Child(prefabs.transform, "MoneyAnimation");
        Child(moneyAnimation.transform, "Text").AddComponent<TextMesh>();
        game.GetComponentInChildren<MoneyController>(true).moneyAnimation = moneyAnimation;
        // The sleep screen: the Zzz (standing, or in the kennel), the time until the energy is full, and the
        // energy buttons: the free bonus, an ad, crystals (for the energy item's share).
        var sleepScreen = new GameObject("SleepScreen", typeof(RectTransform));
        sleepScreen.AddComponent<Canvas>();
        var sleep = game.GetComponentInChildren<SleepController>(true);
        sleep.sleepGO = Label(sleepScreen.transform, "Zzz");
        sleep.houseSleepGO = Label(sleepScreen.transform, "KennelZzz");
        foreach (var zzz in new[] { sleep.sleepGO, sleep.houseSleepGO })
        {
            var frames = zzz.AddComponent<DogSleepAnim>();
            frames.sprites = Enumerable.Range(1, 3).Select(i => new Sprite("Zzz" + i)).ToArray();
            frames.spriteRenderer = zzz.AddComponent<SpriteRenderer>();
        }
        var timer = Child(sleepScreen.transform, "SleepTimer");
        timer.SetActive(false);
        (game.GetComponentInChildren<EnergyController>(true).timer = timer.AddComponent<SleepTimer>()).timer = Child(timer.transform, "Time").AddComponent<Text>();
        var energyItem = Resources.Load<GameObject>("Inventory/EnergyDrink").GetComponent<EnergyBehaviour>();
        sleep.energyButtons = new[] { "FreeEnergy", "AdEnergy", "CrystalEnergy" }.Select(name =>
        {
            var go = Child(sleepScreen.transform, name);
            go.SetActive(false);
            var buy = go.AddComponent<SleepEnergyBuyButton>();
            buy.canBeFree = name == "FreeEnergy";
            buy.canShowAD = name == "AdEnergy";
            buy.item = energyItem;
            buy.cristalCount = 5;
            // The hide clip ends by switching the button off.
            buy.animation = Clips(go, Clip("universalShow", 0.3f, null), Clip("universalHide", 0.3f, "Disable"));
            go.AddComponent<Disabler>().go = go;
            Button(go.transform, name, buy, "OnClick");
            return Wire(buy);
        }).ToArray();
        // The pooled world button (its types' settings come with the windows).
        var worldButton = Child(prefabs.transform, "WorldButton").AddComponent<WorldButton>();
        worldButton.animation = Clips(worldButton.gameObject, Clip("WorldButtonShow", 0.3f, "OnEndTrigger"));
        game.GetComponentInChildren<InterfaceController>(true).worldButtonPrefab = Wire(worldButton);
        worldButton.text.gameObject.AddComponent<Text>();
        worldButton.gameObject.AddComponent<Button>().onClick.AddPersistentListener(worldButton, "OnClick");
        Enemies(game, prefabs.transform);
        Hazards(game, prefabs.transform);
        Birds(game, prefabs.transform);
        ChestWindow(game, prefabs.transform);
        Shop(game, prefabs.transform);
        Donate(game, prefabs.transform);
        Pause(game, hud);
        Social(game, hud);
        LanguageChoice(game.GetComponentInChildren<PausePanel>(true).lPanel);
        DevTools();
        WearShop(game, prefabs.transform);
        OldShop(game, hud);
        var gold = Item<GoldAsGoods>(prefabs.transform, "Gold", "3e9b1c52-6d0a-4f7e-8a41-2c5d9e7b1a03");
        gold.sprite.name = gold.spriteUnder600.name = "Gold";
        // Gold lying loose, picked up as such.
        var goldPile = inventoryItems.GoldAsGood = Pickup<ItemBehaviour>(prefabs.transform, "GoldPile", "6f0b7a5c-6d4e-4c1b-8a8f-9e5d3b1c4f49");
        goldPile.isGoldItem = true;
        goldPile.useableItem = gold;
        Tasks(game, hud, gold);
        DailyBonus(game, hud);
        Achievements(game, prefabs.transform);
        Collections(game, prefabs.transform, hud, dog);
        Comics(game, prefabs.transform);
        Roll(game, hud);
        Portal(game, hud);
        Scenery(game, dog, camera);
        Tutorials(game, prefabs.transform, hud, dog);
        Link(game, dog, hud);
    }

    // The scenery: two background layers that the camera's moves shift, the far one nearly with the camera; the dog's
    // shadow on the surface and the arrow over it; the light's death time and its upgrade (a cell deeper seen as well
    // a level); on location 0 a flower on the surface that plays its idle clip back to back while on screen.
    private static void Scenery(GameObject game, GameObject dog, GameObject camera)
    {
        var background = Child(game.transform, "Parallax").AddComponent<ParallaxBackground>();
        background.parallaxCamera = camera.AddComponent<ParallaxCamera>();
        foreach (var (name, factor, y) in new[] { ("Far", 0.8f, 5f), ("Near", 0.4f, 3f) })
        {
            var layer = Child(background.transform, name);
            layer.transform.position = new Vector3(0, y, 0);
            layer.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
            layer.AddComponent<ParallaxLayer>().parallaxFactor = factor;
        }
        var shadow = Child(dog.transform, "Shadow").AddComponent<DogShadowController>();
        shadow._cachedTransform = dog.transform;
        shadow.shadowGO = Child(shadow.transform, "Sprite");
        shadow.shadowGO.AddComponent<SpriteRenderer>().sprite = new Sprite("DogShadow");
        var arrow = Child(game.transform, "DogArrow").AddComponent<DogArrow>();
        arrow.dog = dog.transform;
        arrow.offset = new Vector3(0, 1.5f, 0);
        arrow.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("Arrow");
        var light = game.GetComponentInChildren<LightController>(true);
        light.deathTime = 1f;
        light.Upgrader.ValuePerUpgrade = new[] { 0, 1, 2, 3, 4 };
        if (LevelController.currentLevel != 0)
            return;
        var flowerSkeleton = new Spine.Unity.SkeletonDataAsset();
        flowerSkeleton.AddAnimation("Idol_Calm", 2f);
        var flower = Child(game.transform, "Flower");
        flower.transform.position = new Vector3(12, 1, 0);
        var ground = flower.AddComponent<AnimatedGroundObject>();
        (ground.animation = flower.AddComponent<Spine.Unity.SkeletonAnimation>()).skeletonDataAsset = flowerSkeleton;
        // Back to back: no random waits.
        ground.min = ground.max = 0;
    }

    // The tutorials. The in-game hints (the HUD's hint text, an arrow in the world and its twin at the screen's edge): how
    // to move, finished by going into the ground; the full bag, by going to the seller; low food and low energy, whose
    // arrows point at the kennel and then at its eat or sleep sticker, finished by eating or sleeping there; fear, by
    // coming back up to the surface. The "how to play" pages from the pause panel's button, a page at a time, and the
    // chest's page the first time the dog comes to the chest (the chest window opens after it). The daily bonus
    // sticker's first-sticker arrow, and its click's arrow over the daily chest. A sign that the tutorial location alone keeps.
    private static void Tutorials(GameObject game, Transform prefabs, GameObject hud, GameObject dog)
    {
        dog.tag = "Player";
        var ui = game.GetComponentInChildren<InterfaceController>(true);
        ui.mainUiCanvas = hud.GetComponent<Canvas>();
        ui.uiArrowsParent = Child(hud.transform, "Arrows").transform;
        var hints = hud.GetComponentInChildren<IngameTutorial>(true);
        hints._localizedText = hints.text.text.gameObject.AddComponent<SmartLocalization.Editor.LocalizedText>();
        hints.tutorialArrowForScreen = ScreenArrow(hud.transform, "HintEdgeArrow", null);
        hints.inventoryArrow = Child(hud.transform, "InventoryArrow").AddComponent<InventoryTutorialArrow>();
        hints.inventoryArrow.gameObject.SetActive(false);
        var stickers = game.GetComponentInChildren<MultipleTrigger>(true).Animators;
        GameObject sticker(string name) => TutorialArrow(stickers.Single(s => s.name == name).transform, name + "StickerArrow", 0, 0, false);
        hints.tutorial = new[]
        {
            new IngameTutorailEntry { type = IngameTutorialTypes.MOVE, text = "Tutorial.Message.Move", arrow = TutorialArrow(game.transform, "MoveArrow", 11, 0) },
            new IngameTutorailEntry { type = IngameTutorialTypes.BAG, text = "Tutorial.Message.Bag", arrow = TutorialArrow(game.transform, "BagArrow", 4, 2) },
            new IngameTutorailEntry { type = IngameTutorialTypes.FOOD, text = "Tutorial.Message.Food", isKennelTutorial = true,
                arrow = TutorialArrow(game.transform, "FoodArrow", 8, 2), secondArrow = sticker("Eat") },
            new IngameTutorailEntry { type = IngameTutorialTypes.SLEEP, text = "Tutorial.Message.Sleep", isKennelTutorial = true,
                arrow = TutorialArrow(game.transform, "SleepArrow", 8, 2), secondArrow = sticker("Sleep") },
            new IngameTutorailEntry { type = IngameTutorialTypes.FEAR, text = "Tutorial.Message.Fear" },
        };
        int width = LevelController.currentLevelData != null ? LevelController.currentLevelData.Width : 52;
        Zone(game.transform, "MoveHintZone", width / 2f, 0, width, 0.5f).AddComponent<IngameTutorialTrigger>().type = IngameTutorialTypes.MOVE;
        Zone(game.transform, "BagHintZone", 4, 1, 1.5f, 1).AddComponent<IngameTutorialTrigger>().type = IngameTutorialTypes.BAG;
        Zone(game.transform, "FearHintZone", width / 2f, 1, width, 0.5f).AddComponent<IngameTutorialTrigger>().type = IngameTutorialTypes.FEAR;

        var go = Window("FrameTutorial");
        var window = go.AddComponent<FrameTutorialWindow>();
        window.CanvasGroup = go.AddComponent<CanvasGroup>();
        window.scrollRect = Child(go.transform, "Scroll").AddComponent<ScrollRect>();
        window.elementsParent = window.scrollRect.content = Child(window.scrollRect.transform, "Pages").GetComponent<RectTransform>();
        window.layout = window.elementsParent.gameObject.AddComponent<HorizontalLayoutGroup>();
        var snap = window.scrollRect.gameObject.AddComponent<HorizontalScrollSnap>();
        (snap.scrollRect, snap.scrollParent, snap.speed) = (window.scrollRect, (RectTransform)window.elementsParent, 2f);
        window.disabledElementsParent = Child(go.transform, "UsedPages").transform;
        window.disabledElementsParent.gameObject.SetActive(false);
        var page = Child(prefabs, "FramePage").AddComponent<FrameTutorialWindowElement>();
        page.image = Child(page.transform, "Image").AddComponent<Image>();
        page.name = Child(page.transform, "Name").AddComponent<Text>();
        page.text = Child(page.transform, "Text").AddComponent<Text>();
        window.prefab = page.gameObject;
        // A dot per page, lit on the page in view.
        window.counterPrefab = Child(Child(go.transform, "Counters").transform, "Counter");
        var dot = Child(window.counterPrefab.transform, "Dot");
        dot.AddComponent<Image>();
        Child(dot.transform, "Lit").AddComponent<Image>().sprite = new Sprite("PageDotLit");
        window.nextButton = Button(go.transform, "Next", window, "OnNextFrameButtonClick").gameObject;
        foreach (FrameTutorialTypes type in Enum.GetValues(typeof(FrameTutorialTypes)))
            Resources.Register("FrameTutorial/FrameSprites/" + type, new Sprite("Frame" + type));
        var frames = game.GetComponentInChildren<FrameTutorialController>(true);
        frames.window = Wire(window);
        Button(game.GetComponentInChildren<PausePanel>(true).pauseGO.transform, "HowToPlay", frames, "ShowFullTutorial");
        Zone(game.transform, "ChestFrameTutorial", 2, 1, 1, 1).AddComponent<FrameTutorialTrigger>().type = FrameTutorialTypes.CHEST;
        game.GetComponentInChildren<ChestController>(true).chestWindow = Singleton<ChestWindowController>.Instance;

        var daily = game.GetComponentInChildren<DailyBonusController>(true);
        daily.gameObject.AddComponent<TutorialArrowMagnet>().type = TutorialArrowMagnetTypes.DAILY_BONUS;
        var first = daily.sticker.AddComponent<StickerTutorial>();
        first.type = TutorialArrowMagnetTypes.DAILY_BONUS;
        first.arrow = TutorialArrow(game.transform, "DailyBonusArrow", 0, 2);
        first.uiArrow = ScreenArrow(hud.transform, "DailyBonusEdgeArrow", first.arrow);
        first.arrowColors = new Color(1, 0.9f, 0.2f, 1);
        daily.sticker.AddComponent<DailyBonusSticker>().stickerTutorial = first;
        daily.sticker.AddComponent<Button>().onClick.AddPersistentListener(daily.sticker.GetComponent<DailyBonusSticker>(), "Click");
        // The first-sticker arrow stands by the sticker: its screen-edge part is switched off.
        ui.stickerTutorialArrow = ScreenArrow(daily.sticker.transform, "FirstStickerArrow", null);
        ui.stickerTutorialArrow.enabled = false;

        // A sign on the tutorial location alone.
        var sign = Child(game.transform, "TutorialSign");
        sign.transform.position = new Vector3(12, 2, 0);
        var depend = sign.AddComponent<TutorialDependObject>();
        depend.disableIfNotTutorial = depend.destroyInsteadOfDisable = true;
    }

    // A tutorial arrow at (x, y), hidden until a tutorial shows it: its sprite, tinted and bouncing, is its first child.
    private static GameObject TutorialArrow(Transform parent, string name, float x, float y, bool world = true)
    {
        var arrow = Child(parent, name);
        if (world) arrow.transform.position = new Vector3(x, y, 0);
        arrow.AddComponent<IngameTutorialArrow>();
        var sprite = Child(arrow.transform, "Sprite");
        sprite.AddComponent<Image>().sprite = new Sprite("TutorialArrow");
        Animator(sprite, Clip("Bounce", 1f, null, true));
        arrow.SetActive(false);
        return arrow;
    }

    // An arrow at the screen's edge that points the way to its target while the target is out of view.
    private static BeaconFlagBehaviour ScreenArrow(Transform parent, string name, GameObject target)
    {
        var go = Child(parent, name);
        go.SetActive(false);
        Child(go.transform, "Sprite").AddComponent<Image>().sprite = new Sprite("EdgeArrow");
        var arrow = go.AddComponent<BeaconFlagBehaviour>();
        arrow.Parent = target;
        return arrow;
    }

    // A trigger area of the default layer centred at (x, y).
    private static GameObject Zone(Transform parent, string name, float x, float y, float width, float height)
    {
        var zone = Child(parent, name);
        zone.transform.position = new Vector3(x, y, 0);
        var box = zone.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(width, height);
        return zone;
    }

    // Grandma's daily tasks (main location 1): day 0 and day 1, each paying 50 gold in her award window. The HUD's stickers
    // tell of the task (to take, under way, found); on location 1 grandma by the achievements board gives it, and while it is under way
    // the hole left of the board leads to its location. Grandma and the hole are on location 1 alone.
    private static void Tasks(GameObject game, GameObject hud, AbstractItem gold)
    {
        var tasks = game.GetComponentInChildren<TaskLocationController>(true);
        tasks.datas = new[] { 0, 1 }.Select(day =>
        {
            var task = Child(tasks.transform, "Task" + day).AddComponent<TaskLocationData>();
            task.day = day;
            task.location = Singleton<LevelController>.Instance.FindLocation(20);
            task.award = new[] { Award(gold, 50) };
            return task;
        }).ToArray();
        tasks.stickerAvailable = Label(hud.transform, "TaskAvailable");
        tasks.stickerinProgress = Label(hud.transform, "TaskInProgress");
        tasks.stickerCompleted = Label(hud.transform, "TaskFound");
        var go = Window("QuestAwardWindow");
        var window = tasks.windowAward = go.AddComponent<QuestAwardWindow>();
        window.awardIcons = new[] { Child(go.transform, "award").AddComponent<Image>() };
        window.awardCounts = new[] { Child(go.transform, "awardCount").AddComponent<Text>() };
        Button(go.transform, "Take", window, "TakeAward");
        if (LevelController.currentLevel != 1)
            return;
        var grandma = Child(game.transform, "Grandma").AddComponent<GrandmaCharacterController>();
        grandma.transform.position = new Vector3(35, 1, 0);
        var noEvents = new (string, float)[0];
        grandma.anim = Skeleton(Child(grandma.transform, "Skeleton"), ("Idle", 1f, noEvents), ("Talk", 3f, noEvents), ("Jump", 1f, noEvents));
        grandma.anim.loop = true;
        grandma.anim.AnimationName = "Idle";
        grandma.idle = "Idle"; grandma.talk = "Talk"; grandma.jump = "Jump";
        // She talks when the dog comes, goes idle when it leaves, jumps while an achievement's award waits.
        var grandmaTrigger = grandma.gameObject.AddComponent<BoxCollider2D>();
        grandmaTrigger.isTrigger = true;
        grandmaTrigger.size = new Vector2(3, 1);
        grandma.gameObject.AddComponent<GrandmaAnimatorTrigger>();
        Place<LocationTaskTrigger>(game, Child(game.transform, "TaskHole"), 30, WorldButtonsTypes.LOCATION_TASK_HOLE, "TaskHole").stateForEnable = TaskLocationState.STARTED;
    }

    // The in-cell enemy, which location 0's template puts to sleep in a block: dug out, it wakes, chases the dog along
    // the tunnels and bites it; when the dog gets away, or it comes near a light, it goes back and digs itself into a cell.
    // The shell enemy sleeps in its shell in a hollow: the dog coming near wakes it, and it chases the dog, digging
    // through the ground between them, and goes back into its shell when the dog gets away.
    private static void Enemies(GameObject game, Transform prefabs)
    {
        var controller = game.GetComponentInChildren<EnemiesController>(true);
        var behaviour = Enemy<IncellEnemyBehaviour, AbstractEnemyAnimator>(prefabs, "InCellEnemy");
        behaviour.speed = 1.5f;
        behaviour.attackTrigger = EnemyTrigger(behaviour, "AttackTrigger", 0.6f, true);
        Wire(behaviour.animator);
        controller.inCellEnemyPrefab = behaviour.gameObject;
        var shellEnemy = Enemy<ShellEnemyBehaviour, ShellEnemyAnimator>(prefabs, "ShellEnemy");
        shellEnemy.AttackTrigger = EnemyTrigger(shellEnemy, "AttackTrigger", 0.6f, true);
        shellEnemy.awakeTrigger = EnemyTrigger(shellEnemy, "AwakeTrigger", 2.2f, false);
        var shell = (ShellEnemyAnimator)shellEnemy.animator;
        shell.shellAnimation = Skeleton(Child(shellEnemy.transform, "Shell"), ("open", 0.5f, new (string, float)[0]), ("close", 0.5f, new (string, float)[0]));
        var near = shell.shellAnimation.gameObject.AddComponent<CircleCollider2D>();
        near.radius = 2.2f;
        near.isTrigger = true;
        near.gameObject.layer = 13;
        near.gameObject.AddComponent<ShellBehaviour>().enemy = shellEnemy;
        Wire(shell);
        controller.shellEnemyPrefab = shellEnemy.gameObject;

        // The line enemy walks to and fro along its line of cells, on a curve that dips in the middle; fires burn at both ends,
        // and it turns back as it comes near one.
        var line = Child(prefabs, "LineOfLineEnemy").AddComponent<LineOfLineEnemy>();
        line.cells = Enumerable.Range(0, 8).Select(i => Child(line.transform, "Cell" + i)).ToArray();
        foreach (var cell in line.cells.Append(line.leftChild = Child(line.transform, "LeftEnd")))
        {
            cell.transform.localPosition = new Vector3(cell == line.leftChild ? -1 : Array.IndexOf(line.cells, cell), 0, 0);
            cell.AddComponent<SpriteRenderer>().sprite = new Sprite("LineCell");
            var fire = Child(cell.transform, "Fire");
            fire.SetActive(false);
            fire.AddComponent<LighterBehaviour>().maxRange = 0.9f;
        }
        line.cellMargin = 0;
        line.curve = new AnimationCurve(new Keyframe(0, -0.25f), new Keyframe(1, 0));
        line.angleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        line.enemy = Enemy<LineEnemyBehaviour, LineEnemyAnimator>(line.transform, "LineEnemy");
        line.enemy.line = line;
        line.enemy.GetComponent<Rigidbody2D>().isKinematic = true;
        EnemyTrigger(line.enemy, "AttackTrigger", 0.6f, true);
        Wire(line.enemy.animator);
        // Its area goes through everything but the dog.
        Wire(line).collider.isTrigger = true;
        line.collider.gameObject.layer = 13;
        controller.lineEnemyPrefab = line.gameObject;

        // The shooter stands still and, when it sees the dog near, shoots a poisoned bullet at it every 2 seconds: the poison
        // hurts the dog for 3 seconds. Bullets (layer 15) fly through enemies and the areas of the default layer, and stop at the
        // first other thing they meet.
        var shooter = Enemy<StayShooterEnemyBehaviour, AbstractEnemyAnimator>(prefabs, "ShooterEnemy");
        shooter.GetComponent<Rigidbody2D>().isKinematic = true;
        shooter.state = EnemyState.Follow;
        shooter.timeShoot = 2;
        var sight = Child(shooter.transform, "PlayerChecker").AddComponent<CircleCollider2D>();
        sight.radius = 3;
        sight.isTrigger = true;
        sight.gameObject.layer = 13;
        shooter.playerChecker = sight.gameObject.AddComponent<TriggerHelper>();
        Wire(shooter.animator);
        var bullet = PoisonBullet(Child(prefabs, "PoisonBullet"), 0.1f, 2);
        bullet.gameObject.layer = 15;
        shooter.bulletPrefab = bullet.gameObject;
        controller.shooterEnemyPrefab = shooter.gameObject;
        game.GetComponentInChildren<GateManager>(true).gatePrefab = Gate(prefabs).gameObject;
        game.GetComponentInChildren<NorbeLor.Tunnel.TunnelsController>(true).tunnelPrefab = Tunnel(prefabs).gameObject;
        foreach (var (type, text) in new[] { (WorldButtonsTypes.GATE, "Gate"), (WorldButtonsTypes.TUNNEL, "Tunnel") })
            ButtonSettings(game, type, text, text);
        // On location 0, a torch on the surface right of the enemy's cell: an enemy that chases the dog into its light turns back.
        // Its flames flicker.
        if (LevelController.currentLevel == 0)
        {
            var torch = Child(game.transform, "Torch").AddComponent<LighterBehaviour>();
            torch.transform.position = new Vector3(29, 1, 0);
            torch.gameObject.AddComponent<LightFault>();
            foreach (var name in new[] { "Flame1", "Flame2" })
                torch.fireEffect.Add(Child(torch.transform, name).AddComponent<SpriteRenderer>().gameObject);
        }
    }

    // A tunnel's end in a cell: the dog in it sees its world button, which takes it to the other end of the same number.
    private static NorbeLor.Tunnel.TunnelBehaviour Tunnel(Transform parent)
    {
        var go = Child(parent, "Tunnel");
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        var tunnel = go.AddComponent<NorbeLor.Tunnel.TunnelBehaviour>();
        go.AddComponent<TunnelButtonTrigger>().type = WorldButtonsTypes.TUNNEL;
        return tunnel;
    }

    // A gate in a cell: the dog in it sees its world button, which makes it ready (its light goes out); gates of one number
    // open (their bars go) once all of them are ready.
    private static NorbeLor.Gates.GateBehaviour Gate(Transform parent)
    {
        var go = Child(parent, "Gate");
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        Clips(go, Clip("GateOpen", 0.5f, null), Clip("GateReady", 0.5f, null));
        var gate = Wire(go.AddComponent<NorbeLor.Gates.GateBehaviour>());
        go.AddComponent<GateButtonTrigger>().type = WorldButtonsTypes.GATE;
        return gate;
    }

    // A stone generator: its stone rolls from the start to the end, hurting the dog it hits, and comes back to the start.
    private static NorbeLor.EnemyObject.BlockGenerator.BlockGenerator BlockGenerator(Transform parent)
    {
        var generator = Child(parent, "BlockGenerator").AddComponent<NorbeLor.EnemyObject.BlockGenerator.BlockGenerator>();
        generator.startBlock = Child(generator.transform, "Start").transform;
        (generator.endBlock = Child(generator.transform, "End").transform).localPosition = new Vector3(-4, 0, 0);
        var stone = Child(generator.transform, "RollStone").AddComponent<NorbeLor.EnemyObject.BlockGenerator.MoveBlock>();
        generator.rollStone = stone.transform;
        stone.rb = stone.gameObject.AddComponent<Rigidbody2D>();
        stone.gameObject.AddComponent<CircleCollider2D>().radius = 0.45f;
        (stone.graphicObject = Child(stone.transform, "Graphic")).AddComponent<SpriteRenderer>().sprite = new Sprite("RollStone");
        stone.startPoint = generator.startBlock;
        stone.endPoint = generator.endBlock;
        stone.speedMove = 5;
        stone.torqueSpeed = -1;
        stone.damageValue = 10;
        return generator;
    }

    // An enemy's body (it goes through the dog, layer 12) with its animator, to be wired: the Spine animations its code names.
    private static T Enemy<T, TAnimator>(Transform prefabs, string name) where T : AbstractEnemyBehaviour where TAnimator : AbstractEnemyAnimator
    {
        var enemy = Child(prefabs, name);
        enemy.tag = "Enemy";
        enemy.layer = 12;
        enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<CircleCollider2D>().radius = 0.25f;
        var behaviour = enemy.AddComponent<T>();
        var animator = Child(enemy.transform, "Skeleton").AddComponent<TAnimator>();
        animator.skeletonAnimation = Skeleton(animator.gameObject, new[] { "idle", "fly", "bite", "dig", "dig_down", "dig_up", "sleep", "wake_up",
            "head_agressive", "head_passive", "head_alternative" }.Select(clip => (clip, 0.5f, new (string, float)[0])).ToArray());
        behaviour.animator = animator;
        return behaviour;
    }

    // A trigger round the enemy that tracks the dog; an attack trigger bites when the dog comes in.
    private static EnemyTrigger EnemyTrigger(AbstractEnemyBehaviour enemy, string name, float radius, bool attack)
    {
        var area = Child(enemy.transform, name).AddComponent<CircleCollider2D>();
        area.radius = radius;
        area.isTrigger = true;
        var trigger = area.gameObject.AddComponent<EnemyTrigger>();
        if (attack)
            trigger.enemy = enemy;
        return trigger;
    }

    // The level's hazards that a template places or a saved location brings back (from the prefab library): a thicket,
    // which the dog breaks by running into it and stands on; spikes on a side of a cell, which hurt while touched; an idol
    // that shoots poison arrows while the dog is in front of it.
    private static void Hazards(GameObject game, Transform prefabs)
    {
        game.GetComponentInChildren<PrefabLibrary>(true).prefabList = new List<PrefabLibrary.PrefabData>
        {
            new PrefabLibrary.PrefabData { type = PrefabLibrary.PrefabType.thicket, prefab = Thicket(prefabs).gameObject },
            new PrefabLibrary.PrefabData { type = PrefabLibrary.PrefabType.spike, prefab = Spikes(prefabs).gameObject },
            new PrefabLibrary.PrefabData { type = PrefabLibrary.PrefabType.idolPoisoner, prefab = Idol(prefabs).gameObject },
        };
    }

    // A thicket fills its cell, solid on the Map layer: the dog stands on it, and breaks it (in a puff of dust) by running into it.
    private static ThicketBehaviour Thicket(Transform parent)
    {
        var go = Child(parent, "Thicket");
        go.layer = 9;
        go.AddComponent<BoxCollider2D>();
        Wire(go.AddComponent<AudioDistanceSource>());
        var thicket = go.AddComponent<ThicketBehaviour>();
        thicket.DropDustAnimation = Child(go.transform, "Dust");
        thicket.DropDustAnimation.SetActive(false);
        return Wire(thicket);
    }

    // Spikes: a thin trigger along a side of their cell (their type fits it), on the Spikes layer.
    private static SpikesBehaviour Spikes(Transform parent)
    {
        var go = Child(parent, "Spikes");
        go.layer = 14;
        var spikes = go.AddComponent<SpikesBehaviour>();
        (spikes.bc = go.AddComponent<BoxCollider2D>()).isTrigger = true;
        spikes.graphicObject = Child(go.transform, "Graphic").transform;
        spikes.graphicObject.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("Spikes");
        return Wire(spikes);
    }

    // A poison idol: the dog in the cell in front of it (its checker meets the dog alone) sets it shooting a poison arrow every
    // 3 seconds from its middle; the arrow flies on until it hits something, and poisons the dog it hits.
    private static PoisonArrowIdol Idol(Transform parent)
    {
        var go = Child(parent, "PoisonIdol");
        var idol = go.AddComponent<PoisonArrowIdol>();
        idol.idolType = IdolType.poisoner;
        idol.timeWait = 3;
        (idol.body = Child(go.transform, "Body")).AddComponent<SpriteRenderer>().sprite = new Sprite("Idol");
        var checker = Child(go.transform, "PlayerChecker");
        checker.layer = 13;
        var area = checker.AddComponent<BoxCollider2D>();
        area.isTrigger = true;
        area.offset = new Vector2(1, 0);
        area.size = new Vector2(1, 0.6f);
        idol.playerChecker = checker.AddComponent<TriggerHelper>();
        idol.shootPoint = Child(go.transform, "ShootPoint").transform;
        var arrow = Child(go.transform, "PoisonArrow");
        arrow.SetActive(false);
        arrow.AddComponent<SpriteRenderer>().sprite = new Sprite("PoisonArrow");
        PoisonBullet(arrow, 0.15f, 3);
        idol.prefab = arrow;
        return Wire(idol);
    }

    // A poisoned bullet that flies at 4 a second until it meets something: the dog it hits loses damage a second for 3 seconds.
    private static PoisonBullet PoisonBullet(GameObject go, float radius, float damage)
    {
        var bullet = go.AddComponent<PoisonBullet>();
        (bullet.rb = go.AddComponent<Rigidbody2D>()).bodyType = RigidbodyType2D.Kinematic;
        var body = go.AddComponent<CircleCollider2D>();
        body.radius = radius;
        body.isTrigger = true;
        bullet.speedMove = 4;
        bullet.timeActive = 3;
        bullet.timeDeltaDamage = 1;
        bullet.damageValue = damage;
        return bullet;
    }

    private static List<KeyValuePairSer> Params(params (string key, string value)[] pairs)
    {
        return pairs.Select(pair => new KeyValuePairSer { key = pair.key, value = pair.value }).ToList();
    }

    // On location 1, birds fly by over the surface now and then, on a wave, near or far; leaves blow by too. A real bird
    // watched for 10 seconds from the surface counts for the achievement.
    private static void Birds(GameObject game, Transform prefabs)
    {
        if (LevelController.currentLevel != 1)
            return;
        var bird = Child(prefabs, "Bird").AddComponent<GameBird>();
        bird.yOfsset = 4;
        (bird.SpriteRenderer = bird.gameObject.AddComponent<SpriteRenderer>()).sprite = new Sprite("Bird");
        var kinds = new[] { "Bird", "SmallBird", "Leaf", "SmallLeaf" };
        bird.animator = Animator(bird.gameObject, kinds.Select(kind => Clip(kind, 1f, null, true)).ToArray());
        var go = Child(game.transform, "Birds");
        go.SetActive(false);
        var spawner = go.AddComponent<GameBirdsSpawner>();
        spawner.birdPrefab = bird;
        spawner.birdsAnim = kinds;
        spawner.birdsBool = new[] { true, true, false, false };
        go.SetActive(true);
    }

    // The pause: the pause button over the HUD stops the game and shows the pause panel (the HUD goes): sound, vibration, the
    // info page, restore purchases, clear the save and, for the developers, a jump to location 0. Halfway through its
    // Click clip the button gives its place to the unpause button, which resumes; the panel's Show clip played backwards
    // lets the panel go at its start. The panel's clips run on unscaled time while the game stands still.
    private static void Pause(GameObject game, GameObject hud)
    {
        var pause = game.GetComponentInChildren<PausePanel>(true);
        // Seen by the game's camera, as the HUD is: a drag on the panel's touch tells the dog's joystick where it is.
        var panelCanvas = pause.gameObject.AddComponent<Canvas>();
        panelCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        panelCanvas.worldCamera = hud.GetComponent<Canvas>().worldCamera;
        var show = Clip("Show", 0.3f, null);
        show.AddEvent(new AnimationEvent { time = 0, functionName = "DisablePause" });
        // The info page and the studio's site button show through their clips' curves.
        var (infoShow, hideInfo) = (Clip("InfoShow", 0.3f, null), Clip("HideInfo", 0.3f, null));
        foreach (var path in new[] { "infoGo", "visiteSiteButton" })
        {
            infoShow.SetCurve(path, typeof(GameObject), "m_IsActive", AnimationCurve.Linear(0f, 1f, 0.3f, 1f));
            hideInfo.SetCurve(path, typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.3f, 0f)));
        }
        Button(pause.infoGo.transform, "Back", pause, "HideInfo");
        pause.visiteSiteButton.AddComponent<Button>().onClick.AddPersistentListener(pause, "VisitSite");
        pause.anim = Clips(pause.gameObject, show, Clip("Hide", 0.3f, null), infoShow, hideInfo);
        var unscaled = pause.gameObject.AddComponent<UnscaleAnimation>();
        unscaled.animation = pause.anim;
        unscaled.pausePanel = pause;
        pause.ui = hud.AddComponent<CanvasGroup>();
        pause.lPanel = Wire(Child(pause.pauseGO.transform, "Language").AddComponent<LanguageChoisePanel>());
        foreach (var (name, method) in new[] { ("Sound", "ClickSoundButton"), ("Vibro", "SetActiveVibro"), ("Info", "Info"), ("Restore", "StartRestorePurchases"),
            ("ClearSave", "ClearDB"), ("FirstLocation", "GoToFirstLocation") })
            Button(pause.pauseGO.transform, name, pause, method);
        var canvas = new GameObject("PauseButtons", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        var buttons = new[] { "Pause", "Unpause" }.Select(name => Child(canvas.transform, name).AddComponent<PauseButtonController>()).ToArray();
        foreach (var button in buttons)
        {
            Button(button.transform, button.name, button, "OnClick");
            button.animation = Clips(button.gameObject, Clip("Click", 0.3f, null), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
            button.animation.clip = button.animation["Click"].clip;
            // Shown again, a button waits for its click: its clip does not start by itself.
            button.animation.playAutomatically = false;
            button.panel = pause;
            button.secondButton = buttons.Single(other => other != button);
        }
        buttons[1].gameObject.SetActive(false);
        // While paused, a drag anywhere resumes the game and moves the dog; the unpause button gives its place back.
        pause.touch.AddComponent<PauseTouchBehaviour>().button = buttons[1];
        (pause.pauseButton, pause.unpauseButton, pause.buttonPause, pause.ButtonUnpause) = (buttons[0], buttons[1], buttons[0].gameObject, buttons[1].gameObject);
    }

    // The social prompts: the HUD's sticker, which a finished timer shows and whose label counts it down, opens the prompt at the
    // head of the queue in the prompt's window (rate the game or allow pushes); the game services' achievements button shows once
    // the player is signed in.
    private static void Social(GameObject game, GameObject hud)
    {
        var controller = game.GetComponentInChildren<SocialWindowsController>(true);
        controller.sticker = Button(hud.transform, "SocialSticker", controller, "OnStickerClick").gameObject;
        controller.sticker.SetActive(false);
        Clips(controller.sticker, Clip("ShowButton", 0.3f, null));
        var go = Window("SocialWindow");
        var window = controller.window = go.AddComponent<UniversalSocialWindow>();
        window.anim = Clips(go, Clip("UniversalSocialWindowShow", 0.3f, null), Clip("UniversalSocialWindowHide", 0.3f, "DisableGameObject"));
        window.animations = new[] { window.anim };
        window.closeButton = Clips(Child(go.transform, "CloseButton"), Clip("Click", 0.3f, null), Clip("Out", 0.3f, null));
        Button(window.closeButton.transform, "Close", window, "HideByButton");
        window.rateObjects = new[] { Label(go.transform, "RateUs"), Button(go.transform, "Good", window, "RaitGood").gameObject,
            Button(go.transform, "Bad", window, "RaitBad").gameObject };
        window.pushObjects = new[] { Label(go.transform, "AllowPushes"), Button(go.transform, "Yes", window, "PushAnswer", true).gameObject,
            Button(go.transform, "No", window, "PushAnswer", false).gameObject };
        window.shareObjects = new GameObject[0];
        Wire(window);
        var services = Child(hud.transform, "GameServices").AddComponent<GameCenterController>();
        services.buttonSocial = Button(services.transform, "Achievements", services, "ShowAchievementsPanel").gameObject;
    }

    // On a development build a canvas over the game shows the frame rate, the debug panel's rows (one for each distinct message
    // logged: how often, from where, of which type) and a test button that jumps to the task location while the task is under way.
    private static void DevTools()
    {
        var canvas = new GameObject("DevCanvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        var fps = Child(canvas.transform, "Fps");
        fps.AddComponent<Text>().text = "{0:0} FPS";
        fps.AddComponent<FpsController>();
        var panel = Child(canvas.transform, "DebugPanel").AddComponent<DebugPanel>();
        Child(panel.transform, "Rows").AddComponent<DebugPanelViewport>();
        var tests = Child(canvas.transform, "TestButtons").AddComponent<TestButtonsPanel>();
        Button(tests.transform, "TaskLocation", tests, "GoToTaskLocation", 0);
        canvas.AddComponent<ShowOnDevBuild>();
    }

    // The chest left of the seller: its world button opens the chest window, where items are dragged between the
    // chest's 15 slots and the inventory's 6 (the locked ones refuse them).
    private static void ChestWindow(GameObject game, Transform prefabs)
    {
        Place<TopChestTrigger>(game, Child(game.transform, "Chest"), 2, WorldButtonsTypes.TOP_CHEST, "Chest");
        var go = Window("ChestWindow");
        var window = go.AddComponent<ChestWindowController>();
        window.animator = Animator(go, Clip("In", 0.3f, null), Clip("Out", 0.3f, "Disable"));
        window.buttonAnimator = Animator(Child(go.transform, "CloseButton"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(window.buttonAnimator.transform, "Close", window, "Hide");
        // The item a slot shows, which a drag carries to another slot.
        var item = Child(prefabs, "ChestItem").AddComponent<ChestWindowDraggableObject>();
        item.canvasGroup = item.gameObject.AddComponent<CanvasGroup>();
        item.parentForDrag = go.transform;
        Wire(item);
        var content = Child(go.transform, "content");
        window.content = content;
        window.elements = Enumerable.Range(0, 15).Select(i => Slot<ChestWindowElement>(content.transform, i, item.gameObject)).ToArray();
        window.bagPanel = BagPanel<ChestWindowBagSlot>(go.transform, item.gameObject);
        Wire(window);
    }

    // The shop left of the chest: its world button opens the shop window, the catalogue's items under their titles, a
    // row opens its description, its button buys the item into the inventory shown below. Short of gold or of free
    // slots, the alert window says so (it sells the gold short for crystals); short of crystals, the donate window opens.
    private static void Shop(GameObject game, Transform prefabs)
    {
        var interfaceController = game.GetComponentInChildren<InterfaceController>(true);
        // At the map's left end, where the dog stops.
        Place<WorldButtonTrigger>(game, Child(game.transform, "Shop"), 1, WorldButtonsTypes.SHOP, "Shop");
        var go = Window("ShopWindow");
        var window = go.AddComponent<NewShopController>();
        window.animator = Skeleton(go, ("In", 0.5f, new[] { ("EnableContent", 0.1f), ("ShowEnd", 0.5f) }), ("Idle", 1f, new (string, float)[0]),
            ("Out", 0.5f, new[] { ("DisableContent", 0.1f), ("DisableWindow", 0.5f) }));
        window.closeButton = window.closeButtonAnim = Animator(Child(go.transform, "CloseButton"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(window.closeButton.transform, "Close", window, "Hide");
        window.container = Child(go.transform, "content").AddComponent<VerticalLayoutGroup>();
        window.titlePrefab = Child(prefabs, "ShopTitle");
        Child(window.titlePrefab.transform, "Text").AddComponent<Text>();
        window.sortedTitleList = new List<string> { "UI.Shop.Potions", "UI.Shop.Tools" };
        // A row: the item's icon, name and price with its currency, the buy button; tapped, it opens its description.
        var row = Child(prefabs, "ShopElement").AddComponent<ShopElement>();
        Button(row.transform, "Row", row, "ClickPanel");
        row.elementButtonOpened = Button(row.transform, "Description", row, "ClickPanel");
        row.lbl_description = Child(row.elementButtonOpened.transform, "Text").AddComponent<Text>();
        var buy = Button(row.transform, "Buy", row, "Buy");
        row.buttonImage = buy.gameObject.AddComponent<Image>();
        row.textButton = buy.GetComponentInChildren<Text>(true);
        (row.currency = Child(row.transform, "currency").AddComponent<Image>()).sprite = new Sprite("Gold");
        row.animator = Animator(row.gameObject, new[] { "BuyClose", "BuyOpen", "Open", "Close", "Closed" }.Select(clip => Clip(clip, 0.1f, null)).ToArray());
        row.heightInCloseState = 100;
        row.heightInOpenedState = 250;
        Wire(row);
        window.elementPrefab = row.gameObject;
        window.scrollRectTransform = Child(go.transform, "Scroll").GetComponent<RectTransform>();
        window.scrollRectTransform.sizeDelta = new Vector2(600, 1000);
        window.bagPanel = BagPanel<BagSlot>(go.transform, null);
        Wire(window);
        interfaceController.UniversalAlertWindow = Alert();
    }

    // The upgrades window, opened from the kennel: a panel for each of energy, food, health, courage, the bag and the
    // light, with the next level's price and a pip for each level bought. Closing, the panels go out first; the first
    // one's clip then lets the window go.
    private static void Upgrades(GameObject game)
    {
        var go = Window("UpgradeWindow");
        var window = go.AddComponent<UpgradeWindow>();
        window.windowAnimator = Clips(go, Clip("In", 0.3f, "Idle"), Clip("Idle", 1f, null, true), Clip("Out", 0.3f, "OnHideWindow"));
        window.closeButtonAnimator = Clips(Child(go.transform, "CloseButton"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(window.closeButtonAnimator.transform, "Close", window, "Hide");
        window.panels = new List<UpgradeWindowPanel>();
        foreach (var (name, panel) in new[] { ("Energy", game.GetComponentInChildren<EnergyController>(true).Upgrader),
            ("Food", game.GetComponentInChildren<FoodController>(true).Upgrader), ("Health", game.GetComponentInChildren<HealthController>(true).Upgrader),
            ("Fear", game.GetComponentInChildren<ScareController>(true).Upgrader), ("Bag", game.GetComponentInChildren<BagController>(true).Upgrader),
            ("Light", game.GetComponentInChildren<LightController>(true).Upgrader) })
        {
            panel.name = name;
            panel.transform.SetParent(go.transform, false);
            panel.animation = Clips(panel.gameObject, Clip("In", 0.3f, null), Clip("Out", 0.3f, "OnEndHideAction"), Clip("Buy", 0.3f, null));
            var hidden = panel.gameObject.AddComponent<UpgradeWindowHideTrigger>();
            hidden.panel = panel;
            hidden.Action = window.panels.Count == 0;
            Button(panel.buyButton.transform, "Buy", panel, "Buy");
            panel.progressAnimations = Enumerable.Range(1, panel.ValuePerUpgrade.Length - 1).Select(level => Clips(Label(panel.transform, "Level" + level), Clip("In", 0.2f, null))).ToList();
            window.panels.Add(panel);
        }
        Wire(window);
    }

    // The wear shop, opened from the kennel: three slots (hats, bags, accessories), each with its wears on hangers; the one
    // in the middle is tried on the dog shown, and the button below buys it (gold or crystals), puts it on or takes it
    // off. The window's clip brings in the dog, the slots, the hangers and the button in turn.
    private static void WearShop(GameObject game, Transform prefabs)
    {
        var go = Window("WearShop");
        var shop = go.AddComponent<WearShopController>();
        var show = Clip("In", 1f, null);
        foreach (var (time, step) in new[] { (0.1f, "ShowDog"), (0.2f, "ShowSlots"), (0.3f, "StartShowHangers"), (0.6f, "ShowBottomButton") })
            show.AddEvent(new AnimationEvent { time = time, functionName = step });
        shop.animator = Animator(go, show, Clip("Out", 0.3f, "Disabless"));
        shop.closeButton = Clips(Child(go.transform, "CloseButton"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(shop.closeButton.transform, "Close", shop, "Close");
        // The dog in the window, with the slots the wears go in and its ears.
        var looks = new Spine.Unity.SkeletonDataAsset();
        looks.AddAnimation("Idle", 1f);
        foreach (var (slot, setup) in new[] { ("HatTop", null), ("Thor_png/Bag", null), ("Accessory", null), ("Thor_png/rEar", "rEar"), ("Thor_png/lEar", "lEar") })
            looks.AddSlot(slot, setup);
        (shop.dog = Child(go.transform, "DogModel").AddComponent<Spine.Unity.SkeletonAnimation>()).skeletonDataAsset = looks;
        var slots = Child(go.transform, "Slots");
        shop.slotsAnimation = Clips(slots, new[] { "In", "Out", "1SlotPush", "2SlotPush", "3SlotPush" }.Select(clip => Clip(clip, 0.3f, null)).ToArray());
        var wearSlots = new[] { ("Hats", "HatTop"), ("Bags", "Thor_png/Bag"), ("Accessories", "") }.Select(slot =>
        {
            var wearSlot = Child(slots.transform, slot.Item1).AddComponent<WearSlot>();
            wearSlot.slot = slot.Item2;
            Button(wearSlot.transform, "Open", shop, "SlotClick", wearSlot);
            return wearSlot;
        }).ToArray();
        shop.firstSlot = wearSlots[0];
        shop.slotsBg = wearSlots.Select(slot => Child(slot.transform, "Bg")).ToArray();
        shop.slotsBgLights = wearSlots.Select(slot => Child(slot.transform, "Light")).ToArray();
        foreach (var (name, wearSlot) in new[] { ("lslot", wearSlots[0]), ("mslot", wearSlots[1]), ("rslot", wearSlots[2]) })
        {
            var icon = Child(wearSlot.transform, "Worn");
            icon.AddComponent<AspectRatioFitter>();
            typeof(WearShopController).GetField(name).SetValue(shop, icon.AddComponent<Image>());
        }
        // The hangers scroll in a list that snaps to one at a time; a tap on one brings it to the middle.
        var scroller = Child(go.transform, "Hangers").AddComponent<ScrollRect>();
        scroller.vertical = true;
        scroller.content = shop.content = Child(scroller.transform, "content").GetComponent<RectTransform>();
        shop.scroller = scroller;
        shop.spanner = scroller.gameObject.AddComponent<DragSnapperTwo>();
        var hanger = Child(prefabs, "Hanger").AddComponent<HangerController>();
        hanger.controller = shop;
        hanger.ControllerTransform = scroller.transform;
        hanger.AnimLeft = "Left"; hanger.AnimRight = "Right"; hanger.AnimLeftOut = "LeftOut"; hanger.AnimRightOut = "RightOut";
        hanger.skeleton = Clips(hanger.gameObject, new[] { "Left", "Right", "LeftOut", "RightOut" }.Select(clip => Clip(clip, 0.3f, null)).ToArray());
        hanger.hangersContentContainer = Child(go.transform, "HangersContent").transform;
        Button(hanger.transform, "Tap", hanger, "Tap");
        shop.hangerPrefab = Wire(hanger).gameObject;
        shop.emptyHangerPrefab = Child(prefabs, "EmptyHanger");
        // The button below: buy with its price, put on, or take off; its Change clip swaps what it shows.
        var bottom = Child(go.transform, "BottomButton");
        bottom.SetActive(false);
        shop.bottomButton = Clips(bottom, Clip("In", 0.3f, "Change"), Clip("Out", 0.3f, "Disable"), Clip("Change", 0.3f, "Change"));
        bottom.AddComponent<WearShopBottomButton>().wearShop = shop;
        Button(bottom.transform, "Press", shop, "BottomButtonClick");
        shop.BotBtnBuy = Label(bottom.transform, "Buy");
        shop.BotBtnPut = Label(bottom.transform, "PutOn");
        shop.BotBtnOut = Label(bottom.transform, "TakeOff");
        shop.BotBtnMoneyAttach = Child(bottom.transform, "Currency");
        shop.priceCurrency = shop.BotBtnMoneyAttach.AddComponent<SpriteRenderer>();
        shop.buyPriceTextMesh = Child(bottom.transform, "Price").AddComponent<TextMesh>();
        shop.onlyQuestPriceTextMesh = Label(bottom.transform, "QuestOnly");
        Wire(shop);
        // The wears: two hats, a bag, and the accessory given for sharing the game.
        var wears = game.GetComponentInChildren<WearController>(true);
        wears.wearsPrefabsArray = new[]
        {
            ("Cap", 0, "attachCap", 100, BuyAbleItem.CurrencyType.Gold, BuffType.RUN_SPEED, 0.2f, "7c0f7a4e-2b1e-4a53-9d2f-4d6c1a1f0b02"),
            ("Crown", 0, "attachCrown", 5, BuyAbleItem.CurrencyType.Crystal, BuffType.LIGHT, 1f, "7c0f7a4e-2b1e-4a53-9d2f-4d6c1a1f0b03"),
            ("Backpack", 1, "attachBackpack", 150, BuyAbleItem.CurrencyType.Gold, BuffType.BAG_MAX, 5f, "7c0f7a4e-2b1e-4a53-9d2f-4d6c1a1f0b04"),
            ("ShareWear", 2, "attachScarf", 0, BuyAbleItem.CurrencyType.Gold, BuffType.NONE, 0f, "7c0f7a4e-2b1e-4a53-9d2f-4d6c1a1f0b01"),
        }.Select(entry =>
        {
            var (name, slot, attach, cost, currency, buff, value, guid) = entry;
            var wear = Item<WearBehaviour>(prefabs, name, guid);
            wear.slot = wearSlots[slot];
            wear.attach = attach;
            looks.AddAttachment("default", wear.RealSlot == "" ? "Accessory" : wear.RealSlot, attach);
            wear.buff = new BuffEntry { buff = buff, value = value, description = "Wear.Buff." + buff };
            wear.icon.name = name;
            var price = Wire(wear.gameObject.AddComponent<BuyAbleItem>());
            price.Cost = cost;
            price.Currency = currency;
            return wear;
        }).ToArray();
        wears.wearsPrefabsArray[1].disableEars = true;
        wears.wearsPrefabsArray[3].isShareItem = wears.wearsPrefabsArray[3].onlyQuestAvailable = true;
        wears.wearsPrefabsArray[3].overrideSlot = true;
        wears.wearsPrefabsArray[3].overridedSlot = "Accessory";
    }

    // The older shop window, opened by the HUD's button: a tab for each of its lists (the inventory's items, the wears,
    // crystals), a row for each good with its price; a tapped row opens, and its button buys the good for its currency
    // (an item goes into the inventory). The close button lets the window go.
    private static void OldShop(GameObject game, GameObject hud)
    {
        var go = Window("OldShopWindow");
        var shop = go.AddComponent<ShopController>();
        shop.Animator = Animator(go, Clip("Show", 0.3f, null), Clip("Hide", 0.3f, null));
        Button(hud.transform, "OldShop", shop, "Show");
        Button(go.transform, "Close", shop, "Hide");
        var row = Child(go.transform, "Row").AddComponent<ShopItemBehaviour>();
        row.gameObject.SetActive(false);
        row.Animator = Animator(row.gameObject, Clip("Constrict", 0.1f, null), Clip("Expand", 0.1f, null));
        Button(row.transform, "Open", row, "Click");
        row.BuyButton = Button(row.transform, "Buy", row, "Buy");
        row.CostPanel = Child(row.transform, "CostPanel").AddComponent<CostPanelBehaviour>();
        row.CostPanel.Transform = row.CostPanel.GetComponent<RectTransform>();
        Wire(row.CostPanel);
        shop.ItemSample = Wire(row);
        var tabs = new[] { "Inventory", "Wear", "Crystal" }.Select(name =>
        {
            var scroll = Child(go.transform, name + "Scroll").AddComponent<ScrollRect>();
            scroll.gameObject.SetActive(false);
            var tab = Child(go.transform, name + "Tab").AddComponent<Switch>();
            Button(tab.transform, name, tab, "Click");
            return (scroll, list: Child(scroll.transform, "List"), tab);
        }).ToArray();
        foreach (var entry in tabs) entry.tab.group = tabs.Select(other => other.tab).ToArray();
        (shop.InventoryScroll, shop.InventoryList, shop.InvSwitch) = tabs[0];
        (shop.WearScroll, shop.WearList, shop.WearSwitch) = tabs[1];
        (shop.CrystalScroll, shop.CrystalList, shop.CrystalSwitch) = tabs[2];
        shop.ItemPrefabs = new[] { "HealthPotion", "FoodPotion", "EnergyDrink", "TNT", "Beacon" }.Select(name => InventoryItem(name).GetComponent<BuyAbleItem>()).ToArray();
        shop.WearPrefabs = game.GetComponentInChildren<WearController>(true).wearsPrefabsArray.Select(wear => wear.GetComponent<BuyAbleItem>()).ToArray();
    }

    // The alert over the windows: no free slot, or not enough gold (the rest of the gold for crystals).
    private static UniversalAlertWindow Alert()
    {
        var go = Window("AlertWindow", true);
        var alert = go.AddComponent<UniversalAlertWindow>();
        go.AddComponent<BlurBG>();
        alert.animation = Skeleton(go, ("In", 0.3f, new (string, float)[0]), ("Out", 0.3f, new[] { ("End", 0.3f) }));
        alert.okButtonAnimation = Clips(Child(go.transform, "OkButton"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(alert.okButtonAnimation.transform, "Ok", alert, "Buy");
        alert.closeButtonAnimation = Clips(Child(go.transform, "CloseButton"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(alert.closeButtonAnimation.transform, "Close", alert, "Hide");
        alert.alertText = Child(go.transform, "NoSlot").AddComponent<Text>();
        alert.alertText.gameObject.AddComponent<SmartLocalization.Editor.LocalizedText>().localizedKey = "UI.Alert.NoSlot";
        var money = Child(go.transform, "NoGold");
        alert.goods = Child(money.transform, "Gold").AddComponent<Text>();
        alert.price = Child(money.transform, "Crystals").AddComponent<Text>();
        alert.notMoneyObjects = new List<GameObject> { money };
        return Wire(alert);
    }

    // The donate window: crystal packs for real money at the store's prices (the payment stand-in never takes a
    // payment), a crystal for a rewarded video (or the time until the next one), the purchase-in-progress blocker.
    private static void Donate(GameObject game, Transform prefabs)
    {
        var go = Window("DonatWindow");
        var popup = go.AddComponent<DonatPopup>();
        popup.animation = Skeleton(go, ("In_big", 0.5f, new (string, float)[0]), ("Out_big", 0.5f, new (string, float)[0]));
        popup.closeButton = Animator(Child(go.transform, "CloseButton"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(popup.closeButton.transform, "Close", popup, "Hide");
        popup.donatContent = Child(go.transform, "Packs");
        popup.items = new[] { "CrystalPack10", "CrystalPack50" }.Select(InventoryItem).ToArray();
        popup.elements = popup.items.Select(item =>
        {
            var element = Child(popup.donatContent.transform, item.name).AddComponent<DonatWindowElement>();
            element.animator = Animator(element.gameObject, Clip("BuyClose", 0.1f, null), Clip("BuyOpen", 0.1f, null));
            element.elementButtonOpened = Button(element.transform, "Buy", element, "Buy");
            return Wire(element);
        }).ToArray();
        var available = Child(popup.donatContent.transform, "Video");
        Button(available.transform, "Watch", popup, "ShowAd");
        var wait = Child(popup.donatContent.transform, "NextVideo");
        Wire(wait.AddComponent<DonatPopapTimer>());
        popup.donatAvailable = new[] { available };
        popup.donatNotAvailable = new[] { wait };
        popup.donatNotEnabled = new[] { Label(popup.donatContent.transform, "NoVideo") };
        // Asking for a review of the game, and a gift to its developer (a store product).
        Button(popup.donatContent.transform, "Rate", popup, "RateUs");
        var help = Child(popup.donatContent.transform, "HelpDev").AddComponent<MoneyHelpBehaviour>();
        help.storeID = "help_dev";
        Button(help.transform, "Buy", popup, "BuyHelpDev", help);
        popup.screenBlocker = Label(go.transform, "PurchaseBlocker");
        popup.actionContent = Child(go.transform, "Offer");
        Button(popup.actionContent.transform, "Buy", popup, "BuyAction");
        popup.scrollActionContent = Child(go.transform, "Scroll");
        Button(popup.scrollActionContent.transform, "Buy", popup, "BuyScrollAction");
        // The crystals on the HUD open the window too.
        Button(game.GetComponentInChildren<CrystalController>(true).CrystalText[0].transform, "More", popup, "Show");
        popup.crystalSprite = new Sprite("Crystal");
        Wire(popup);
        // The award popup: what a video or a purchase gave.
        var award = Child(go.transform.parent, "Award");
        award.SetActive(false);
        var screen = award.AddComponent<RollAwardScreen>();
        screen.anim = Clips(award, Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(award.transform, "Close", screen, "CloseWindow", false);
        game.GetComponentInChildren<InterfaceController>(true).awardScreen = Wire(screen);
        // The weekly special offer, opened from its HUD sticker: 30 crystals and three days of unlimited energy.
        var specials = game.GetComponentInChildren<SpecialActionsController>(true);
        var offer = specials.weekActionBehaviour = Item<ActionBehaviour>(prefabs, "WeekOffer", "c3e6a9d4-7f0b-4c5e-9a8d-3b4f5e6d7c99");
        offer.type = SPECIAL_ACTION_TYPES.UNLIM_ENERGY_CRYSTALS;
        offer.crystalsCount = 30;
        offer.energyDays = 3;
        offer.storeIDTutti = "week_offer";
        specials.weekActionSticker.AddComponent<Button>().onClick.AddPersistentListener(specials, "ShowWeekAction");
    }

    // The daily bonus chest, on the surface in a ground package other than the dog's: its world button opens it, and
    // its clip's end shows today's reward in the donate window (the days of the streak reached are lit); the reward is
    // taken once a day. Each day in a row the streak grows (its reward with it); a missed day starts it over.
    private static void DailyBonus(GameObject game, GameObject hud)
    {
        var bonus = game.GetComponentInChildren<DailyBonusController>(true);
        bonus.name = "DailyChest";
        (bonus.trigger = Place<DailyBonusTrigger>(game, bonus.gameObject, 0, WorldButtonsTypes.DAILY, "Daily")).controller = bonus;
        bonus.animator = Clips(bonus.gameObject, Clip("ChestOpen", 0.5f, "ChangeIcon"));
        bonus.animator.clip = bonus.animator.GetClip("ChestOpen");
        bonus.animator.playAutomatically = false;
        bonus.sticker = Label(hud.transform, "DailyBonus");
        bonus.AwardScreen = game.GetComponentInChildren<InterfaceController>(true).awardScreen;
        var inventory = game.GetComponentInChildren<InventoryItemsController>(true);
        var gold = inventory.GoldAsGood.useableItem;
        var food = InventoryItem("FoodPotion");
        // Gold, a food potion and crystals by turns, the gold and crystals growing with the streak; after day 11, gold.
        bonus.Award = Enumerable.Range(0, DailyBonusController.MAX_DAY).Select(day => day % 3 == 0 ? new DailyBonusAwrdEntry { item = gold, count = 50 + day * 10 }
            : day % 3 == 1 ? new DailyBonusAwrdEntry { item = food, count = 1 } : new DailyBonusAwrdEntry { item = inventory.crystalItem, count = 1 + day / 3 }).ToArray();
        bonus.goldCountAfterMAXDAY = 200;
        var popup = DonatPopup.Instance;
        popup.bonusContent = Child(popup.transform, "Bonus");
        popup.dailyBonusItem = Child(popup.bonusContent.transform, "item").AddComponent<Image>();
        popup.dailyBonusItem.gameObject.AddComponent<AspectRatioFitter>();
        popup.dailyBonusCountGO = Child(popup.bonusContent.transform, "count");
        popup.dailyBonusItemCount = popup.dailyBonusCountGO.AddComponent<Text>();
        popup.pbElements = Enumerable.Range(0, DailyBonusController.MAX_DAY).Select(day => Child(popup.bonusContent.transform, "Day" + (day + 1)).AddComponent<Image>()).ToArray();
        foreach (var day in popup.pbElements) day.sprite = new Sprite("DayAhead");
        popup.BonusPBACtiveSprite = new Sprite("DayReached");
        Button(popup.bonusContent.transform, "Take", popup, "GetDailyBonus");
    }

    // The achievements board on the surface right of the daily chest's ground: its world button opens the achievements
    // window, a panel per achievement with its current stage's task, progress and award; a completed stage's award is
    // taken from its panel, and the next stage begins. Dug cells, shop purchases and a health potion used count.
    private static void Achievements(GameObject game, Transform prefabs)
    {
        Place<WorldButtonTrigger>(game, Child(game.transform, "AchievementsBoard"), 34, WorldButtonsTypes.ACHIEVEMENTS, "Achievements");
        var inventory = game.GetComponentInChildren<InventoryItemsController>(true);
        AchievementCondition Stage(AchievementConditionTypes type, int goal, AbstractItem item, int count)
        {
            return new AchievementCondition { type = type, maxProgress = goal, award = new[] { Award(item, count) } };
        }
        var digger = Child(prefabs, "Digger").AddComponent<AchievementData>();
        digger.Guid = "e5a8b1f6-9b2d-4e7a-8c0f-5d6e7f8a9b31";
        digger.numberInGameCenter = 1;
        digger.conditions = new[] { Stage(AchievementConditionTypes.DIG_CELL, 10, inventory.GoldAsGood.useableItem, 50),
            Stage(AchievementConditionTypes.DIG_CELL, 100, inventory.crystalItem, 2) };
        var buyer = Child(prefabs, "Buyer").AddComponent<AchievementData>();
        buyer.Guid = "f6b9c2a7-0c3e-4f8b-9d1a-6e7f8a9b0c42";
        buyer.numberInGameCenter = 2;
        buyer.conditions = new[] { Stage(AchievementConditionTypes.BUY_ITEM_SHOP, 3, game.GetComponentInChildren<ItemsController>(true).rollBallPrefab.useableItem, 1) };
        // The healer: a health potion used from the inventory, for 20 gold.
        var healer = Child(prefabs, "Healer").AddComponent<AchievementData>();
        healer.Guid = "a7c0d3b8-1d4f-4a9c-8e2b-7f8a9b0c1d53";
        healer.numberInGameCenter = 3;
        healer.conditions = new[] { Stage(AchievementConditionTypes.USE_ITEM, 1, inventory.GoldAsGood.useableItem, 20) };
        healer.conditions[0].item = InventoryItem("HealthPotion");
        game.GetComponentInChildren<AchievementsController>(true).achievements = new[] { digger, buyer, healer };
        var go = Window("AchievementWindow");
        var window = go.AddComponent<AchievementWindow>();
        window.buttonAnimator = Clips(Child(go.transform, "CloseButton"), Clip("Out", 0.3f, null));
        Button(window.buttonAnimator.transform, "Close", window, "Close");
        window.ScrollRect = Child(go.transform, "Scroll").AddComponent<ScrollRect>();
        window.panelsParent = window.ScrollRect.content = Child(window.ScrollRect.transform, "content").GetComponent<RectTransform>();
        var panel = Child(prefabs, "AchievementPanel").AddComponent<AchievementWindowPanel>();
        panel.awardIcons = new[] { Child(panel.transform, "award").AddComponent<Image>() };
        panel.awardCounts = new[] { Child(panel.transform, "awardCount").AddComponent<Text>() };
        panel.getAwardButton = Button(panel.transform, "Take", panel, "GetAward").gameObject;
        panel.completedMark = Label(panel.transform, "Done");
        window.panelPrefab = Wire(panel);
        panel.progressFill.type = Image.Type.Filled;
        Wire(window);
    }

    // The collections room on the surface right of the board: its world button opens the collections window, a shelf per
    // collection of the location's treasures, the found ones lit. A full shelf's award button (the HUD's sticker tells of
    // it) opens the award window, which gives the collection's wear (or its crystals, or gold). The music plays near the room.
    private static void Collections(GameObject game, Transform prefabs, GameObject hud, GameObject dog)
    {
        var room = Child(game.transform, "CollectionsRoom");
        Place<WorldButtonTrigger>(game, room, 38, WorldButtonsTypes.COLLECTIONS, "Collections");
        var music = room.AddComponent<CollectionWindowMusic>();
        music.dogTransform = dog.transform;
        music.maxDistance = 10;
        music.source = room.AddComponent<AudioSource>();
        music.source.clip = new AudioClip("CollectionsMusic", 60f);
        music.source.loop = true;
        var controller = game.GetComponentInChildren<CollectionController>(true);
        controller.ResourcesFolder = "Items/{0}";
        controller.sticker = Label(hud.transform, "CollectionAward");
        Clips(controller.sticker, Clip("Sticker", 1f, null, true));
        // The backpack is the coins' award.
        Resources.Load<LocationItemData>("Items/0/OldCoin").collection.wear = game.GetComponentInChildren<WearController>(true).wearsPrefabsArray[2];
        var go = Window("CollectionsWindow");
        var window = go.AddComponent<CollectionsWindow>();
        window.animator = Clips(go, Clip("Out", 0.3f, null));
        Button(Child(go.transform, "CloseButton").transform, "Close", window, "Close");
        window.ScrollRect = Child(go.transform, "Scroll").AddComponent<ScrollRect>();
        window.shelfsParent = window.ScrollRect.content = Child(window.ScrollRect.transform, "content").GetComponent<RectTransform>();
        window.group = window.shelfsParent.gameObject.AddComponent<VerticalLayoutGroup>();
        window.screenRect = window.ScrollRect.GetComponent<RectTransform>();
        window.emptryDecor = Child(prefabs, "Decor");
        // A shelf: the collection's name (lit once awarded), a place for each of its two items, the award button.
        var shelf = Child(prefabs, "Shelf").AddComponent<CollectionsShelf>();
        shelf.items = Enumerable.Range(0, 2).Select(i => Wire(Child(shelf.transform, "Item" + i).AddComponent<CollectionShelfItem>())).ToArray();
        shelf.nameNotCompletedText = Child((shelf.nameNotCompleted = Child(shelf.transform, "Name")).transform, "Text").AddComponent<Text>();
        shelf.nameCompletedText = Child((shelf.nameCompleted = Child(shelf.transform, "NameAwarded")).transform, "Text").AddComponent<Text>();
        shelf.nameButton = Child(shelf.transform, "Award");
        shelf.nameButton.SetActive(false);
        Button(shelf.nameButton.transform, "TakeAward", shelf, "TakeAward");
        window.prefab = Wire(shelf);
        Wire(window);
        var award = Child(go.transform.parent, "CollectionAward").AddComponent<CollectionAwardWindow>();
        award.gameObject.SetActive(false);
        award.animation = Skeleton(award.gameObject, ("In", 0.5f, new (string, float)[0]), ("Idol", 1f, new (string, float)[0]), ("Out", 0.5f, new (string, float)[0]));
        award.animator = Animator(award.gameObject, Clip("CloseTurnQuestWindow", 0.3f, null));
        (award.goldImage = Child(award.transform, "Gold")).AddComponent<Image>().sprite = new Sprite("Gold");
        (award.crystalImage = Child(award.transform, "Crystals")).AddComponent<Image>().sprite = new Sprite("Crystal");
        award.ItemRewardImage = Child((award.ItemRewardGo = Child(award.transform, "Wear")).transform, "Icon").AddComponent<Image>();
        award.ItemRewardImage.gameObject.AddComponent<AspectRatioFitter>();
        Button(award.transform, "Take", award, "TakeAward");
        controller.awardWindow = Wire(award);
    }

    // The roll wheel, far right on the surface: its world button shows once a ball has been had (the HUD's sticker counts
    // them). A swipe over the wheel spends a ball and spins it to the prize, which the award popup shows; with no ball
    // left, a rewarded video (or 2 crystals, while the video waits) gives one. The in-game tutorial hears of the spin.
    private static void Roll(GameObject game, GameObject hud)
    {
        var tutorial = Child(hud.transform, "Tutorial").AddComponent<IngameTutorial>();
        (tutorial.text = Label(hud.transform, "TutorialText").AddComponent<TutorialText>()).text = tutorial.text.GetComponent<Text>();
        Wire(tutorial);
        Place<RollTrigger>(game, Child(game.transform, "RollWheel"), 46, WorldButtonsTypes.ROLL, "Roll");
        var roll = game.GetComponentInChildren<RollController>(true);
        // Prizes the inventory has no room for are left by the wheel.
        roll.transform.position = new Vector3(46, 1, 0);
        roll.sticker = Label(hud.transform, "RollBalls");
        var inventory = game.GetComponentInChildren<InventoryItemsController>(true);
        var gold = inventory.GoldAsGood.useableItem;
        // Eight slots, one of them empty: each prize with its count and its share of the spins.
        roll.slotsContent = new (AbstractItem, int, float, float)[] { (gold, 50, 0f, 0.3f), (inventory.crystalItem, 1, 0.3f, 0.4f),
            (InventoryItem("FoodPotion"), 1, 0.4f, 0.55f), (InventoryItem("EnergyDrink"), 1, 0.55f, 0.7f), (gold, 100, 0.7f, 0.8f), (inventory.crystalItem, 2, 0.8f, 0.85f),
            (InventoryItem("HealthPotion"), 1, 0.85f, 1f), (null, 0, 0f, 0f) }.Select(slot => new SlotAllContentEntry { itemsByLevel = slot.Item1 == null ? new AbstractItem[0] : new[] { slot.Item1 },
            countByLevel = new[] { slot.Item2 }, winProbabilityMinBorder = slot.Item3, winProbabilityMaxBorder = slot.Item4 }).ToArray();
        var go = Window("RollWindow");
        var window = go.AddComponent<RollWindowController>();
        window.animator = Animator(go, Clip("Show", 0.3f, null), Clip("Hide", 0.3f, "OnClose"));
        window.closeButton = Animator(Child(go.transform, "CloseButton"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(window.closeButton.transform, "Close", window, "Close");
        // The wheel: its slots around its centre, 300 pixels out, where a swipe from one to another turns it.
        window.circle = Child(go.transform, "Wheel").GetComponent<RectTransform>();
        window.slots = Enumerable.Range(0, 8).Select(i =>
        {
            var slot = Child(window.circle, "Slot" + i).AddComponent<Image>();
            ((RectTransform)slot.transform).anchoredPosition = new Vector2(300 * Mathf.Sin(i * Mathf.PI / 4), 300 * Mathf.Cos(i * Mathf.PI / 4));
            slot.gameObject.AddComponent<AspectRatioFitter>();
            return slot;
        }).ToArray();
        window.slotTexts = window.slots.Select(slot => Child(slot.transform, "count").AddComponent<Text>()).ToArray();
        window.SlotsAspectRatioFitters = new AspectRatioFitter[8];
        (window.AwardScreen = game.GetComponentInChildren<InterfaceController>(true).awardScreen).ballSprite.name = "Ball";
        Button((window.panelBuy = Child(go.transform, "Buy")).transform, "Buy", window, "BuyRollBall");
        Button((window.panelAd = Child(go.transform, "Video")).transform, "Watch", window, "ShowAd");
        window.ballCount = Child((window.panelCount = Child(go.transform, "Balls")).transform, "count").AddComponent<Text>();
        Wire(window);
    }

    // The portal at the surface's right end: its world button sets the parts carried (the HUD's sticker tells of them) into it,
    // one sign a part set; full, it leads to the next location. Its hint cloud, as the dog comes by, asks for a first part,
    // or tells that parts are still missing.
    private static void Portal(GameObject game, GameObject hud)
    {
        var place = Child(game.transform, "Portal");
        Place<WorldButtonTrigger>(game, place, 50, WorldButtonsTypes.PORTAL_SETPART, "Portal");
        game.GetComponentInChildren<PortalController>(true).sticker = Label(hud.transform, "PortalParts");
        var signs = Child(place.transform, "Signs");
        signs.AddComponent<Canvas>();
        var portal = place.AddComponent<LevelPortalBehaviour>();
        portal.notFullPortalPlace = Child(signs.transform, "NotFull");
        portal.PartsOnGround = new[] { Label(signs.transform, "Part1"), Label(signs.transform, "Part2") };
        portal.fullPortalSprite = Label(signs.transform, "Full");
        portal.fullPortalEffects = new GameObject[0];
        var cloud = place.AddComponent<PortalCloudBehaviour>();
        var clouds = Child(signs.transform, "Cloud");
        clouds.SetActive(false);
        Animator Cloud(string name)
        {
            var go = Label(clouds.transform, name);
            go.AddComponent<Disabler>().go = go;
            return Animator(go, Clip("CloudAnim", 0.3f, null), Clip("CloudAnimReverse", 0.3f, "Disable"));
        }
        cloud.animQuestion = Cloud("NoPartYet");
        cloud.animNotFull = Cloud("PartsMissing");
        cloud.animFull = Cloud("Full");
    }

    // The comics, on a canvas over the game: the first start's, the collection's (the first full shelf) and the one of all
    // collections full; the game stops while one plays, a frame per voice clip, and the skip button ends it. The comics
    // board on the surface opens the gallery, where a comic seen replays.
    private static void Comics(GameObject game, Transform prefabs)
    {
        var canvas = new GameObject("Comics", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        var comics = canvas.AddComponent<ComicsController>();
        comics.comicsesParent = canvas.transform;
        Wire(comics);
        // The first start's comic declares its subtitles again: it shows them through its own field.
        var start = Comic<StartGameComics>(prefabs, "StartComics", 6, 1);
        start.subText = ((AbstractComics)start).subText;
        Comic<CollectionComics>(prefabs, "CollectionComics", 3, 2);
        var all = Comic<UniversalComics>(prefabs, "AllCollectionsComics", 2, 4);
        all.saveCode = "comics_4";
        all.frames = all.images.Select((image, i) => new ComicsEntry { sprite = image, voiceSound = all.clips[i], subtitles = "Comics.4." + (i + 1) }).ToArray();
        Place<WorldButtonTrigger>(game, Child(game.transform, "ComicsBoard"), 42, WorldButtonsTypes.COMICSES, "Comicses");
        var go = Window("ComicsGallery");
        var gallery = go.AddComponent<LevelChangeWindow>();
        gallery.animation = Clips(go, Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(Child(go.transform, "CloseButton").transform, "Close", gallery, "Hide");
        // A comic's place: locked until it has been seen, then its button replays it.
        gallery.elements = new[] { 0, 1, 3 }.Select(index =>
        {
            var element = Child(go.transform, "Comic" + (index + 1)).AddComponent<ComicsWindowsElement>();
            element.comicsIndex = index;
            var play = Button(element.transform, "Play", element, "ClickButton").gameObject;
            play.SetActive(false);
            element.enableOnEnable = new[] { play };
            element.disableOnEnable = new[] { Label(element.transform, "Locked") };
            element.disableOnEnable[0].SetActive(true);
            return element;
        }).ToArray();
        Wire(gallery);
    }

    // The comic of the Resources folder Comicses/number: its black back, its frames (hidden until faded in), a voice clip a
    // frame, the subtitles, the skip button.
    private static T Comic<T>(Transform prefabs, string name, int frames, int number) where T : AbstractComics
    {
        var go = Child(prefabs, name);
        go.AddComponent<Image>();
        var comic = go.AddComponent<T>();
        comic.fadeSpeed = 2;
        comic.indexInMetrica = number;
        comic.images = Enumerable.Range(1, frames).Select(i =>
        {
            var image = Child(go.transform, "Frame" + i).AddComponent<Image>();
            image.sprite = new Sprite(name + i);
            image.color = new Color(1, 1, 1, 0);
            return image;
        }).ToArray();
        comic.clips = Enumerable.Range(1, frames).Select(i => new AudioClip(name + i, 1.5f)).ToArray();
        comic.subText = Label(go.transform, "Subtitles").GetComponent<Text>();
        comic.skipButton = Clips(Child(go.transform, "Skip"), Clip("In", 0.3f, null), Clip("Out", 0.3f, null));
        Button(comic.skipButton.transform, "Skip", comic, "FinishComics");
        Resources.Register("Comicses/" + number + "/ComicsPrefab", go);
        return comic;
    }

    // An item of the inventory's Resources folder.
    private static AbstractItem InventoryItem(string name)
    {
        return Resources.Load<GameObject>("Inventory/" + name).GetComponent<AbstractItem>();
    }

    // An award of count of the item (the count is the entry's serialized field).
    private static AchivementAwardEntry Award(AbstractItem item, int count)
    {
        var award = new AchivementAwardEntry { item = item };
        typeof(AchivementAwardEntry).GetField("count", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(award, count);
        return award;
    }

    // A place on the surface at x whose trigger shows the world button of the type (its text key ends in text; its icon is
    // named after the place).
    private static T Place<T>(GameObject game, GameObject place, float x, WorldButtonsTypes type, string text) where T : WorldButtonTrigger
    {
        place.transform.position = new Vector3(x, 1, 0);
        place.AddComponent<BoxCollider2D>().isTrigger = true;
        var trigger = place.AddComponent<T>();
        trigger.type = type;
        ButtonSettings(game, type, text, place.name);
        return trigger;
    }

    // What a world button of the type shows: the text key ending in text, the icon of that name.
    private static void ButtonSettings(GameObject game, WorldButtonsTypes type, string text, string icon)
    {
        game.GetComponentInChildren<InterfaceController>(true).worldButtonSettings.Add(new WorldButtonSettings { type = type, text = "UI.WorldButtons." + text, icon = new Sprite(icon) });
    }

    // A Spine skeleton on go with the animations (name, length, events at their times).
    private static Spine.Unity.SkeletonAnimation Skeleton(GameObject go, params (string name, float length, (string name, float time)[] events)[] animations)
    {
        var data = new Spine.Unity.SkeletonDataAsset();
        foreach (var (name, length, events) in animations)
        {
            data.AddAnimation(name, length);
            foreach (var (eventName, time) in events) data.AddEvent(name, eventName, time);
        }
        var skeleton = go.AddComponent<Spine.Unity.SkeletonAnimation>();
        skeleton.skeletonDataAsset = data;
        return skeleton;
    }

    // The inventory's slots shown in a window (the item a slot shows, if the window drags them).
    private static BagPanel BagPanel<T>(Transform window, GameObject item) where T : SlotContainer
    {
        var panel = Child(window, "Bag").AddComponent<BagPanel>();
        panel.slots = Enumerable.Range(0, InventoryItemsController.MAX_ITEMS_IN_INVENTORY).Select(i => (SlotContainer)Slot<T>(panel.transform, i, item)).ToList();
        return panel;
    }

    private static T Slot<T>(Transform parent, int i, GameObject item) where T : SlotContainer
    {
        var slot = Child(parent, "Slot" + i).AddComponent<T>();
        slot.slotNumber = i;
        if (slot is AbstractChestDropSlot drop)
        {
            drop.itemPrefab = item;
            drop.parentForItem = slot.transform;
        }
        slot.animator = Animator(slot.gameObject, Clip("In", 0.3f, null), Clip("Out", 0.3f, null), Clip("AddItem", 0.3f, null));
        slot.lbl_count = Child(Child(slot.transform, "Count").transform, "Text").AddComponent<Text>();
        slot.blockGO = new[] { Label(slot.transform, "Locked") };
        return Wire(slot);
    }

    // A window on a canvas of its own: the canvas root is named, the window under it is "Window" (closed, unless active).
    private static GameObject Window(string canvasName, bool active = false)
    {
        var canvas = new GameObject(canvasName, typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        var go = Child(canvas.transform, "Window");
        go.SetActive(active);
        return go;
    }

    // An Animator whose states play the clips, the first at the start.
    private static Animator Animator(GameObject go, params AnimationClip[] clips)
    {
        var controller = new RuntimeAnimatorController();
        foreach (var clip in clips) controller.AddState(clip.name, clip);
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    // A beacon: placed from the inventory it stands with its flag; by it, the dog sees the sign to take it back.
    private static BeaconBehaviour Beacon(Transform parent)
    {
        var beacon = Item<BeaconBehaviour>(parent, "Beacon", "8a4c3f6d-0e5b-4f9a-2d1c-4b5a6f7e8d94");
        beacon.flag.AddComponent<Image>();
        Wire(beacon.flag.AddComponent<BeaconFlagBehaviour>()).Parent = beacon.gameObject;
        beacon.button.gameObject.SetActive(false);
        var reach = beacon.trigger.gameObject.AddComponent<BoxCollider2D>();
        reach.isTrigger = true;
        reach.size = new Vector2(3, 1);
        beacon.trigger.target = beacon;
        return beacon;
    }

    private static GameObject Stone(Transform parent, string name, bool round)
    {
        var go = Child(parent, name);
        go.layer = 11;
        go.AddComponent<Rigidbody2D>();
        if (round)
        {
            go.AddComponent<CircleCollider2D>().radius = 0.45f;
            Wire(go.AddComponent<AudioDistanceSource>());
            Wire(go.AddComponent<DropStoneBehaviour>());
        }
        else
            Wire(go.AddComponent<SquareStoneBehaviour>());
        return go;
    }

    // A buried box: its body holds still in the ground until dug out; a landing breaks it open.
    private static BoxBehaviour Box(Transform parent)
    {
        var go = Child(parent, "Box");
        var box = go.AddComponent<BoxBehaviour>();
        box.rigidbody2D = go.AddComponent<Rigidbody2D>();
        box.rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        var trigger = Child(go.transform, "Trigger");
        trigger.AddComponent<BoxCollider2D>().isTrigger = true;
        box.Trigger = trigger.AddComponent<ReferedTrigger>();
        var hint = Child(go.transform, "Hint");
        hint.AddComponent<BoxCollider2D>().isTrigger = true;
        (box.boxtrigger = hint.AddComponent<BoxTrigger>()).ChestBehaviour = box;
        return Wire(box);
    }

    // An item that lies in the world: it falls, and the dog picks it up; it then flies off (the "Action" event in the
    // middle of its sprite's clip starts the flight).
    private static T Pickup<T>(Transform parent, string name, string guid) where T : ItemBehaviour
    {
        var item = Item<T>(parent, name, guid);
        item.setItemLayerWhenDig = true;
        item.gameObject.layer = 10;
        Child(item.SellAnimationCost.transform, "Text").AddComponent<TextMesh>();
        item.gameObject.AddComponent<Rigidbody2D>();
        item.gameObject.AddComponent<BoxCollider2D>();
        var flyClip = Clip("GetItemAnim", 1f, null);
        flyClip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "Action" });
        item.Animation = Clips(item.SpriteRenderer.gameObject, flyClip);
        item.PickupTrigger.AddComponent<BoxCollider2D>().isTrigger = true;
        item.PickupTrigger.AddComponent<ItemPickupTrigger>().Item = item;
        return item;
    }

    /// <summary>An item prefab: the script and the GUID the save knows it by.</summary>
    public static T Item<T>(Transform parent, string name, string guid) where T : Component
    {
        var go = Child(parent, name);
        go.AddComponent<GuidForObject>().ItemGUIDString = guid;
        return Wire(go.AddComponent<T>());
    }

    /// <summary>
    /// Points each still empty reference to one of the game's scripts at the one object of that script in
    /// these objects, as the scene's references do.
    /// </summary>
    public static void Link(params GameObject[] roots)
    {
        var all = roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
        foreach (var component in all)
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) || f.GetValue(component) as UnityEngine.Object) continue;
                    var found = all.Where(f.FieldType.IsInstanceOfType).ToList();
                    if (found.Count == 1 && found[0] != component) f.SetValue(component, found[0]);
                }
    }

    private static void Sounds(Transform parent)
    {
        var sounds = Wire(Child(parent, "Sounds").AddComponent<SoundsController>());
        foreach (AudioTypes code in Enum.GetValues(typeof(AudioTypes)))
            sounds.sounds.Add(new AudioEntry { code = code, sound = new AudioClip(code.ToString(), 1f) });
        sounds.source.Add(Child(sounds.transform, "source").AddComponent<AudioSource>());
        sounds.sourceUI.Add(Child(sounds.transform, "sourceUI").AddComponent<AudioSource>());
        // The loader's and the comics' music play to their end, the ambience loops; the falling ramp is the table's falling sound.
        sounds.loaderSound = new AudioClip("LoaderMusic", 30f);
        sounds.comicsBGSound = new AudioClip("ComicsMusic", 10f);
        sounds.ambUnderGroundSource.clip = new AudioClip("AmbUnderground", 30f);
        sounds.ambUnderGroundSource.playOnAwake = false;
        sounds.ambOnGroundSource.loop = sounds.ambUnderGroundSource.loop = true;
        sounds.FallingAudioClip = sounds.sounds.First(entry => entry.code == AudioTypes.FALLING).sound;
        // The voice lines heard after the first start's comic closes.
        sounds.comics1 = new[] { new AudioClip("Comics1Voice1", 1.5f), new AudioClip("Comics1Voice2", 1.5f) };
    }

    public static AbstractLocationData Location(GameObject go, int saveId, GenerateTemplate template = null)
    {
        AbstractLocationData data;
        if (template != null)
        {
            var preCreated = go.AddComponent<PreCreatedLocationData>();
            preCreated.template = template;
            data = preCreated;
        }
        else
            data = go.AddComponent<LocationData>();
        data.SaveID = saveId;
        data.partsPrefabs = new List<ItemBehaviour>();
        data.Width = 52;
        data.Height = 30;
        data.graphicPack = Wire(Child(go.transform, "GraphicPack").AddComponent<LocationGraphicPack>());
        data.colorPositions = new[] { 10, 20 };
        data.layers = new[] { "Sand", "Clay", "Rock" }
            .Select(n => new GroundLayer { type = Wire(Child(go.transform, n).AddComponent<GroundType>()) }).ToArray();
        data.bgData = Child(go.transform, "Background").AddComponent<LocationBGData>();
        data.bgData.packagePositions = new[] { new Vector2(12, 18), new Vector2(20, 28) };
        data.startPosition = new Vector2(10, 1);
        data.positionInKennel = new Vector2(8, 1);
        data.levelRange = new Vector4(0, 10, data.Width, -data.Height);
        return data;
    }

    // The menu: a man throws toys that the dog brings back; Play hides the menu and loads the game.
    private static MainMenuWindow MainMenu()
    {
        var menu = new GameObject("MainMenu", typeof(RectTransform));
        menu.AddComponent<Canvas>();
        var window = menu.AddComponent<MainMenuWindow>();
        window.enabled = false;
        window.anim = Clips(menu, Clip("MainWindowShow", 1f, "Idle"), Clip("MainWindowIdle", 2f, null, true), Clip("MainWindowHide", 0.5f, "OnCloseAnimFinish"));
        window.anim.playAutomatically = false;

        var man = Child(menu.transform, "Man");
        window.manAnimation = man.AddComponent<Animator>();
        man.AddComponent<MainMenuWindowMan>().window = window;
        var moves = new RuntimeAnimatorController();
        moves.AddState("Idle", Clip("Idle", 2f, null, true));
        moves.AddState("Throw", Clip("Throw", 1f, "Throw"));
        moves.AddState("Happy", Clip("Happy", 1f, null));
        moves.AddState("IdleAction", Clip("IdleAction", 1f, null));
        foreach (var state in new[] { "Throw", "Happy", "IdleAction" }) moves.AddTransition(state, null, "Idle");
        window.manAnimation.runtimeAnimatorController = moves;

        var dog = Child(menu.transform, "Dog");
        var skeleton = new Spine.Unity.SkeletonDataAsset();
        skeleton.AddAnimation("Idle", 1f);
        skeleton.AddAnimation("IdleOfOf", 1f);
        skeleton.AddAnimation("Run", 0.5f);
        skeleton.AddAnimation("DropToy", 1f);
        skeleton.AddEvent("DropToy", "Drop", 0.8f);
        var dogAnimation = dog.AddComponent<Spine.Unity.SkeletonAnimation>();
        dogAnimation.skeletonDataAsset = skeleton;
        dogAnimation.AnimationName = "Idle";
        dogAnimation.loop = true;
        window.dogAnimation = dogAnimation;
        window.dogRigidBody = dog.AddComponent<Rigidbody2D>();
        window.dogRigidBody.bodyType = RigidbodyType2D.Kinematic;

        window.sprites = new[] { new Sprite("Ball"), new Sprite("Bone"), new Sprite("Stick") };
        window.ballSprite = window.sprites[0];
        window.dogToyPositions = new Vector3[window.sprites.Length];
        window.dogToyScale = Enumerable.Repeat(Vector3.one, window.sprites.Length).ToArray();
        window.dogToyRotations = new Vector3[window.sprites.Length];
        window.dogSize = Vector3.one;
        window.dogPosXLeft = -8;
        window.dogPosXStart = 0;
        window.camera = Child(menu.transform, "Camera");
        window.delayableStartObject = Child(menu.transform, "Buttons");
        window.delayableStartObject.SetActive(false);
        window.button = Button(window.delayableStartObject.transform, "Play", window, "StartLoad");
        Button(window.delayableStartObject.transform, "Tutorial", window, "StartTutorial");
        Button(window.delayableStartObject.transform, "SkipTutorial", window, "SkipTutorial");
        window.text = Child(menu.transform, "Text").AddComponent<Text>();
        window.flyingObjects = new GameObject[0];
        return Wire(window);
    }

    // The menu's music, which loops, and the settings sticker beside the menu's buttons, opened and closed
    // by its own button: its sound and music buttons turn them off and on, a crossed icon on each showing it off.
    private static void Settings(Transform buttons, SoundsController sounds)
    {
        sounds.mainMenuSource.clip = new AudioClip("MainMenuMusic", 60f);
        sounds.mainMenuSource.loop = true;
        var go = Child(buttons, "SettingsSticker");
        var panel = go.AddComponent<SettingPanel>();
        panel.animation = Clips(go, Clip("ShowSticker", 0.3f, null), Clip("HideSticker", 0.3f, null));
        Button(buttons, "Settings", panel, "OnButtonClick");
        panel.soundEnabled = Child(Button(go.transform, "Sound", panel, "SoundClick").transform, "SoundOff");
        panel.musicEnabled = Child(Button(go.transform, "Music", panel, "MusicClick").transform, "MusicOff");
        foreach (var off in new[] { panel.soundEnabled, panel.musicEnabled }) off.AddComponent<Image>().sprite = new Sprite(off.name);
    }

    // The game's language: its controller lives across scenes, with a flag for each language named by its English name. The
    // menu's settings sticker shows the flags, a button each, that switch the game to their language.
    private static void Languages(GameObject controllers, Transform sticker)
    {
        controllers.AddComponent<LanguageController>().flags = new[] { new Sprite("English"), new Sprite("Russian") };
        var panel = Child(sticker, "Languages").AddComponent<LanguagePanel>();
        var flag = Child(panel.transform, "FlagButton");
        flag.SetActive(false);
        panel.prefab = flag.AddComponent<Button>();
        Child(flag.transform, "Flag").AddComponent<Image>();
    }

    // The pause panel's language dropdown, hidden as the panel first shows: its button beside the panel's others shows it
    // and opens its list, an item for each language with its name, its flag and a mark on the current one. A pick switches
    // the language; the dropdown shows the current one's name and flag.
    private static void LanguageChoice(LanguageChoisePanel panel)
    {
        var open = Button(panel.transform.parent, "LanguageButton", panel.gameObject, "SetActive", true);
        open.onClick.AddPersistentListener(panel, "ClickFromButton");
        var template = Child(panel.transform, "Template");
        template.SetActive(false);
        template.AddComponent<Canvas>();
        var item = Child(template.transform, "Item");
        item.AddComponent<Toggle>();
        var element = item.AddComponent<LanguageChoisePanelElement>();
        element.panel = panel;
        element.choisedIndicator = Child(item.transform, "Selected");
        element.choisedIndicator.AddComponent<Image>().sprite = new Sprite("Selected");
        panel.itemText = Child(item.transform, "Name").AddComponent<Text>();
        panel.itemImage = Child(item.transform, "Flag").AddComponent<Image>();
        panel.template = template.GetComponent<RectTransform>();
    }

    // A kennel sticker that starts hidden, with its show and hide clips.
    private static KennelSticker Sticker(Transform parent, string name)
    {
        var go = Child(parent, name);
        go.SetActive(false);
        var sticker = go.AddComponent<KennelSticker>();
        sticker.animation = Clips(go, Clip("universalShow", 0.3f, null), Clip("universalHide", 0.3f, null));
        return sticker;
    }

    /// <summary>A hidden object that shows its name as a text when shown.</summary>
    public static GameObject Label(Transform parent, string name)
    {
        var go = Child(parent, name);
        go.SetActive(false);
        go.AddComponent<Text>().text = name;
        return go;
    }

    public static Button Button(Transform parent, string name, UnityEngine.Object target, string method, object argument = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var button = go.AddComponent<Button>();
        button.onClick.AddPersistentListener(target, method, argument);
        var label = new GameObject("Label", typeof(RectTransform));
        label.transform.SetParent(go.transform, false);
        label.AddComponent<Text>().text = name;
        return button;
    }

    /// <summary>A clip as the art would give it: a name, a length, and an event at its end when named.</summary>
    public static AnimationClip Clip(string name, float length, string endEvent, bool loop = false)
    {
        var clip = new AnimationClip { name = name, length = length, isLooping = loop };
        if (endEvent != null) clip.AddEvent(new AnimationEvent { time = length, functionName = endEvent });
        return clip;
    }

    /// <summary>A legacy Animation on go that holds the clips, each under its own name.</summary>
    public static Animation Clips(GameObject go, params AnimationClip[] clips)
    {
        var animation = go.AddComponent<Animation>();
        foreach (var clip in clips) animation.AddClip(clip, clip.name);
        return animation;
    }

    private static readonly AudioMixer mixer = new AudioMixer("Master", "inGameSnapshot", "inGameSlowSnapshot",
        "inWindowSnapshot", "MutedSnapshot", "sleepSnapshot", "LoaderSnapshot", "comicsSnapshot", "FrameTutorialSnapShot");

    /// <summary>
    /// Sets the inspector references a component's scene would hold and that are still empty: each engine
    /// component field gets a child object of that name holding it, art gets a blank placeholder of that name (one
    /// for a set of sprites),
    /// lists and arrays start empty. Fields set before, and references to the game's own scripts, stay as they are.
    /// </summary>
    public static T Wire<T>(T component) where T : Component
    {
        return (T)Wire((Component)component);
    }

    public static Component Wire(Component component)
    {
        for (Type t = component.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.IsInitOnly) continue;
                object value = f.GetValue(component);
                if (value is UnityEngine.Object o ? o != null : value != null) continue;
                object made = Make(f.FieldType, f.Name, component.transform);
                if (made != null) f.SetValue(component, made);
            }
        return component;
    }

    // The game's own parts that a scene holds beside the scripts that point at them (HUD bars and panels).
    private static readonly HashSet<Type> Widgets = new HashSet<Type> { typeof(CircleBarBehaviour), typeof(UpgradeWindowPanel),
        typeof(ReturnToBagButtonBehaviour), typeof(ReturnButtonTrigger) };

    private static object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject)) return Child(parent, name);
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && (type.Assembly == typeof(Component).Assembly || Widgets.Contains(type)))
            return type == typeof(Transform) ? Child(parent, name).transform : Wire(Child(parent, name).AddComponent(type));
        if (type == typeof(Sprite)) return new Sprite(name);
        if (type == typeof(Sprite[])) return new[] { new Sprite(name) };
        if (type == typeof(Material)) return new Material(Shader.Find(name));
        if (type == typeof(AudioClip)) return new AudioClip(name, 1f);
        if (type == typeof(AudioMixerSnapshot)) return mixer.FindSnapshot(name) ?? new AudioMixer(name, name).FindSnapshot(name);
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
        return null;
    }

    public static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>What a player would see: each active UI element that shows something, and each active window.</summary>
    // The analytics' events and the links opened that a screen has shown.
    private static int reportedEvents, openedUrls;

    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (var root in Host.RootObjects) Describe(root.transform, root.name, sb);
        var dog = DogBehaviour.instance;
        if (dog != null && dog.gameObject.activeInHierarchy)
        {
            var animation = dog.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            var current = animation != null && animation.state != null ? animation.state.GetCurrent(0) : null;
            sb.AppendLine("Dog: " + Cell(dog.transform) + ", " + (current != null ? current.Animation.Name : "no animation"));
        }
        var light = LightController.Instance;
        if (light != null && light.isActiveAndEnabled)
        {
            int torches = light.LightMaterial.GetInt("_LightsSize");
            sb.AppendLine("Light around the dog: radius " + Number(light.LightMaterial.GetVector("_Point").w) + (torches > 0 ? "; torches lit around the screen: " + torches : ""));
            if (light.uilightGO.activeSelf) sb.AppendLine("Iris: radius " + Number(light.LightMaterialUI.GetVector("_Point").w));
        }
        foreach (var item in UnityEngine.Object.FindObjectsOfType<ItemBehaviour>().Where(i => i.state == ItemBehaviour.ItemState.Underground && i.SpriteRenderer.isVisible))
            sb.AppendLine(item.name + ": " + Cell(item.transform) + ", buried, " + (item.Showed ? "lit" : "in the dark"));
        var layers = UnityEngine.Object.FindObjectsOfType<ParallaxLayer>();
        if (layers.Length > 0)
            sb.AppendLine("Parallax layers: " + string.Join(", ", layers.Select(l => l.name + " at x " + Number(l.transform.position.x))) + " (camera at x " + Number(Camera.main.transform.position.x) + ")");
        // A shadow shrunk away with the dog hidden in the kennel is not seen.
        foreach (var shadow in UnityEngine.Object.FindObjectsOfType<DogShadowController>().Where(s => s.shadowGO.activeInHierarchy && s.shadowGO.transform.lossyScale.y != 0))
            sb.AppendLine("Dog's shadow: x " + Number(shadow.shadowGO.transform.position.x) + ", y " + Number(shadow.shadowGO.transform.position.y));
        foreach (var arrow in UnityEngine.Object.FindObjectsOfType<DogArrow>())
            sb.AppendLine("Arrow over the dog: x " + Number(arrow.transform.position.x) + ", y " + Number(arrow.transform.position.y));
        foreach (var dust in UnityEngine.Object.FindObjectsOfType<DigAnimationController>())
            sb.AppendLine("Dust: " + Cell(dust.transform) + ", " + dust.animator.runtimeAnimatorController.name);
        // A flame that flickers fades out and back.
        foreach (var torch in UnityEngine.Object.FindObjectsOfType<LighterBehaviour>())
            foreach (var flame in torch.fireEffect.Select(f => f.GetComponent<SpriteRenderer>()).Where(f => f.color.a < 1))
                sb.AppendLine("Torch: " + Cell(torch.transform) + ", " + flame.name + " flickers (" + Number(flame.color.a) + ")");
        foreach (var ground in UnityEngine.Object.FindObjectsOfType<AnimatedGroundObject>())
            sb.AppendLine(ground.name + ": " + Cell(ground.transform) + ", " + (ground.animation.state.GetCurrent(0) != null ? ground.animation.state.GetCurrent(0).Animation.Name : "still"));
        var review = NPBinding.Utility.RateMyApp;
        if (review.Prompt != null) sb.AppendLine("Review prompt: " + string.Join(" | ", review.Prompt));
        // The player answers it.
        review.Prompt = null;
        var events = AppMetrica.Instance.ReportedEvents;
        for (; reportedEvents < events.Count; reportedEvents++)
            sb.AppendLine("Analytics: " + events[reportedEvents].Name + " (" + string.Join(", ", events[reportedEvents].Parameters.Select(p => p.Key + " " + p.Value)) + ")");
        for (; openedUrls < Application.OpenedUrls.Count; openedUrls++) sb.AppendLine("Browser: " + Application.OpenedUrls[openedUrls]);
        foreach (var stone in UnityEngine.Object.FindObjectsOfType<DropStoneBehaviour>())
            sb.AppendLine("Stone: " + Cell(stone.transform) + (stone.isDroppped ? ", fallen" : ", in the ground"));
        foreach (var beacon in UnityEngine.Object.FindObjectsOfType<BeaconBehaviour>())
            sb.AppendLine("Beacon: " + Cell(beacon.transform) + (beacon.button.gameObject.activeSelf ? ", its take-back sign shown" : ""));
        foreach (var tnt in UnityEngine.Object.FindObjectsOfType<TNTBehaviour>())
            sb.AppendLine("TNT: " + Cell(tnt.transform) + ", fuse burning");
        foreach (var item in UnityEngine.Object.FindObjectsOfType<ItemBehaviour>().Where(i => i.state == ItemBehaviour.ItemState.Free))
            sb.AppendLine(item.name + ": " + Cell(item.transform) + ", loose");
        foreach (var button in UnityEngine.Object.FindObjectsOfType<WorldButton>())
            sb.AppendLine("World button over " + button.transform.parent.name + ": " + button.text.GetComponent<Text>().text);
        foreach (var arrow in UnityEngine.Object.FindObjectsOfType<IngameTutorialArrow>().Where(a => a.GetComponentInParent<Canvas>() == null))
            sb.AppendLine("Tutorial arrow " + arrow.name + ": over " + Cell(arrow.transform));
        var grandma = GrandmaCharacterController.Instance;
        if (grandma != null && grandma.gameObject.activeInHierarchy) sb.AppendLine("Grandma: " + Cell(grandma.transform) + ", " + grandma.anim.AnimationName);
        foreach (var bird in UnityEngine.Object.FindObjectsOfType<GameBird>())
            sb.AppendLine((bird.isBird ? "Bird" : "Leaf") + " flying by: x " + Mathf.RoundToInt(bird.transform.position.x));
        foreach (var enemy in UnityEngine.Object.FindObjectsOfType<AbstractEnemyBehaviour>())
            sb.AppendLine("Enemy: " + Cell(enemy.transform) + ", " + enemy.state);
        foreach (var gate in UnityEngine.Object.FindObjectsOfType<NorbeLor.Gates.GateBehaviour>())
            sb.AppendLine("Gate " + gate.gateNum + ": " + Cell(gate.transform) + (gate.isOpen ? ", open" : gate.gateIndicatorClose.color.a == 0 ? ", ready" : ", closed"));
        foreach (var stone in UnityEngine.Object.FindObjectsOfType<NorbeLor.EnemyObject.BlockGenerator.MoveBlock>())
            sb.AppendLine("Rolling stone: " + Cell(stone.transform));
        foreach (var box in UnityEngine.Object.FindObjectsOfType<BoxBehaviour>())
            sb.AppendLine("Box: " + Cell(box.transform) + (box.closed ? ", closed" : ", open"));
        foreach (var thicket in UnityEngine.Object.FindObjectsOfType<ThicketBehaviour>())
            sb.AppendLine("Thicket: " + Cell(thicket.transform));
        foreach (var spikes in UnityEngine.Object.FindObjectsOfType<SpikesBehaviour>())
            sb.AppendLine("Spikes: " + Cell(spikes.transform) + ", " + spikes.spikeType);
        foreach (var idol in UnityEngine.Object.FindObjectsOfType<IdolBehaviour>())
            sb.AppendLine("Idol: " + Cell(idol.transform) + ", " + idol.idolType);
        foreach (var arrow in UnityEngine.Object.FindObjectsOfType<PoisonBullet>())
            sb.AppendLine("Poison arrow: " + Cell(arrow.transform));
        Heard(sb);
        return sb.ToString();
    }

    // What is heard: each source playing, not muted and not all but silent, and the mixer's snapshot when it is not the plain game's.
    private static void Heard(StringBuilder sb)
    {
        foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && !s.mute && s.volume >= 0.1f))
            sb.AppendLine("Sound: " + source.clip.name + (source.loop ? " (loop)" : ""));
        if (mixer.currentSnapshot.name != "inGameSnapshot") sb.AppendLine("Sound mix: " + mixer.currentSnapshot.name);
    }

    private static string Number(float f)
    {
        return f.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static string Cell(Transform t)
    {
        return "cell (" + Mathf.RoundToInt(t.position.x) + ", " + Mathf.RoundToInt(-t.position.y) + ")";
    }

    private static void Describe(Transform t, string path, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        if (t.GetComponentInParent<Canvas>() == null)
        {
            // Only what sits on a canvas is on screen; the dog is described apart.
            if (t.GetComponents<MonoBehaviour>().Any(IsWindow)) sb.AppendLine(path + ": [window]");
            foreach (Transform child in t) Describe(child, path + "/" + child.name, sb);
            return;
        }
        var group = t.GetComponent<CanvasGroup>();
        if (group != null && group.alpha == 0) return;
        var text = t.GetComponent<Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) sb.AppendLine(path + ": \"" + text.text + "\"");
        var image = t.GetComponent<Image>();
        if (image != null && image.enabled && image.type != Image.Type.Filled && image.sprite != null) sb.AppendLine(path + ": image " + image.sprite.name);
        if (image != null && image.enabled && image.type == Image.Type.Filled) sb.AppendLine(path + ": fill " + image.fillAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
        var sprite = t.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.enabled && sprite.sprite != null) sb.AppendLine(path + ": sprite " + sprite.sprite.name);
        var mesh = t.GetComponent<TextMesh>();
        if (mesh != null && !string.IsNullOrEmpty(mesh.text)) sb.AppendLine(path + ": \"" + mesh.text + "\"");
        // A skeleton on a canvas (the dog in the wear shop): what its slots show.
        var skeleton = t.GetComponent<Spine.Unity.SkeletonAnimation>();
        var shown = skeleton != null && skeleton.skeleton != null ? skeleton.skeleton.Slots.Where(slot => slot.Attachment != null).Select(slot => slot.Attachment.Name).ToList() : null;
        if (shown != null && shown.Count > 0) sb.AppendLine(path + ": shows " + string.Join(", ", shown));
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null && toggle.enabled) sb.AppendLine(path + ": " + (toggle.isOn ? "on" : "off"));
        var button = t.GetComponent<Button>();
        if (button != null && button.enabled && button.interactable) sb.AppendLine(path + ": [button]");
        if (t.GetComponents<MonoBehaviour>().Any(IsWindow)) sb.AppendLine(path + ": [window]");
        foreach (Transform child in t) if (InView(child)) Describe(child, path + "/" + child.name, sb);
    }

    // Of the pages in a paging snap's content only the one scrolled to is in view.
    private static bool InView(Transform child)
    {
        var snap = child.parent.GetComponentInParent<HorizontalScrollSnap>();
        if (snap == null || snap.scrollParent != child.parent) return true;
        return child.GetSiblingIndex() == Mathf.RoundToInt(snap.scrollRect.horizontalNormalizedPosition * Mathf.Max(1, child.parent.childCount - 1));
    }

    private static bool IsWindow(MonoBehaviour b)
    {
        for (var type = b.GetType(); type != null; type = type.BaseType)
            if (type.Name.EndsWith("Window") || type.Name.StartsWith("AbstractWindow")) return true;
        return false;
    }
}
