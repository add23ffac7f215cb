/*
 * Each test starts a new game, drives the dog and the HUD through the test host for set seconds or
 * frames, then checks the controllers: the bag, gold, crystals, the item ring, the chest, keys and
 * the weekly offer. A reload is always the sequence PauseAndSave, NewProcess, StartAndPlay, which
 * writes the save, drops the running process and loads a fresh game from it. Items from the ring
 * need the ring open, so each UseSlot call follows a tap on the dog.
 */
using UnityEngine;
using Xunit;

/// <summary>Treasures, the bag, gold and crystals.</summary>
public class ItemsTests : GameTest
{
    [Fact]
    public void ADugOutTreasureFliesToTheBagWhichKeepsItOverAReloadAndAFullBagRefusesMore()
    {
        StartAndPlay();
        // The template buried treasures in cells (9, 2) and (9, 3).
        var treasure = System.Array.Find(Object.FindObjectsOfType<ItemBehaviour>(), i => i.transform.position.y == -2);
        Assert.Equal(ItemBehaviour.ItemState.Underground, treasure.state);
        Hold(-200, 0, 0.5f);
        // Half a second left, then 1.4 seconds down, brings the dog to the treasure; the 2 seconds
        // after give it time to fly to the bag.
        Hold(0, -200, 1.4f);
        Host.Run(2f);
        Assert.Equal(ItemBehaviour.ItemState.InBag, treasure.state);
        Assert.Single(BagController.Instance._itemsInBag);
        // One item fills a tenth of the bar, which fits the 10 items the full bag holds further
        // on.
        Assert.Equal(0.1f, Host.FindByPath("HUD/Bag/fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Single(BagController.Instance._itemsInBag);
        // Only the GUID is read back, which shows the reloaded bag entry is the same treasure.
        Assert.Equal("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", BagController.Instance._itemsInBag[0].iteminside.GuidForObject.ItemGUIDString);

        // A full bag: the next treasure dug out stays where it fell.
        for (int i = 1; i < BagController.Instance.Total; i++) BagController.Instance.PlaceToBag("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", false);
        Assert.False(BagController.Instance.IsEnoughSpace());
        // 0.3 more seconds down reaches the second treasure, in cell (9, 3).
        Hold(0, -200, 0.3f);
        Host.Run(2f);
        var second = System.Array.Find(Object.FindObjectsOfType<ItemBehaviour>(), i => i.state != ItemBehaviour.ItemState.InBag);
        Assert.Equal(ItemBehaviour.ItemState.Free, second.state);
        // The count staying at 10 shows the refused treasure never entered the bag.
        Assert.Equal(10, BagController.Instance._itemsInBag.Count);
        // The joined errors are the failure message, so a failing run lists everything logged.
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void StandingAtTheSellerFillsTheSellBarThenSellsTheBagForGoldByPrice()
    {
        StartAndPlay();
        for (int i = 0; i < 2; i++) BagController.Instance.PlaceToBag("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", false);
        // Three seconds left bring the dog to the seller; the bar is shown but has not sold yet,
        // as the count of 2 shows.
        Hold(-200, 0, 3f);
        Assert.True(Host.FindByPath("HUD/SellBar").activeSelf);
        Assert.Equal(2, BagController.Instance._itemsInBag.Count);
        // After the bar's wait the whole bag sells: 500 starting gold plus 2 × 40 gives 580.
        Host.Run(8f);
        Assert.Empty(BagController.Instance._itemsInBag);
        Assert.Equal(500 + 2 * 40, MoneyController.Instance.Money);
        Assert.Empty(Host.Errors);

        // An item without its price's sign still turns into its gold and goes.
        BagController.Instance.PlaceToBag("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", false);
        var item = BagController.Instance._itemsInBag[0];
        item.SellAnimationCost = null;
        // The coroutine runs on the bag controller, not on the item, whose object is gone by the
        // end (item == null below).
        BagController.Instance.StartCoroutine(item.ToGoldAsCoroutine());
        Host.Run(3f);
        // The third item's 40 brings the gold to 620.
        Assert.Equal(500 + 3 * 40, MoneyController.Instance.Money);
        Assert.True(item == null);
    }

    [Fact]
    public void ARollBallSpawnedWithoutABlockLiesFreeAndTheBlocksChosenForItemsComeInTheCountAsked()
    {
        StartAndPlay();
        var items = ItemsController.Instance;
        items.SpawnRollBall(null);
        // With null for the block, the ball is the newest entry of Items, and it is Free.
        Assert.Equal(ItemBehaviour.ItemState.Free, items.Items[items.Items.Count - 1].state);
        // Each picker returns exactly as many blocks as its last argument asks, 3 here.
        Assert.Equal(3, items.GetSpawnAbleBlocksWithAdminOnBottom(1, 10, 3).Count);
        Assert.Equal(3, items.GetSpawnAbleBlocksWithoutAdminOnBottom(1, 10, 3).Count);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WithSomethingInTheBagTheSellersWorldButtonShowsGoesWhenTheDogLeavesAndSellsTheBag()
    {
        StartAndPlay();
        Hold(-200, 0, 3f);
        // With an empty bag no sell button appears, though the dog stands at the seller.
        Assert.Null(Host.FindByPath("Game/Seller").GetComponentInChildren<WorldButton>());
        // The seller greets the dog with a line of his.
        Assert.StartsWith("ANTIQUES_SELLER_", Host.FindByPath("Game/Seller").GetComponent<AudioSource>().clip.name);
        Hold(200, 0, 1f);
        BagController.Instance.PlaceToBag("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", false);
        // Back at the seller with one item in the bag, the button shows with the text Sell.
        Hold(-200, 0, 1f);
        var button = Host.FindByPath("Game/Seller").GetComponentInChildren<WorldButton>();
        Assert.Equal("Sell", button.text.GetComponent<UnityEngine.UI.Text>().text);
        Hold(200, 0, 1f);
        Assert.Null(Host.FindByPath("Game/Seller").GetComponentInChildren<WorldButton>());
        // The sell bar would sell too: here it takes a minute, so the button alone sells.
        TrashTrigger.instance.progressBar.waitTime = 60f;
        Hold(-200, 0, 1f);
        // Something else than the dog leaving the seller's zone leaves the button to the dog still there.
        var stone = new GameObject("Stone");
        stone.SetActive(false);
        // The stone is inactive and never touched the zone; calling OnTriggerExit2D directly feeds
        // the trigger an exit by something other than the dog.
        Host.FindByPath("Game/Seller").GetComponentInChildren<WorldButtonTrigger>().OnTriggerExit2D(stone.AddComponent<BoxCollider2D>());
        Host.Run(1f);
        // A click on the button, still there, sells the one item: 500 + 40 = 540.
        Host.Click(Host.FindByPath("Game/Seller").GetComponentInChildren<WorldButton>().gameObject);
        Host.Run(3f);
        Assert.Empty(BagController.Instance._itemsInBag);
        Assert.Equal(540, MoneyController.Instance.Money);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GoldAndCrystalsCountUpOnTheHudAndKeepTheirBalancesOverAReload()
    {
        StartAndPlay();
        MoneyController.Instance.AddMoney(100);
        CrystalController.Instance.AddCrystals(3);
        Host.Frame();
        // One frame after adding 100, the gold text has started counting but not reached 600,
        // hence the range 500 to 599.
        int shown = int.Parse(Text("HUD/Gold"));
        Assert.InRange(shown, 500, 599);
        Host.Run(3f);
        Assert.Equal("600", Text("HUD/Gold"));
        // 9 crystals after adding 3 means a new game starts with 6.
        Assert.Equal("9", Text("HUD/Crystals"));

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        // Both balances come back from the save, and the HUD shows the saved gold at once.
        Assert.Equal(600, MoneyController.Instance.Money);
        Assert.Equal(9, CrystalController.Instance.Crystals);
        Assert.Equal("600", Text("HUD/Gold"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TappingTheDogOpensTheRingWhoseHealthPotionHealsUndergroundButNotAboveIt()
    {
        StartAndPlay();
        var panel = InventoryItemsController.Instance.itemPanelController;
        // Health is set to 50 so a heal has room to show.
        HealthController.Instance.SetHealth(50, true);
        Tap(Dog.transform.position);
        Assert.True(panel.IsOpened());
        Assert.Equal("HealthPotion", Host.FindByPath("HUD/ItemPanelController/Slot0/icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Above ground the potion is refused and the ring stays open.
        UseSlot(0, 1f);
        // Above ground health stays within 5 of 50: the potion did not heal.
        Assert.InRange(HealthController.Instance._Value, 50, 55);
        Tap(Dog.transform.position);
        Assert.False(panel.IsOpened());

        Hold(0, -200, 0.5f);
        Tap(Dog.transform.position);
        float before = HealthController.Instance._Value;
        UseSlot(0, 1f);
        // The range 30 to 35 leaves room for the health regained underground during the second
        // waited.
        Assert.InRange(HealthController.Instance._Value - before, 30, 35);
        // Used up, the potion leaves slot 0 and the ring closes.
        Assert.False(InventoryItemsController.Instance.inventoryItems.ContainsKey(0));
        Assert.False(panel.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ABeaconPlacedFromTheRingStaysOverAReloadAndATapTakesItBack()
    {
        StartAndPlay();
        Hold(0, -200, 0.5f);
        Tap(Dog.transform.position);
        // Underground, slot 2 places a beacon, which empties that slot.
        UseSlot(2, 1f);
        Assert.False(InventoryItemsController.Instance.inventoryItems.ContainsKey(2));
        var placed = Assert.Single(UseableItemController.Instance.GetBeaconsList()).transform.position;

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        var beacon = Assert.Single(UseableItemController.Instance.GetBeaconsList());
        Assert.Equal(placed, beacon.transform.position);
        // Out of view, however far, the beacon's flag shows at the screen's edge the way to it.
        var arrow = beacon.flag.GetComponent<UnityEngine.UI.Image>();
        Assert.False(arrow.enabled);
        // Moved 20 and then 100 units down, the beacon is out of view; one frame is enough for the
        // flag to update.
        beacon.transform.position = placed + new Vector3(0, -20, 0);
        Host.Frame();
        Assert.True(arrow.enabled);
        beacon.transform.position = placed + new Vector3(0, -100, 0);
        Host.Frame();
        Assert.True(arrow.enabled);
        beacon.transform.position = placed;
        Host.Frame();
        Assert.False(arrow.enabled);
        // The dog digs a cell aside and stands by it: the take-back sign shows, and a tap on the beacon puts it in the
        // first free slot.
        Hold(-200, 0, 0.5f);
        Assert.True(beacon.button.gameObject.activeSelf);
        Tap(beacon.transform.position);
        Assert.Empty(UseableItemController.Instance.GetBeaconsList());
        // Slot 2 holds a beacon again, being the first free slot since it was emptied.
        Assert.IsType<BeaconBehaviour>(InventoryItemsController.Instance.inventoryItems[2].item);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DynamiteFromTheRingBlastsTheCellsAroundItAfterItsFuse()
    {
        StartAndPlay();
        Hold(0, -200, 0.5f);
        Tap(Dog.transform.position);
        // Underground, slot 1 drops dynamite; half a second is short of its fuse.
        UseSlot(1, 0.5f);
        var tnt = Object.FindObjectOfType<TNTBehaviour>();
        int x = Mathf.RoundToInt(tnt.transform.position.x);
        // The cell left of the dynamite on row 1 is filled before the blast, so its emptiness
        // after proves the blast reached it.
        Assert.False(MapController.getBC(new Vector2(x - 1, -1)).IsEmpty);
        // The dog climbs away for a second before the fuse runs out.
        Hold(0, 200, 1f);
        Host.Run(3f);
        Assert.Null(Object.FindObjectOfType<TNTBehaviour>());
        for (int dx = -1; dx <= 1; dx++)
            Assert.True(MapController.getBC(new Vector2(x + dx, -1)).IsEmpty);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheChestWindowSwapsItemsBetweenChestAndInventoryRefusesLockedSlotsAndASlotUnlocksForTenCrystals()
    {
        StartAndPlay();
        // The walk to x 2 takes the distance over the dog's speed, e.g. from x 8 at speed 3 it is
        // 2 seconds.
        Hold(-200, 0, (Dog.transform.position.x - 2f) / Dog.moveSpeed);
        // The chest's page shows the first time the dog comes; the chest window opens after it.
        Host.Click(Host.FindByPath("FrameTutorial/Window/Next"));
        Host.Run(1f);
        Assert.True(Host.FindByPath("ChestWindow/Window").activeSelf);
        var inventory = InventoryItemsController.Instance;
        // Drop sets the host's drop target to the slot first, so the drag of (10, 10) lands there,
        // then lets half a second pass.
        void Drop(string from, string to)
        {
            Host.DropTarget = Host.FindByPath(to);
            Host.Drag(Host.FindByPath(from), new Vector2(10, 10));
            Host.Run(0.5f);
        }
        Drop("ChestWindow/Window/content/Slot0/ChestItem(Clone)", "ChestWindow/Window/Bag/Slot3");
        // Bag slot 3 is locked: the food stays in chest slot 0 and inventory slot 3 stays empty.
        Assert.IsType<FoodBehaviour>(inventory.chestItems[0].item);
        Assert.False(inventory.inventoryItems.ContainsKey(3));
        Drop("ChestWindow/Window/content/Slot0/ChestItem(Clone)", "ChestWindow/Window/Bag/Slot0");
        // Onto slot 0 the two items swap: food goes to the inventory and the potion that was there
        // goes to the chest.
        Assert.IsType<FoodBehaviour>(inventory.inventoryItems[0].item);
        Assert.IsType<HPBehaviour>(inventory.chestItems[0].item);
        Host.Click(Host.FindByPath("ChestWindow/Window/CloseButton/Close"));
        Host.Run(1f);
        Assert.False(Host.FindByPath("ChestWindow/Window").activeSelf);

        // 4 added to the 6 a new game starts with makes 10, the unlock's price, leaving 0.
        CrystalController.Instance.AddCrystals(4);
        Tap(Dog.transform.position);
        UseSlot(3, 1f);
        Assert.Equal(0, CrystalController.Instance.Crystals);
        Assert.False(inventory.IsBlocked(3));
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.False(InventoryItemsController.Instance.IsBlocked(3));
        // After the reload slot 3 stays unlocked, slot 4 is still locked and the chest keeps the
        // potion.
        Assert.True(InventoryItemsController.Instance.IsBlocked(4));
        Assert.IsType<HPBehaviour>(InventoryItemsController.Instance.chestItems[0].item);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AKeyThatTheDogTouchesFliesToTheKeysStickerAndIsKeptOverAReload()
    {
        StartAndPlay();
        var prefab = ChestController.Instance.keysPrefabs[0];
        // The first box of the location holds the only key.
        Assert.Null(ChestController.Instance.GetNextKey());
        Assert.Equal(prefab.ItemGUIDString, Object.FindObjectOfType<BoxBehaviour>().keyInside);
        // Spawned at the dog's own position, the key touches the dog at once; a new DBDataKey is
        // its record.
        ChestController.Instance.SpawnKey(prefab, Dog.transform.position, new factoryFramework.database.DBDataKey());
        Host.Run(4f);
        // After 4 seconds the key is in the inventory, its icon is on the HUD and its object in
        // the world is gone.
        Assert.True(InventoryItemsController.Instance.CheckKey(prefab));
        Assert.Equal("Key", Host.FindByPath("HUD/Keys/content/keyIconPrefab(Clone)").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(Host.FindByPath("HUD/Keys/content/keyIconPrefab(Clone)").activeInHierarchy);
        Assert.Null(Object.FindObjectOfType<KeyBehaviour>());

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.True(InventoryItemsController.Instance.CheckKey(ChestController.Instance.keysPrefabs[0]));
        Assert.True(Host.FindByPath("HUD/Keys/content/keyIconPrefab(Clone)").activeInHierarchy);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheWeeklyOfferStartsAWeekAfterTheFirstPlayAtMidnightAndItsStickerShowsOnItsDay()
    {
        StartAndPlay();
        Assert.False(Host.FindByPath("HUD/WeekOffer").activeSelf);
        PauseAndSave();
        var db = Singleton<DBController>.Instance;
        var offer = db.GetParamData((int)ParametrType.SPECIAL_ACTION, (int)SpecialActionType.WEEK);
        // The first save sets the offer to midnight of the day a week on, not yet active.
        Assert.Equal(System.DateTime.Now.AddDays(7).Date, offer.DateTimeValue);
        Assert.False(offer.BoolValue);

        // Moving the date to today's midnight and writing the record, then reloading, makes the
        // sticker show.
        offer.DateTimeValue = System.DateTime.Now.Date;
        db.AddObject(offer, false);
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.True(Host.FindByPath("HUD/WeekOffer").activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AClearedChestSlotStaysEmptyOverALoadAndASaveWithoutTheChestLoadsItEmpty()
    {
        StartAndPlay();
        var inventory = InventoryItemsController.Instance;
        inventory.Save();
        Assert.True(inventory.chestItems.ContainsKey(0));
        // False here acts on the chest, as chestItems losing key 0 shows; Save then Load proves
        // the cleared slot is not restored.
        inventory.ClearSlot(false, 0);
        inventory.Save();
        inventory.Load();
        Assert.False(inventory.chestItems.ContainsKey(0));

        // An older save kept the inventory but never the chest.
        var db = Singleton<DBController>.Instance;
        // With that record deleted, Load yields an empty chest while the inventory still loads.
        db.DeleteObject(db.GetParamData(1300));
        inventory.Load();
        Assert.Empty(inventory.chestItems);
        Assert.NotEmpty(inventory.inventoryItems);
    }

    [Fact]
    public void AFreeBallLoadsAsABallAndAFreeAchievementItemWithNoPrefabIsPassedOver()
    {
        StartAndPlay();
        var items = ItemsController.Instance;
        // Loading a free item by the roll ball's GUID at x 3 returns an item flagged as a roll
        // ball.
        Assert.True(items.SpawnFreeUseableItems(items.rollBallPrefab.useableItem.ItemGUID.ToString(), 3, 0).isRollBallItem);

        Singleton<DBController>.Instance.AddObject(new DBDateItem { ItemType = ItemsTypes.ACHIEVEMENT, State = ItemBehaviour.ItemState.Free, Guid = "00000000-0000-0000-0000-0000000000a1", PositionX = 3, Count = 1 });
        var load = items.LoadIfPossible();
        // LoadIfPossible is an iterator; draining it with MoveNext runs the whole load at once,
        // and the test passes as long as nothing throws.
        while (load.MoveNext()) { }
    }

    /// <summary>A tap on the ring's slot, then the given seconds.</summary>
    private static void UseSlot(int slot, float seconds)
    {
        Host.Click(Host.FindByPath("HUD/ItemPanelController/Slot" + slot + "/Use"));
        Host.Run(seconds);
    }
}
