using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine afresh, with its own save folder.</summary>
public abstract class GameTest : IDisposable
{
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", null);
        NewProcess();
    }

    /// <summary>The game quits and starts again: the engine is reset, and the loader's statics start unset, as at launch.</summary>
    protected static void NewProcess()
    {
        Host.Reset();
        UnityEngine.Random.InitState(1);
        LevelController.currentLevel = LevelController.currentMainLevel = 0;
        LevelController.currentLevelData = null;
        LoadingScreen.ToTutorial = LoadingScreen.IS_LOADING_NOW = ItemPickupTrigger.isPicking = false;
        ItemPanelController.CanClick = true;
        typeof(SQLiteController).GetField("transaction", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(SleepController).GetField("OnWakeUpStatic", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    /// <summary>Starts the game as the player does, presses Play on the menu and waits for the location (the first start's comic seen, unless told).</summary>
    protected static void StartAndPlay(bool firstComicSeen = true)
    {
        PlayerPrefs.SetString("SkipTutorial", "true");
        if (firstComicSeen) PlayerPrefs.SetInt("comics_1", 1);
        Scenes.Start();
        Host.Run(3f);
        Host.Click(Host.FindByPath("Play"));
        Host.Run(1f);
        for (int i = 0; i < 300 && LoadingScreen.IS_LOADING_NOW; i++) Host.Frame();
    }

    /// <summary>Starts and plays, then goes on to location 1 (grandma's) unless the save is already there.</summary>
    protected static void PlayOnLocation1()
    {
        StartAndPlay();
        if (LevelController.currentLevel != 1) Singleton<LevelController>.Instance.GoToLocation(1);
        for (int i = 0; i < 600 && (LevelController.currentLevel != 1 || LoadingScreen.IS_LOADING_NOW); i++) Host.Frame();
        Assert.Equal(1, LevelController.currentMainLevel);
    }

    /// <summary>The errors logged are only the code's own debug lines: the pathfinder's (a cell type each) and the shell enemy's trigger's.</summary>
    protected static void AssertOnlyDebugLines()
    {
        Assert.All(Host.Errors, error => Assert.True(int.TryParse(error, out _) || error == "OnTriggered" || error == "OffTriggered" || error == "WakeUp", error));
    }

    protected static DogBehaviour Dog { get { return DogBehaviour.instance; } }

    /// <summary>The text shown by the UI object at path.</summary>
    protected static string Text(string path) { return Host.FindByPath(path).GetComponent<UnityEngine.UI.Text>().text; }

    /// <summary>Drags the dog's joystick by (dx, dy) screen pixels and holds it for the given seconds, then lets go.</summary>
    protected static void Hold(float dx, float dy, float seconds)
    {
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(dx, dy));
        Host.Run(seconds);
        Host.DragRelease();
        Host.Run(1f);
    }

    /// <summary>Runs the dog left to the shop; on a new game the chest's page stops it by the chest, and the chest window that follows is closed.</summary>
    protected static void RunToShop()
    {
        Hold(-200, 0, 4.6f);
        if (!Host.FindByPath("FrameTutorial/Window").activeSelf) return;
        Host.Click(Host.FindByPath("FrameTutorial/Window/Next"));
        Host.Run(1f);
        Host.Click(Host.FindByPath("ChestWindow/Window/CloseButton/Close"));
        Host.Run(1f);
        Hold(-200, 0, (Dog.transform.position.x - 0.2f) / Dog.moveSpeed);
    }

    /// <summary>Runs the dog along the surface until it stands over the column of world x, then lets go.</summary>
    protected static void RunTo(float x)
    {
        float direction = Mathf.Sign(x - Dog.transform.position.x);
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(200 * direction, 0));
        for (int i = 0; i < 3000 && (x - Dog.transform.position.x) * direction > 0.3f; i++) Host.Frame();
        Host.DragRelease();
        Host.Run(1f);
    }

    /// <summary>A tap on the screen over the world point (over the dog, it opens the inventory ring).</summary>
    protected static void Tap(Vector3 world)
    {
        Host.Click(Host.FindByPath("TouchBehaviour"), Camera.main.WorldToScreenPoint(world));
        Host.Run(0.5f);
    }

    /// <summary>The app loses focus (once an autosave under way has finished, which a pause would skip): the game saves, and its commit thread finishes.</summary>
    protected static void PauseAndSave()
    {
        for (int i = 0; i < 300 && Singleton<DBController>.Instance.autoSavingNow; i++) Host.Frame();
        Host.ApplicationPause(true);
        Assert.True(System.Threading.SpinWait.SpinUntil(() => !SQLiteController.Commiting, 5000));
    }
}

public class StartTests : GameTest
{
    [Fact]
    public void BootShowsTheMenuAndPlayLoadsTheSavedLocation()
    {
        Scenes.Start();
        Assert.True(Handheld.ActivityIndicatorShown);
        Host.Run(3f);
        Assert.Contains("_Begin", Host.LoadedScenes);
        Assert.Null(GameObject.Find("FirstSceneGameLoader"));
        Assert.False(Handheld.ActivityIndicatorShown);
        Assert.Contains("MainMenu/Buttons/Play: [button]", Scenes.Screen());

        PlayerPrefs.SetString("SkipTutorial", "true");
        Host.Click(Host.FindByPath("Play"));
        Host.Run(2f);
        Assert.Equal(0, LevelController.currentLevel);
        Assert.Equal(new[] { "Loading" }, Host.LoadedScenes);
        for (int i = 0; i < 300 && LoadingScreen.IS_LOADING_NOW; i++) Host.Frame();
        Assert.Equal("Idle", Dog.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().AnimationName);
    }
}
