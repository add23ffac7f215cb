/*
 * Checks the game's tutorials through the host: the hint text at HUD/TutorialText and its arrows
 * for moving, a full bag and low food, the paged frame tutorial, the first-sticker arrow and the
 * objects kept to the tutorial location. Most tests finish a step, save with a pause, start a new
 * process on the same save folder and check that the step stays finished. The last two tests work
 * on pieces alone. One checks ExPrefabSearcher's lookup by guid across several lists. The other
 * checks a SimpleAnimatorTrigger subclass that counts the wake-ups it hears before and after it is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The tutorials: the in-game hints, the frame tutorial's pages, the first-sticker arrow, the tutorial-only objects.</summary>
public class TutorialTests : GameTest
{
    /// <summary>
    /// Null when the hint is hidden, so a hidden hint can be told apart from empty text.
    /// </summary>
    private static string Hint()
    {
        var text = Host.FindByPath("HUD/TutorialText");
        return text.activeInHierarchy ? text.GetComponent<UnityEngine.UI.Text>().text : null;
    }

    /// <summary>
    /// activeInHierarchy, so an object under a hidden parent counts as not shown.
    /// </summary>
    private static bool Shown(string path) { return Host.FindByPath(path).activeInHierarchy; }

    [Fact]
    public void ANewGameHintsHowToMoveUntilTheDogDigsInAndTheHintStaysFinishedAfterARestart()
    {
        StartAndPlay();
        Assert.Equal("Hold and drag anywhere on the screen to run, and run into the ground to dig.", Hint());
        // The screen dump names the cell the move arrow stands over.
        Assert.Contains("Tutorial arrow MoveArrow: over cell (11, 0)", Scenes.Screen());
        // A second of dragging down makes the dog dig in, which finishes the move hint.
        Hold(0, -200, 1f);
        Assert.Null(Hint());
        Assert.False(Shown("Game/MoveArrow"));
        Assert.Equal(IngameTutorialState.FINISHED, IngameTutorial.GetKey(IngameTutorialTypes.MOVE));

        // The finished state must be saved before the restart for the hint to stay gone.
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Null(Hint());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AFullBagsHintWaitsForTheMoveHintToFinishThenShowsAndTheSellerFinishesIt()
    {
        StartAndPlay();
        // The loop starts at 1, so it fills every slot but one; with a Total of 10, nine items go
        // in and the next find fills the bag.
        for (int i = 1; i < BagController.Instance.Total; i++) BagController.Instance.PlaceToBag("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", false);
        // The treasure in cell (9, 2) fills the bag as the dog digs in, which finishes the move hint.
        Hold(-200, 0, 0.5f);
        Hold(0, -200, 1.4f);
        Host.Run(2f);
        Assert.Equal(IngameTutorialState.FINISHED, IngameTutorial.GetKey(IngameTutorialTypes.MOVE));
        // The bag hint shows only now, after the move hint has finished.
        Assert.Equal("The bag is full: sell your finds to the seller.", Hint());
        Assert.True(Shown("Game/BagArrow"));

        // The dog climbs back up, then runs to the seller near x 4; the sale finishes the bag
        // hint.
        Hold(0, 200, 1.4f);
        RunTo(4);
        Assert.Null(Hint());
        Assert.False(Shown("Game/BagArrow"));
        Assert.Equal(IngameTutorialState.FINISHED, IngameTutorial.GetKey(IngameTutorialTypes.BAG));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LowFoodsHintPointsAtTheKennelOrItsOpenEatStickerAndEatingThereFinishesIt()
    {
        // The move hint is marked done ahead of time, so it doesn't hold back the food hint.
        PlayerPrefs.SetInt("MOVE", 1);
        StartAndPlay();
        // Food is set low enough to raise the hunger hint.
        FoodController.Instance.SetFood(10, true);
        Host.Run(1f);
        Assert.Equal("The dog is hungry: go to the kennel and eat.", Hint());
        // The kennel's stickers are open at the start: the arrow is at the eat sticker.
        Assert.True(Shown("KennelStickers/Eat/EatStickerArrow"));
        Assert.False(Shown("Game/FoodArrow"));

        // Away from the kennel, at x 12, the arrow moves from the sticker to the world; back at x
        // 8 it returns.
        RunTo(8);
        RunTo(12);
        Assert.True(Shown("Game/FoodArrow"));
        Assert.False(Shown("KennelStickers/Eat/EatStickerArrow"));
        RunTo(8);
        Assert.True(Shown("KennelStickers/Eat/EatStickerArrow"));
        Assert.False(Shown("Game/FoodArrow"));

        // Standing still at home the dog eats for gold.
        Host.Run(4f);
        // Standing there for four seconds lets the dog eat, which ends the hint and its arrow.
        Assert.Null(Hint());
        Assert.False(Shown("KennelStickers/Eat/EatStickerArrow"));
        Assert.Equal(IngameTutorialState.FINISHED, IngameTutorial.GetKey(IngameTutorialTypes.FOOD));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HowToPlayPagesThroughItsFramesAndTheChestsPageShowsOnceThenOpensTheChest()
    {
        StartAndPlay();
        Host.Click(Host.FindByPath("PauseButtons/Pause/Pause"));
        Host.Run(1f);
        Host.Click(Host.FindByPath("HowToPlay"));
        Host.Run(1f);
        // The game stands still while the frame tutorial is open.
        Assert.Equal(0f, Time.timeScale);
        string screen = Scenes.Screen();
        Assert.Contains("Pages/MOVE/Name: \"Moving\"", screen);
        Assert.Contains("image FrameMOVE", screen);
        Assert.DoesNotContain("Pages/DIG/Name: \"Digging\"", screen);
        // Opening How to Play marks the move hint finished.
        Assert.Equal(IngameTutorialState.FINISHED, IngameTutorial.GetKey(IngameTutorialTypes.MOVE));
        Host.Click(Host.FindByPath("FrameTutorial/Window/Next"));
        Host.Run(1f);
        Assert.Contains("Pages/DIG/Name: \"Digging\"", Scenes.Screen());
        // Thirteen more Next clicks, fourteen in all, page past the last frame and close the
        // window, so time runs again.
        for (int i = 1; i < 14; i++)
        {
            Host.Click(Host.FindByPath("FrameTutorial/Window/Next"));
            Host.Run(1f);
        }
        Assert.False(Shown("FrameTutorial/Window"));
        Assert.Equal(1f, Time.timeScale);

        // Near x 2, by the chest, the chest's page opens on its own; its Next opens the chest
        // window.
        RunTo(2);
        Assert.Contains("Pages/CHEST/Name: \"Chest\"", Scenes.Screen());
        Host.Click(Host.FindByPath("FrameTutorial/Window/Next"));
        Host.Run(1f);
        Assert.False(Shown("FrameTutorial/Window"));
        Assert.True(Shown("ChestWindow/Window"));
        Host.Click(Host.FindByPath("ChestWindow/Window/CloseButton/Close"));
        Host.Run(1f);

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        RunTo(2);
        // After the restart the chest's page stays closed, so it shows only once.
        Assert.False(Shown("FrameTutorial/Window"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheFirstStickerArrowPointsAtTheDailyStickerWhoseClickPointsAtTheChestOnce()
    {
        StartAndPlay();
        var first = InterfaceController.instance.stickerTutorialArrow;
        var sticker = Host.FindByPath("HUD/DailyBonus");
        Assert.True(first.gameObject.activeSelf);
        // The first-sticker arrow hangs under the daily bonus sticker.
        Assert.Same(sticker, first.Parent);

        Host.Click(sticker);
        Host.Run(0.5f);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(Shown("Game/DailyBonusArrow"));
        // The world arrow stands at the exact x of the daily bonus object.
        Assert.Equal(DailyBonusController.instance.transform.position.x, Host.FindByPath("Game/DailyBonusArrow").transform.position.x);
        Assert.Equal(IngameTutorialState.FINISHED, IngameTutorial.GetKey(IngameTutorialTypes.FIRST_STICKER));

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.False(InterfaceController.instance.stickerTutorialArrow.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TutorialOnlyObjectsStayOnTheTutorialLocationAlone()
    {
        StartAndPlay();
        // FindByPath gives null here, so the sign is not even in the location's scene.
        Assert.Null(Host.FindByPath("Game/TutorialSign"));

        NewProcess();
        Scenes.Start();
        Host.Run(3f);
        // The menu's Tutorial button loads the tutorial location instead of the saved one.
        Host.Click(Host.FindByPath("MainMenu/Buttons/Tutorial"));
        Host.Run(1f);
        for (int i = 0; i < 300 && LoadingScreen.IS_LOADING_NOW; i++) Host.Frame();
        Assert.True(LevelController.ISTutorialStarted());
        Assert.True(Shown("Game/TutorialSign"));
        // A sticker with its arrow that shows here skips the first-sticker arrow, and its click shows its own arrow.
        Host.FindByPath("HUD/DailyBonus").SetActive(true);
        Host.Frame();
        Assert.False(InterfaceController.instance.stickerTutorialArrow.gameObject.activeSelf);
        Host.Click(Host.FindByPath("HUD/DailyBonus"));
        Assert.True(Shown("Game/DailyBonusArrow"));
        Assert.Empty(Host.Errors);
    }

#pragma warning disable CS0618
    /// <summary>
    /// The object is made inactive before the component is added, so the component does not wake.
    /// </summary>
    private static GameObject WithGuid(string guid)
    {
        var go = new GameObject();
        go.SetActive(false);
        go.AddComponent<GuidForObject>().ItemGUIDString = guid;
        return go;
    }

    /// <summary>
    /// With no inlining, the list exists only in a frame that has returned, so the collector can
    /// reclaim it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void SearchAListLetGo(string guid)
    {
        Assert.NotNull(ExPrefabSearcher.Search(new List<GameObject> { WithGuid(guid) }, new System.Guid(guid)));
    }

    [Fact]
    public void TheHashingSearcherFindsByGuidInAnyListAndNothingForAGuidNotThere()
    {
        const string a = "11111111-1111-1111-1111-111111111111", b = "22222222-2222-2222-2222-222222222222";
        // A list searched and let go stays in the hash beside the lists searched after it.
        SearchAListLetGo(a);
        // The collection and finalizers run while that first list is unreachable, so the searches
        // below come after it may have been reclaimed.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        var first = new List<GameObject> { WithGuid(a) };
        var second = new List<GameObject> { WithGuid(b) };
        // Each search returns the very object from its list, not a copy.
        Assert.Same(first[0], ExPrefabSearcher.Search(first, new System.Guid(a)));
        Assert.Same(second[0], ExPrefabSearcher.Search(second, new System.Guid(b)));
        // A list searched before answers from its hash.
        Assert.Null(ExPrefabSearcher.Search(second, new System.Guid(a)));
    }
#pragma warning restore CS0618

    /// <summary>A tutorial trigger that counts the wake-ups it hears.</summary>
    private class WakeCountingTrigger : SimpleAnimatorTrigger
    {
        /// <summary>
        /// Public, so the test reads the count straight from the field.
        /// </summary>
        public int wakeUps;

        /// <summary>
        /// Only counts; the base handler's work is not run.
        /// </summary>
        protected override void SleepControllerOnOnWakeUp() { wakeUps++; }
    }

    [Fact]
    public void ATutorialTriggerThatIsGoneNoLongerHearsTheDogWake()
    {
        // The trigger is made before any SleepController exists, so it hears the dog wake without
        // having found an instance first.
        var trigger = new GameObject("Table").AddComponent<WakeCountingTrigger>();
        var sleep = new GameObject("Sleep").AddComponent<SleepController>();
        sleep.InvokeWakeUpEvent();
        Assert.Equal(1, trigger.wakeUps);
        // DestroyImmediate removes it at once, not at the end of a frame, so the next call already
        // finds it gone and the count stays at 1.
        Object.DestroyImmediate(trigger.gameObject);
        sleep.InvokeWakeUpEvent();
        Assert.Equal(1, trigger.wakeUps);
    }
}
