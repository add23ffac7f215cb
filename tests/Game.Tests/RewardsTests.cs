/*
 * Drives the running game through its reward features and checks their state both on screen and
 * after restarts. A restart is always PauseAndSave, NewProcess and StartAndPlay in that order, so
 * anything asserted afterwards must have come back from the save. DaysLater fits between two such
 * saves and moves a stored date back, so the next start sees days as passed without any real
 * waiting. Stage finds an achievement's current stage by the name of its data, and Spin plays one
 * swipe of the roll wheel. Most tests end by asserting that nothing was logged to Host.Errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Collections, achievements, the daily bonus, the roll wheel and the portal.</summary>
public class RewardsTests : GameTest
{
    /// <summary>The game quits; the saved date of the given parameter is moved the given days back; the game starts again.</summary>
    private static void DaysLater(WorldEntityType parameter, int days)
    {
        // Saving first makes sure the record read next holds the date as the game last wrote it.
        PauseAndSave();
        var db = Singleton<DBController>.Instance;
        var record = db.GetParamData((int)parameter, 0);
        // Moving the date back rather than the clock forward: with days 1, a date saved today
        // reads as yesterday at the next start.
        record.DateTimeValue = record.DateTimeValue.AddDays(-days);
        // The edited record is written back over the stored one; the second save below commits it
        // before the process is replaced.
        db.AddObject(record, false);
        PauseAndSave();
        NewProcess();
        StartAndPlay();
    }

    [Fact]
    public void TheDailyChestGivesTodaysRewardOnceADayTheStreakGrowsDayByDayAndAMissedDayStartsItOver()
    {
        StartAndPlay();
        var chest = DailyBonusController.instance;
        Assert.True(Host.FindByPath("HUD/DailyBonus").activeSelf);
        // The chest's world button is clicked only after the dog has been run to the chest's x.
        RunTo(chest.transform.position.x);
        Host.Click(Host.FindByPath("Game/DailyChest/WorldButton(Clone)"));
        Host.Run(1.5f);
        Assert.Equal(DonatType.BONUS, DonatPopup.Instance.currentMode);
        // On the first day the bonus shown is 50 gold; the progress bar marks day one reached and
        // day two still ahead.
        Assert.Equal("50", Text("DonatWindow/Window/Bonus/count"));
        Assert.Equal("DayReached", DonatPopup.Instance.pbElements[0].sprite.name);
        Assert.Equal("DayAhead", DonatPopup.Instance.pbElements[1].sprite.name);
        int gold = MoneyController.Instance.Money;
        Host.Click(Host.FindByPath("DonatWindow/Window/Bonus/Take"));
        Host.Run(1.5f);
        Assert.Equal(gold + 50, MoneyController.Instance.Money);
        Assert.False(Host.FindByPath("HUD/DailyBonus").activeSelf);
        Assert.False(chest.gameObject.activeSelf);

        // Taken today: the chest stays away at the next start.
        PauseAndSave();
        // A restart on the same day: the date saved by the take keeps the chest and its HUD marker
        // hidden.
        NewProcess();
        StartAndPlay();
        Assert.False(Host.FindByPath("HUD/DailyBonus").activeSelf);
        // The next day the streak has grown, and so has the reward.
        DaysLater(WorldEntityType.DailyBonusDate, 1);
        Assert.True(Host.FindByPath("HUD/DailyBonus").activeSelf);
        Assert.Equal(1, DailyBonusController.instance.GetDayCombo());
        // The bonus is generated explicitly here before GetItem reads it; for this streak the item
        // is the food potion.
        DailyBonusController.instance.CheckAndMaybeGenerateBonus();
        Assert.Equal("FoodPotion", DailyBonusController.instance.GetItem().name);
        // Two days later, a day missed: the streak starts over.
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        // Two days back leaves a day without a take, and the streak reads 0 again.
        DaysLater(WorldEntityType.DailyBonusDate, 2);
        Assert.Equal(0, DailyBonusController.instance.GetDayCombo());
        Assert.Empty(Host.Errors);
    }

    private static AchievementStage Stage(string achievement)
    {
        // Single throws unless exactly one stage carries the given achievement name, so a misspelt
        // name fails the test here.
        return AchievementsController.instance.GetStages().Single(stage => stage.achievementData.name == achievement);
    }

    [Fact]
    public void AnAchievementCountsDugCellsItsCompletedStageKeepsOverAReloadAndItsAwardTakenFromTheWindowBeginsTheNextStage()
    {
        StartAndPlay();
        // Ten seconds of digging straight down dig the 10 cells of Digger's first stage, while
        // Buyer, untouched, stays running.
        Hold(0, -200, 10f);
        Assert.Equal(AchievementStageStatus.COMPLETED, Stage("Digger").status);
        Assert.Equal(AchievementStageStatus.RUNNING, Stage("Buyer").status);
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Equal(AchievementStageStatus.COMPLETED, Stage("Digger").status);

        AchievementWindow.Instance.Open();
        Host.Run(2f);
        // The first panel in the window's list is the one expected to belong to Digger, as its
        // 10/10 progress confirms.
        const string panel = "AchievementWindow/Window/Scroll/content/AchievementPanel(Clone)[0]/";
        Assert.Equal("10/10", Text(panel + "progressText"));
        int gold = MoneyController.Instance.Money;
        Host.Click(Host.FindByPath(panel + "Take"));
        Host.Run(1f);
        Assert.Equal(gold + 50, MoneyController.Instance.Money);
        // Taking the award starts Digger's next stage, whose goal is 100 cells, from zero.
        Assert.Equal("0/100", Text(panel + "progressText"));
        Assert.Equal(AchievementStageStatus.RUNNING, Stage("Digger").status);
        // An achievement won by a login has no panel: its next stage and its award's close refresh none.
        var login = new GameObject().AddComponent<AchievementData>();
        login.conditions = new[] { new AchievementCondition { type = AchievementConditionTypes.FBLOGIN, maxProgress = 1 } };
        var loginStage = new GameObject().AddComponent<AchievementStage>();
        loginStage.Init(login, 0);
        // Both events are fired with this stage and its data; the test passes when handling them
        // logs no error.
        AchievementEvents.OnStartNewStage.Call(loginStage);
        AchievementEvents.OnCloseAwardWindow.Call(login);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHealthPotionUsedFromTheInventoryCompletesTheHealersStage()
    {
        StartAndPlay();
        // One second of digging comes first, with the Healer stage still running.
        Hold(0, -200, 1f);
        Assert.Equal(AchievementStageStatus.RUNNING, Stage("Healer").status);
        // Tapping the dog opens its item panel; the first slot's Use button consumes the item in
        // it.
        Tap(Dog.transform.position);
        Host.Click(Host.FindByPath("HUD/ItemPanelController/Slot0/Use"));
        Host.Run(1f);
        Assert.Equal(AchievementStageStatus.COMPLETED, Stage("Healer").status);
    }

    [Fact]
    public void CoinsInTheBagFillTheirShelfWhoseAwardGivesTheBackpackAndTheShelfKeepsOverAReload()
    {
        StartAndPlay();
        var oldCoin = Resources.Load<LocationItemData>("Items/0/OldCoin");
        // Both coins lie loose by the dog, which picks them up.
        foreach (var coin in new[] { oldCoin, Resources.Load<LocationItemData>("Items/0/SilverCoin") })
            ItemsController.Instance.SpawnFreeItem(coin.GuidForObject.ItemGUIDString, Dog.transform.position, 1);
        Host.Run(3f);
        Assert.Equal(ShelfStates.Completed, CollectionController.Instance.GetCollectionState(oldCoin.collection));
        Assert.True(Host.FindByPath("HUD/CollectionAward").activeSelf);
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        // The completed shelf's HUD marker comes back after the restart, so the completed state
        // was saved.
        Assert.True(Host.FindByPath("HUD/CollectionAward").activeSelf);

        // The room's button: the collection's comic, then the one of all collections full, then the window.
        RunTo(38);
        Host.Click(Host.FindByPath("Game/CollectionsRoom/WorldButton(Clone)"));
        Host.Run(1f);
        Host.Click(Host.FindByPath("Comics/CollectionComics(Clone)/Skip/Skip"));
        Host.Run(1f);
        Host.Click(Host.FindByPath("Comics/AllCollectionsComics(Clone)/Skip/Skip"));
        Host.Run(2f);
        Assert.False(ComicsController.IsComicsActive());
        Host.Click(Host.FindByPath("CollectionsWindow/Window/Scroll/content/Shelf(Clone)/TakeAward"));
        Host.Run(1.5f);
        Host.Click(Host.FindByPath("CollectionsWindow/CollectionAward/Take"));
        Host.Run(1.5f);
        var coins = Resources.Load<LocationItemData>("Items/0/OldCoin").collection;
        // The award of the coins' collection is its wear item, which is marked used once the award
        // is taken.
        Assert.Equal(WearState.Used, WearController.Instance.GetStateOfWear(coins.wear));
        Assert.Equal(ShelfStates.Awarded, CollectionController.Instance.GetCollectionState(coins));
        Assert.False(Host.FindByPath("HUD/CollectionAward").activeSelf);

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        // The asset is loaded again after the restart before its collection is checked.
        oldCoin = Resources.Load<LocationItemData>("Items/0/OldCoin");
        Assert.Equal(ShelfStates.Awarded, CollectionController.Instance.GetCollectionState(oldCoin.collection));
        Assert.True(CollectionController.Instance.IsItemCollected(oldCoin.GuidForObject.ItemGUIDString));

        // A collection's panel filled with a coin passes the coins' collection: its items are no longer collected.
        var coinItem = ItemsController.Instance.SpawnFreeItem(oldCoin.GuidForObject.ItemGUIDString, Dog.transform.position, 1);
        // A collection panel is assembled from bare objects rather than from the window, filling
        // its item sample, layout group, reward label and title fields.
        var panel = new GameObject("Panel").AddComponent<CollectionPanelBehaviour>();
        var sample = new GameObject("Sample");
        // The sample stays inactive, which is why the search below passes true to include inactive
        // children.
        sample.SetActive(false);
        panel.ItemSample = sample.AddComponent<CollectionItemBehaviour>();
        panel.ItemSample.Item = new GameObject("Item").AddComponent<UnityEngine.UI.Image>();
        panel.ItemSample.Item.gameObject.AddComponent<ImageAutoScaler>();
        panel.ItemSample.Light = new GameObject("Light");
        panel.HLG = new GameObject("Items").AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
        panel.rewardPanel = new GameObject("Reward").AddComponent<RewardPanel>();
        panel.rewardPanel.label = new GameObject("Count").AddComponent<UnityEngine.UI.Text>();
        panel.Title = new GameObject("Title").AddComponent<CollectionPanelTitleBerhaviour>();
        panel.Title.TitleText = new GameObject("Name").AddComponent<UnityEngine.UI.Text>();
        panel.SetPanel(new[] { (AchivementItemBehaviour)coinItem });
        panel.UpdateItemsState(new[] { coinItem.ItemGUID });
        // After the panel is filled and marked with the coin's GUID, passing the collection leaves
        // its item shown as not collected.
        panel.PassCollection();
        Assert.False(panel.HLG.GetComponentInChildren<CollectionItemBehaviour>(true).Collected);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheFirstStartsComicPlaysUntilSkippedAndShowsOnlyOnce()
    {
        // Called with false, the start is expected to play the start comic, as the next assert
        // checks.
        StartAndPlay(false);
        Assert.True(ComicsController.IsComicsActive());
        Host.Click(Host.FindByPath("Comics/StartComics(Clone)/Skip/Skip"));
        Host.Run(0.5f);
        Assert.False(ComicsController.IsComicsActive());
        PauseAndSave();
        NewProcess();
        // After a restart the comic, once skipped, does not play again.
        StartAndPlay(false);
        Assert.False(ComicsController.IsComicsActive());
    }

    [Fact]
    public void TheGalleryReplaysOnlyTheComicsSeenAndAComicPlaysFrameByFrameToItsEnd()
    {
        StartAndPlay();
        // The comics board stands at x 42; only comics already seen can be replayed, so Comic1 has
        // a play button and Comic2 is locked.
        RunTo(42);
        Host.Click(Host.FindByPath("Game/ComicsBoard/WorldButton(Clone)"));
        Host.Run(1f);
        Assert.True(Host.FindByPath("ComicsGallery/Window/Comic1/Play").activeSelf);
        Assert.False(Host.FindByPath("ComicsGallery/Window/Comic2/Play").activeSelf);
        Assert.True(Host.FindByPath("ComicsGallery/Window/Comic2/Locked").activeSelf);
        Host.Click(Host.FindByPath("ComicsGallery/Window/Comic1/Play"));
        Host.Run(1.5f);
        // At 1.5 s the first frame's subtitle shows, and 2.5 s later the second's; the twenty
        // seconds after are enough for the comic to end on its own.
        Assert.Equal("Every morning the dog and its master play with the ball.", Text("Comics/StartComics(Clone)/Subtitles"));
        Host.Run(2.5f);
        Assert.Equal("One day the ball rolls far away, into a hole in the ground.", Text("Comics/StartComics(Clone)/Subtitles"));
        Host.Run(20f);
        Assert.False(ComicsController.IsComicsActive());
        // The comic's end leaves time running at normal speed.
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.Errors);
    }

    /// <summary>A swipe over the open roll wheel, from its top slot to its bottom one; the spin is waited out.</summary>
    private static void Spin()
    {
        // The wheel takes a swipe as a press on the top slot and a release on the bottom one, a
        // tenth of a second apart; ten seconds cover the whole spin.
        Host.PointerDown(Host.FindByPath("RollWindow/Window/Wheel/Slot0"));
        Host.Run(0.1f);
        Host.PointerUp(Host.FindByPath("RollWindow/Window/Wheel/Slot4"));
        Host.Run(10f);
    }

    [Fact]
    public void AFoundBallOpensTheRollWheelASwipeSpendsItOnThePrizeChosenAndABallComesFromAVideoOrCrystals()
    {
        StartAndPlay();
        // A roll ball is dropped at the dog, and picking it up over the next three seconds adds
        // one to the ball count.
        ItemsController.Instance.SpawnFreeItem(ItemsController.Instance.rollBallPrefab.gameObject, Dog.transform.position, 1);
        Host.Run(3f);
        Assert.Equal(1, RollController.instance.GetBallsCount());
        RunTo(46);
        Host.Click(Host.FindByPath("Game/RollWheel/WorldButton(Clone)"));
        Host.Run(1f);
        var window = Singleton<RollWindowController>.Instance;
        // The prize is read from the window's win slot before the spin, so the award shown after
        // it can be compared with it.
        var prize = window.content[window.winSlot];
        Spin();
        Assert.Equal(0, RollController.instance.GetBallsCount());
        Assert.Equal(prize.item.GetIcon().name, Host.FindByPath("DonatWindow/Award/icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Host.Click(Host.FindByPath("DonatWindow/Award/Close"));
        Host.Run(1f);

        // No ball: a video gives one; spent, the next waits for the video's cooldown, and costs 2 crystals.
        Host.Click(Host.FindByPath("RollWindow/Window/Video/Watch"));
        Host.Run(1f);
        Assert.Equal(1, RollController.instance.GetBallsCount());
        Host.Click(Host.FindByPath("DonatWindow/Award/Close"));
        Host.Run(1f);
        Spin();
        Host.Click(Host.FindByPath("DonatWindow/Award/Close"));
        Host.Run(1f);
        // Once that ball is spent, the video button is hidden for its cooldown, and the buy
        // button's price is 2 crystals.
        Assert.False(Host.FindByPath("RollWindow/Window/Video").activeSelf);
        int crystals = CrystalController.Instance.Crystals;
        Host.Click(Host.FindByPath("RollWindow/Window/Buy/Buy"));
        Host.Run(1f);
        Assert.Equal(1, RollController.instance.GetBallsCount());
        Assert.Equal(crystals - 2, CrystalController.Instance.Crystals);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ThePortalsPartsDugAreCarriedOverAReloadSetIntoItTheCloudTellsOfMissingOnesAndTheFullPortalLeadsToLocation1()
    {
        StartAndPlay();
        // Digging down at x 20 and climbing back up collects portal parts there, which shows the
        // HUD marker.
        RunTo(20);
        Hold(0, -200, 2.5f);
        Hold(0, 200, 2f);
        Assert.True(Host.FindByPath("HUD/PortalParts").activeSelf);
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.True(Host.FindByPath("HUD/PortalParts").activeSelf);
        Assert.False(PortalController.Instance.AllPartsCollected());

        RunTo(50);
        Assert.True(Host.FindByPath("Game/Portal/Signs/Cloud/PartsMissing").activeInHierarchy);
        // Clicking the portal sets the carried parts into it; afterwards all parts are counted as
        // collected and the HUD marker goes.
        Host.Click(Host.FindByPath("Game/Portal/WorldButton(Clone)"));
        Host.Run(1f);
        Assert.True(PortalController.Instance.AllPartsCollected());
        Assert.True(Host.FindByPath("Game/Portal/Signs/Full").activeSelf);
        Assert.False(Host.FindByPath("HUD/PortalParts").activeSelf);
        // The dog leaves the portal and comes back before the button is clicked a second time.
        RunTo(47);
        RunTo(50);
        Host.Click(Host.FindByPath("Game/Portal/WorldButton(Clone)"));
        // Up to 600 frames are run, stopping once location 1 is current and loading has finished.
        for (int i = 0; i < 600 && (LevelController.currentLevel != 1 || LoadingScreen.IS_LOADING_NOW); i++) Host.Frame();
        Assert.Equal(1, LevelController.currentLevel);
        // Location 0's round stone stayed behind.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<DropStoneBehaviour>());
        Assert.Empty(Host.Errors);
    }
}
