/*
 * Each test drives the game through Host, with clicks, single frames and timed runs, then checks
 * the shop, the old shop, the donate window, upgrades and the wear shop through their controller
 * singletons and the scene paths of their buttons. Rows and Row read the new shop's list fresh on
 * every call, and OpenShop and OpenFromKennel walk the dog to a window before clicking it. Most
 * tests call StartAndPlay first, and a Host.Run after a click lets the window's animation finish
 * before anything is read. PauseAndSave, NewProcess and StartAndPlay in that order restart the
 * game so a test can check what a reload keeps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop, the donate window, upgrades and purchases.</summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// The rows are looked up again on every call, so a row rebuilt after a click is still found.
    /// Title children carry no ShopElement, so only item rows come back.
    /// </summary>
    private static ShopElement[] Rows { get { return NewShopController.Instance.container.GetComponentsInChildren<ShopElement>(); } }

    /// <summary>
    /// First throws when no row has that item name, so a misspelled name fails at the lookup rather
    /// than at a later assert.
    /// </summary>
    private static ShopElement Row(string item) { return Rows.First(row => row.item.name == item); }

    /// <summary>Walks the dog to the shop left of the chest and taps its world button.</summary>
    private static void OpenShop()
    {
        RunToShop();
        Host.Click(Host.FindByPath("Game/Shop/WorldButton(Clone)"));
        // The one-second run lets the window finish opening before a test reads its rows.
        Host.Run(1f);
    }

    /// <summary>Walks the dog to the kennel and taps the kennel sticker that opens a window.</summary>
    private static void OpenFromKennel(string sticker, float seconds)
    {
        // A one-second drag to the left takes the dog from where StartAndPlay leaves it to the
        // kennel. The sticker's name appears twice in the path because its button child has the
        // same name.
        Hold(-200, 0, 1f);
        Host.Click(Host.FindByPath("KennelStickers/" + sticker + "/" + sticker));
        // The wait differs by window: the upgrade window gets 1 s and the wear shop 2 s.
        Host.Run(seconds);
    }

    private static void CloseDonateWindow()
    {
        Host.Click(Host.FindByPath("DonatWindow/Window/CloseButton/Close"));
        Host.Run(1.5f);
    }

    [Fact]
    public void TheShopListsTheItemsUnderTheirTitlesOpensADescriptionBuysIntoTheInventoryAndCloses()
    {
        StartAndPlay();
        OpenShop();
        Assert.True(NewShopController.Instance.gameObject.activeSelf);
        // Walks the container's children in order, taking an item row's item name or, for a title
        // child, the text of its first Text, so titles and items show up in the order they are
        // laid out.
        var content = Enumerable.Range(0, NewShopController.Instance.container.transform.childCount).Select(i => NewShopController.Instance.container.transform.GetChild(i))
            .Select(t => t.GetComponent<ShopElement>() != null ? t.GetComponent<ShopElement>().item.name : t.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(new[] { "Potions", "HealthPotion", "FoodPotion", "EnergyDrink", "Tools", "TNT", "Beacon" }, content);

        // Clicking the row's "Row" child opens that row's description.
        Host.Click(Row("TNT").transform.Find("Row").gameObject);
        Host.Run(0.3f);
        Assert.True(Row("TNT").elementButtonOpened.interactable);
        Assert.Equal(250, Row("TNT").layoutElement.minHeight);
        // Opening another row closes the first.
        Host.Click(Row("FoodPotion").transform.Find("Row").gameObject);
        Host.Run(0.3f);
        Assert.False(Row("TNT").elementButtonOpened.interactable);
        Assert.Equal(100, Row("TNT").layoutElement.minHeight);

        // The three open slots hold the location's first items: one is emptied for the purchase.
        InventoryItemsController.Instance.ClearSlot(true, 0);
        // The gold is read before the purchase, so the 60-gold price of the EnergyDrink shows as
        // the difference.
        int gold = MoneyController.Instance.Money;
        Host.Click(Row("EnergyDrink").transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        Assert.Equal(gold - 60, MoneyController.Instance.Money);
        Assert.Equal("EnergyDrink", InventoryItemsController.Instance.inventoryItems[0].item.name);
        // The shop window's own bag view mirrors slot 0 and shows the new item's sprite.
        Assert.Equal("EnergyDrink", Host.FindByPath("ShopWindow/Window/Bag/Slot0/icon").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Host.Click(Host.FindByPath("ShopWindow/Window/CloseButton/Close"));
        Host.Run(1f);
        Assert.False(NewShopController.Instance.gameObject.activeSelf);
        // Once the shop closes, the interface should report no open window.
        Assert.False(InterfaceController.instance.IsAnyWindowsOpened());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheOldShopWindowBuildsItsRowsBuysAnItemThroughItsBuyAbleAndSwitchesItsLists()
    {
        StartAndPlay();
        // The old shop is opened from its own HUD button and does not need the dog to walk
        // anywhere.
        Host.Click(Host.FindByPath("HUD/OldShop"));
        Host.Run(1f);
        var shop = ShopController.Instance;
        var rows = shop.InventoryList.GetComponentsInChildren<ShopItemBehaviour>();
        // Each title starts with the item name followed by a space, so the first word of the split
        // is compared.
        Assert.Equal(new[] { "HealthPotion", "FoodPotion", "EnergyDrink", "TNT", "Beacon" }, rows.Select(row => row.Title.text.Split(' ')[0]));
        // The fourth row is TNT, and its cost reads 3.
        Assert.Equal("3", rows[3].CostPanel.Cost.text);
        Assert.Equal(4, shop.WearList.transform.childCount);

        InventoryItemsController.Instance.ClearSlot(true, 0);
        int gold = MoneyController.Instance.Money;
        Host.Click(rows[1].transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        Assert.Equal(gold - 40, MoneyController.Instance.Money);
        Assert.Equal("FoodPotion", InventoryItemsController.Instance.inventoryItems[0].item.name);
        // A row counts how many of its item the new game's inventory held as the window was built.
        Assert.Equal(new[] { "1", "0", "0", "1", "1" }, rows.Select(row => row.Count.text));
        // With no free slot left, the potion bought lies beside the dog.
        Host.Click(rows[1].transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        Assert.Equal(gold - 80, MoneyController.Instance.Money);
        // Unity compares destroyed items in the list as null, so they are skipped, and Single
        // requires exactly one live food item.
        var potion = ItemsController.Instance.useableItemsBehaviour.Single(item => item != null && item.useableItem is FoodBehaviour);
        // When the bag is full, the bought potion is dropped within one unit of the dog.
        Assert.True(Vector2.Distance(potion.transform.position, Dog.transform.position) < 1f);

        // The Wear tab shows the wear scroll and hides the inventory scroll.
        Host.Click(Host.FindByPath("OldShopWindow/Window/WearTab/Wear"));
        Host.Run(0.5f);
        Assert.True(shop.WearScroll.gameObject.activeSelf);
        Assert.False(shop.InventoryScroll.gameObject.activeSelf);
        // A wear bought there is the dog's and is put on, as in the wear shop.
        var wearRow = shop.WearList.GetComponentsInChildren<ShopItemBehaviour>()[0];
        var wear = shop.WearPrefabs[0].GetComponent<WearBehaviour>();
        // The extra 1000 gold makes the wear affordable whatever its price, and the price is then
        // read from the prefab's Cost.
        MoneyController.Instance.AddMoney(1000);
        gold = MoneyController.Instance.Money;
        Host.Click(wearRow.transform.Find("Buy").gameObject);
        // No Host.Run follows this click, so the money and the worn state already change within
        // the click itself.
        Assert.Equal(gold - shop.WearPrefabs[0].Cost, MoneyController.Instance.Money);
        Assert.Equal(WearState.Used, WearController.Instance.GetStateOfWear(wear));
        // The old shop's close button sits directly under Window, unlike the new shop's
        // CloseButton/Close path.
        Host.Click(Host.FindByPath("OldShopWindow/Window/Close"));
        Host.Run(1f);
        Assert.False(shop.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheShopRefusesWithoutAFreeSlotSellsTheGoldShortForCrystalsAndOpensTheDonateWindowWhenCrystalsAreShort()
    {
        StartAndPlay();
        OpenShop();
        var alert = InterfaceController.instance.UniversalAlertWindow;
        int gold = MoneyController.Instance.Money;
        // The beacon in the inventory is owned: its button says so, and buys nothing.
        Assert.Equal("Bought", Row("Beacon").textButton.text);
        Host.Click(Row("Beacon").transform.Find("Buy").gameObject);
        // A click on an owned item's button opens no alert.
        Assert.False(alert.gameObject.activeSelf);
        // Every open slot is taken.
        Host.Click(Row("FoodPotion").transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        Assert.Equal("No free slot in the bag", Text("AlertWindow/Window/NoSlot"));
        // A refused purchase takes no gold.
        Assert.Equal(gold, MoneyController.Instance.Money);
        Host.Click(Host.FindByPath("AlertWindow/Window/CloseButton/Close"));
        Host.Run(1f);
        Assert.False(alert.gameObject.activeSelf);
        // After the alert of crystals short, the slot's alert tells of the slot again.
        alert.ShowAndInitAsNotCrystal();
        Host.Run(0.5f);
        Host.Click(Host.FindByPath("AlertWindow/Window/CloseButton/Close"));
        Host.Run(1f);
        Host.Click(Row("FoodPotion").transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        // The alert is set up again for each refusal, so the slot text replaces the crystal
        // alert's text.
        Assert.Equal("No free slot in the bag", Text("AlertWindow/Window/NoSlot"));
        Host.Click(Host.FindByPath("AlertWindow/Window/CloseButton/Close"));
        Host.Run(1f);

        // 30 gold for a 50 gold potion: the 20 missing cost one crystal, which buys 200 gold, and the potion is bought.
        InventoryItemsController.Instance.ClearSlot(true, 0);
        MoneyController.Instance.AddMoney(30 - gold);
        CrystalController.Instance.AddCrystals(1 - CrystalController.Instance.Crystals);
        Host.Click(Row("HealthPotion").transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        // The goods show the shortfall, 50 - 30 = 20 gold, and the price shows one crystal.
        Assert.Equal("20", alert.goods.text);
        Assert.Equal("1", alert.price.text);
        Host.Click(Host.FindByPath("AlertWindow/Window/OkButton/Ok"));
        Host.Run(1f);
        Assert.Equal(0, CrystalController.Instance.Crystals);
        // 30 + 200 - 50 = 180, so the crystal bought 200 gold and the potion took its 50.
        Assert.Equal(180, MoneyController.Instance.Money);
        Assert.Equal("HealthPotion", InventoryItemsController.Instance.inventoryItems[0].item.name);

        // Dynamite costs crystals: with none, the donate window opens on its crystal packs, and the game stops meanwhile.
        InventoryItemsController.Instance.ClearSlot(true, 0);
        Host.Click(Row("TNT").transform.Find("Buy").gameObject);
        // A close pressed while the window opens leaves it open and the game stopped.
        Host.Click(Host.FindByPath("DonatWindow/Window/CloseButton/Close"));
        Host.Run(0.5f);
        Assert.True(DonatPopup.Instance.gameObject.activeSelf);
        Assert.Equal(DonatType.DONAT, DonatPopup.Instance.currentMode);
        Assert.Equal(0f, Time.timeScale);
        CloseDonateWindow();
        Assert.False(DonatPopup.Instance.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheDonateWindowShowsTheStorePricesAndOnlyAPaymentTheStoreConfirmsGivesTheCrystals()
    {
        StartAndPlay();
        // The More button next to the crystal counter opens the donate window in its plain DONAT
        // mode.
        Host.Click(Host.FindByPath("HUD/Crystals/More"));
        Host.Run(1f);
        Assert.Equal(DonatType.DONAT, DonatPopup.Instance.currentMode);
        // The price label reads "0.99$" and the 50-crystal pack's description reads its count.
        Assert.Equal("0.99$", Text("DonatWindow/Window/Packs/CrystalPack10/lbl_price"));
        Assert.Equal("50", Text("DonatWindow/Window/Packs/CrystalPack50/lbl_descr"));
        int crystals = CrystalController.Instance.Crystals;
        // The store stand-in never takes the payment: nothing is given.
        Host.Click(Host.FindByPath("DonatWindow/Window/Packs/CrystalPack10/Buy"));
        Host.Run(1f);
        Assert.Equal(crystals, CrystalController.Instance.Crystals);
        // With no payment, no award panel is shown.
        Assert.False(Host.FindByPath("DonatWindow/Award").activeSelf);
        // Nor does it keep past purchases to restore.
        PausePanel.Instance.StartRestorePurchases();
        Assert.Equal(crystals, CrystalController.Instance.Crystals);
        // A gift to the developer is asked of the store too, which takes nothing.
        var asked = new System.Collections.Generic.List<bool>();
        System.Action<bool> record = asked.Add;
        BillingController.OnChangePurchaisenowProperty += record;
        Host.Click(Host.FindByPath("DonatWindow/Window/Packs/HelpDev/Buy"));
        BillingController.OnChangePurchaisenowProperty -= record;
        // A true followed by a false means the purchase flag was raised while the store was asked
        // and then lowered.
        Assert.Equal(new[] { true, false }, asked);
        Assert.Equal(crystals, CrystalController.Instance.Crystals);
        // The review prompt, with its texts through the localization.
        Host.Click(Host.FindByPath("DonatWindow/Window/Packs/Rate"));
        // The first entry of the prompt is its title, taken through the localization.
        Assert.Equal("Rate this app", NPBinding.Utility.RateMyApp.Prompt[0]);
        // The store's confirmation of a payment, as the billing bridge hands it on.
        DonatPopup.FinishBuy("crystals_10", true);
        Host.Run(1f);
        Assert.Equal(crystals + 10, CrystalController.Instance.Crystals);
        Assert.Equal("10", Text("DonatWindow/Award/count"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ARewardedVideoGivesACrystalThreeACycleThenTheWindowCountsDownToTheNext()
    {
        StartAndPlay();
        Host.Click(Host.FindByPath("HUD/Crystals/More"));
        Host.Run(1f);
        int crystals = CrystalController.Instance.Crystals;
        // Each of three watches gives one crystal and shows an award count of 1, and the video
        // pack is visible before each watch.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Host.FindByPath("DonatWindow/Window/Packs/Video").activeSelf);
            Host.Click(Host.FindByPath("DonatWindow/Window/Packs/Video/Watch"));
            Host.Run(0.5f);
            Assert.Equal("1", Text("DonatWindow/Award/count"));
        }
        Assert.Equal(crystals + 3, CrystalController.Instance.Crystals);
        // After the third video, the video pack is hidden for the cycle.
        Assert.False(Host.FindByPath("DonatWindow/Window/Packs/Video").activeSelf);
        Host.Run(1f);
        // The wait starts near eight hours, and about a second later the timer reads somewhere
        // between 7:59:50 and 7:59:59.
        Assert.Matches("^7:59:5[0-9]$", Text("DonatWindow/Window/Packs/NextVideo/timer"));
        // Crystals that come in while the wait runs leave it running: once it is over, the video shows again.
        CrystalController.Instance.AddCrystals(10);
        Host.Frame(CrystalController.TIME_AD);
        Host.Run(1f);
        Assert.True(Host.FindByPath("DonatWindow/Window/Packs/Video").activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheWeeklyOfferBlocksTheScreenWhileTheStoreIsAskedAndAPaidOneGivesCrystalsAndDaysOfUnlimitedEnergy()
    {
        StartAndPlay();
        PauseAndSave();
        var db = Singleton<DBController>.Instance;
        // The WEEK special action parameter gets today's date at midnight and is written back to
        // the database, so the restarted game loads the offer and shows its HUD button.
        var offer = db.GetParamData((int)ParametrType.SPECIAL_ACTION, (int)SpecialActionType.WEEK);
        offer.DateTimeValue = System.DateTime.Now.Date;
        db.AddObject(offer, false);
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Host.Click(Host.FindByPath("HUD/WeekOffer"));
        Host.Run(1f);
        Assert.Equal(DonatType.ACTION, DonatPopup.Instance.currentMode);
        // The weekly offer shows 30 crystals for "1.99$".
        Assert.Equal("30", DonatPopup.Instance.actionCrystalsCount.text);
        Assert.Equal("1.99$", DonatPopup.Instance.actionPrice.text);

        var blocker = new System.Collections.Generic.List<bool>();
        // Whenever the purchase flag changes, the recorder notes whether the screen blocker is
        // active, so the result shows the blocker up while the store is asked and down afterwards.
        System.Action<bool> record = asked => blocker.Add(DonatPopup.Instance.screenBlocker.activeSelf);
        BillingController.OnChangePurchaisenowProperty += record;
        int crystals = CrystalController.Instance.Crystals;
        Host.Click(Host.FindByPath("DonatWindow/Window/Offer/Buy"));
        Host.Run(0.5f);
        BillingController.OnChangePurchaisenowProperty -= record;
        Assert.Equal(new[] { true, false }, blocker);
        // The click alone gives neither crystals nor unlimited energy.
        Assert.Equal(crystals, CrystalController.Instance.Crystals);
        Assert.False(EnergyController.IsUnlimEnergyEnabled);

        DonatPopup.FinishBuy("week_offer", true);
        Host.Run(2f);
        Assert.Equal(crystals + 30, CrystalController.Instance.Crystals);
        Assert.True(EnergyController.IsUnlimEnergyEnabled);
        // A paid offer hides its HUD button and closes the donate window.
        Assert.False(Host.FindByPath("HUD/WeekOffer").activeSelf);
        Assert.False(DonatPopup.Instance.gameObject.activeSelf);
        // Digging costs no energy while it lasts.
        float energy = EnergyController.Instance.Value;
        Hold(0, -200, 2f);
        Assert.Equal(energy, EnergyController.Instance.Value);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void AScrollDugUpOffersCrystalsAndDaysOfUnlimitedEnergyAtTheStorePriceAndAPaidOneGivesThem()
    {
        StartAndPlay();
        // Single requires exactly one scroll among the items at the start.
        var scroll = ItemsController.Instance.useableItemsBehaviour.Single(item => item.useableItem is ActionScrollBehaviour);
        // The dog runs over the scroll's column and digs down to it.
        RunTo(scroll.transform.position.x);
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        // Digs until the donate window opens, for at most 3000 frames, so the test cannot loop
        // forever.
        for (int i = 0; i < 3000 && !DonatPopup.Instance.gameObject.activeSelf; i++) Host.Frame();
        Host.DragRelease();
        Host.Run(1f);
        Assert.Equal(DonatType.SCROll_ACTION, DonatPopup.Instance.currentMode);
        Assert.Equal("2.99$", DonatPopup.Instance.sa_doublePrice.text);
        int offered = int.Parse(DonatPopup.Instance.sa_doubleCrystalsText.text);
        Assert.InRange(offered, 20, 39);
        // The scroll is taken out of the item list once it is dug up.
        Assert.DoesNotContain(ItemsController.Instance.useableItemsBehaviour, item => item != null && item.useableItem is ActionScrollBehaviour);

        int crystals = CrystalController.Instance.Crystals;
        Host.Click(Host.FindByPath("DonatWindow/Window/Scroll/Buy"));
        Host.Run(0.5f);
        Assert.Equal(crystals, CrystalController.Instance.Crystals);
        DonatPopup.FinishBuy("scroll_offer", true);
        Host.Run(2f);
        Assert.Equal(crystals + offered, CrystalController.Instance.Crystals);
        Assert.True(EnergyController.IsUnlimEnergyEnabled);
        Assert.False(DonatPopup.Instance.gameObject.activeSelf);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void TheUpgradesWindowBuysTheNextLevelForGoldThenCrystalsRaisesTheMaximumAndKeepsItOverAReload()
    {
        StartAndPlay();
        OpenFromKennel("Upgrade", 1f);
        Assert.True(UpgradeWindow.Instance.gameObject.activeSelf);
        // The first energy level costs 100 gold. It raises the maximum to 125, refills the energy
        // to that maximum, and the next level then costs 200.
        Assert.Equal("100", Text("UpgradeWindow/Window/Energy/priceText"));
        int gold = MoneyController.Instance.Money;
        Host.Click(Host.FindByPath("UpgradeWindow/Window/Energy/buyButton/Buy"));
        Host.Run(0.5f);
        Assert.Equal(gold - 100, MoneyController.Instance.Money);
        Assert.Equal(125, EnergyController.Instance.Upgrader.GetMaxValue());
        Assert.Equal(125, EnergyController.Instance.Value);
        Assert.True(Host.FindByPath("UpgradeWindow/Window/Energy/Level1").activeSelf);
        Assert.Equal("200", Text("UpgradeWindow/Window/Energy/priceText"));

        // The last level costs crystals: without them the donate window opens; with them the panel shows its maximum.
        MoneyController.Instance.AddMoney(500);
        // The loop runs for levels 2 and 3, so two purchases are made directly through the
        // upgrader with the 500 extra gold.
        for (int level = 2; level < 4; level++) EnergyController.Instance.Upgrader.Buy();
        // The crystals are set to zero, so the last level's crystal price opens the donate window.
        CrystalController.Instance.AddCrystals(-CrystalController.Instance.Crystals);
        Host.Click(Host.FindByPath("UpgradeWindow/Window/Energy/buyButton/Buy"));
        Host.Run(0.5f);
        Assert.True(DonatPopup.Instance.gameObject.activeSelf);
        CloseDonateWindow();
        CrystalController.Instance.AddCrystals(5 - CrystalController.Instance.Crystals);
        Host.Click(Host.FindByPath("UpgradeWindow/Window/Energy/buyButton/Buy"));
        Host.Run(0.5f);
        // Setting the crystals to 5 and ending at 0 shows that the last level costs 5 crystals,
        // and it raises the maximum to 200.
        Assert.Equal(0, CrystalController.Instance.Crystals);
        Assert.Equal(200, EnergyController.Instance.Upgrader.GetMaxValue());
        // At the maximum, the buy button is hidden and the max text is shown.
        Assert.False(Host.FindByPath("UpgradeWindow/Window/Energy/buyButton").activeSelf);
        Assert.True(Host.FindByPath("UpgradeWindow/Window/Energy/maxTxt").activeSelf);

        // Short of gold for the bag's next level: the alert sells the rest for crystals.
        MoneyController.Instance.AddMoney(-MoneyController.Instance.Money);
        Host.Click(Host.FindByPath("UpgradeWindow/Window/Bag/buyButton/Buy"));
        Host.Run(0.5f);
        // With no gold at all, the whole price is missing, so the goods shown are the bag level's
        // full 100 gold.
        Assert.Equal("100", InterfaceController.instance.UniversalAlertWindow.goods.text);
        Host.Click(Host.FindByPath("AlertWindow/Window/CloseButton/Close"));
        Host.Run(1f);

        Host.Click(Host.FindByPath("UpgradeWindow/Window/CloseButton/Close"));
        Host.Run(1f);
        Assert.False(UpgradeWindow.Instance.gameObject.activeSelf);
        Assert.False(InterfaceController.instance.IsAnyWindowsOpened());
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        // One click, two direct purchases and the crystal level make four levels, and the reload
        // keeps them.
        Assert.Equal(4, EnergyController.Instance.Upgrader.GetUpgradeLevel());
        Assert.Equal(200, EnergyController.Instance.Upgrader.GetMaxValue());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ANoseTakenOffAfterTheDogFacedLeftStaysOffWhenItTurnsLeftAndBackRight()
    {
        // Builds the dog's skeleton data in code: a 3.6 s walk, the attribute slots, and a "Nose"
        // attachment on NoseAtribute.
        var looks = new Spine.Unity.SkeletonDataAsset();
        looks.AddAnimation("Walk", 3.6f);
        foreach (var slot in new[] { "Glasses", "GlassesLeft", "HatTop", "HatTop2", "Mustache", "MustacheLeft", "NoseAtributeLeft", "HatBack", "HatBack2" })
            looks.AddSlot(slot);
        looks.AddSlot("NoseAtribute", "Nose");
        var go = new GameObject("Dog");
        // The object stays inactive while its components are added, so Unity runs their Awake only
        // after the skeleton and the slot changer are set up.
        go.SetActive(false);
        var skeleton = go.AddComponent<Spine.Unity.SkeletonAnimation>();
        skeleton.skeletonDataAsset = looks;
        skeleton.loop = true;
        skeleton.AnimationName = "Walk";
        go.AddComponent<DogAnimationSlotAutoChanger>().animation = skeleton;
        go.SetActive(true);
        // The walk faces left from 1.33 s to 3 s of its 3.6 s.
        Host.Run(2f);
        // At 2 s the walk faces left, so the changer has emptied the right-facing nose slot.
        Assert.Null(skeleton.skeleton.FindSlot("NoseAtribute").Attachment);
        Host.Run(2f);
        // At 4 s, 0.4 s into the next loop, the dog faces right again and the nose is back.
        Assert.Equal("Nose", skeleton.skeleton.FindSlot("NoseAtribute").Attachment.Name);
        // The nose is removed by hand while the dog faces right.
        skeleton.skeleton.SetAttachment("NoseAtribute", null);
        Host.Run(2f);
        Host.Run(2f);
        // After 6 s (facing left) and 8 s (facing right), the slot is still empty, so the changer
        // does not bring back a nose that was taken off.
        Assert.Null(skeleton.skeleton.FindSlot("NoseAtribute").Attachment);
    }

    [Fact]
    public void TheWearShopTriesAHangersWearOnTheDogBuysPutsOnAndTakesOffAndTheWornStateSurvivesAReload()
    {
        StartAndPlay();
        OpenFromKennel("Wear", 2f);
        // The skeleton checked is the wear shop's preview dog, not the dog in the game.
        var dog = WearShopController.Instance.dog.skeleton;
        // The first hanger's cap is shown worn, and its name is shown in the window.
        Assert.Equal("attachCap", dog.FindSlot("HatTop").Attachment.Name);
        Assert.Equal("Cap", Text("WearShop/Window/itemName"));
        // The cap hides the bag's slot while it is on (it names a slot this dog lacks too): taken off, it gives the slot back.
        WearController.Instance.wearsPrefabsArray[0].disableIfUsing = new[] { "Thor_png/Bag", "Tail" };
        dog.SetAttachment("Thor_png/Bag", "attachBackpack");
        // The crown is tried on: it covers the ears; it costs crystals the dog lacks.
        Host.Click(Host.FindByPath("WearShop/Window/Hangers/content/Hanger(Clone)[1]/Tap"));
        Host.Run(1f);
        Assert.Equal("attachCrown", dog.FindSlot("HatTop").Attachment.Name);
        Assert.Null(dog.FindSlot("Thor_png/rEar").Attachment);
        Assert.Equal("5", Host.FindByPath("WearShop/Window/BottomButton/Price").GetComponent<TextMesh>().text);
        // With no crystals, pressing the button for the 5-crystal crown opens the donate window.
        CrystalController.Instance.AddCrystals(-CrystalController.Instance.Crystals);
        Host.Click(Host.FindByPath("WearShop/Window/BottomButton/Press"));
        Host.Run(1f);
        Assert.True(DonatPopup.Instance.gameObject.activeSelf);
        CloseDonateWindow();

        // The speed is read before the cap is bought, since the cap's buff changes it.
        float speed = BuffController.Instance.GetDogSpeed();
        int gold = MoneyController.Instance.Money;
        Host.Click(Host.FindByPath("WearShop/Window/Hangers/content/Hanger(Clone)[0]/Tap"));
        Host.Run(1f);
        Host.Click(Host.FindByPath("WearShop/Window/BottomButton/Press"));
        Host.Run(1f);
        // The cap costs 100 gold, and once bought it is worn and shown in the window's slot.
        Assert.Equal(gold - 100, MoneyController.Instance.Money);
        Assert.Equal(WearState.Used, WearController.Instance.GetStateOfWear(WearController.Instance.wearsPrefabsArray[0]));
        Assert.Equal("Cap", WearShopController.Instance.lslot.sprite.name);
        Assert.NotEqual(speed, BuffController.Instance.GetDogSpeed());
        Assert.True(Host.FindByPath("WearShop/Window/BottomButton/TakeOff").activeSelf);
        // Taken off it stays owned; put on again, and the window closed, the dog keeps it.
        Host.Click(Host.FindByPath("WearShop/Window/BottomButton/Press"));
        Host.Run(1f);
        // Sold means owned but not worn, and with the cap off the speed is back to what it was.
        Assert.Equal(WearState.Sold, WearController.Instance.GetStateOfWear(WearController.Instance.wearsPrefabsArray[0]));
        Assert.Equal(speed, BuffController.Instance.GetDogSpeed());
        Assert.Equal("attachBackpack", dog.FindSlot("Thor_png/Bag").Attachment.Name);
        Assert.Empty(Host.Errors);
        Host.Click(Host.FindByPath("WearShop/Window/BottomButton/Press"));
        Host.Run(1f);
        Host.Click(Host.FindByPath("WearShop/Window/CloseButton/Close"));
        Host.Run(1f);
        Assert.False(WearShopController.Instance.gameObject.activeSelf);

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Equal(WearState.Used, WearController.Instance.GetStateOfWear(WearController.Instance.wearsPrefabsArray[0]));
        // The crown was never bought, so after the reload it is still NotSold.
        Assert.Equal(WearState.NotSold, WearController.Instance.GetStateOfWear(WearController.Instance.wearsPrefabsArray[1]));
        Assert.NotEqual(speed, BuffController.Instance.GetDogSpeed());

        // Two wears worn that both scan for balls: the balls show.
        var wears = WearController.Instance.wearsPrefabsArray;
        // Wears 0 and 2 get the same ball-scanning buff.
        wears[0].buff = wears[2].buff = new BuffEntry { buff = BuffType.SCAN_BALLS, value = 1 };
        // Wear 0 is already worn, so it is set to Sold and then to Used, passing through the same
        // states as taking it off and putting it on.
        WearController.Instance.SetWearState(wears[0].ItemGUID.ToString(), WearState.Sold);
        WearController.Instance.SetWearState(wears[0].ItemGUID.ToString(), WearState.Used);
        WearController.Instance.SetWearState(wears[2].ItemGUID.ToString(), WearState.Used);
        Assert.True(BuffController.Instance.CanShowBalls());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WornAccessoriesKeepTheTimesTheyWerePutOnOverALoad()
    {
        // Only the database and the wear controller are set up here, without starting the game.
        new GameObject().AddComponent<SQLiteController>().Init();
        new GameObject().AddComponent<DBController>();
        var prefabs = new GameObject("Wears").transform;
        // Each accessory gets its own slot and overrides the slot's name with its own, so the two
        // do not share a named slot.
        WearBehaviour Accessory(string name, string guid)
        {
            var wear = Scenes.Item<WearBehaviour>(prefabs, name, guid);
            wear.slot = new GameObject().AddComponent<WearSlot>();
            wear.overrideSlot = true;
            wear.overridedSlot = name;
            return wear;
        }
        var later = Accessory("Scarf", "7c0f7a4e-2b1e-4a53-9d2f-4d6c1a1f0ba1");
        var earlier = Accessory("Bow", "7c0f7a4e-2b1e-4a53-9d2f-4d6c1a1f0ba2");
        // The scarf's saved time is five minutes after the bow's, and both are saved as worn.
        var saved = new System.Collections.Generic.List<WearController.WearSaveData>
        {
            new WearController.WearSaveData { guid = later.ItemGUID.ToString(), state = WearState.Used, time = new System.DateTime(2026, 1, 1, 10, 5, 0) },
            new WearController.WearSaveData { guid = earlier.ItemGUID.ToString(), state = WearState.Used, time = new System.DateTime(2026, 1, 1, 10, 0, 0) },
        };
        // The list is serialized into a parameter's string value before WearController starts, so
        // Start reads it from there.
        Singleton<DBController>.Instance.AddObject(new DBParametrData(1900, 0) { StringValue = DBController.SerializeObject(saved) });
        var wears = new GameObject().AddComponent<WearController>();
        // The later accessory comes first in the array, so the result cannot come from array
        // order.
        wears.wearsPrefabsArray = new[] { later, earlier };
        wears.Start();
        // The accessory put on earlier is the one reported for the accessory slot, so the loaded
        // times decide which one is chosen.
        Assert.Same(earlier, wears.GetCurrentWearOfAccessuareSlot());
    }
}
