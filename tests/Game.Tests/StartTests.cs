using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests : IDisposable
{
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public StartTests()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Host.Reset();
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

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

        Host.RegisterScene("Loading", () => new GameObject("Loading"));
        PlayerPrefs.SetString("SkipTutorial", "true");
        Host.Click(Host.FindByPath("Play"));
        Host.Run(2f);
        Assert.Equal(0, LevelController.currentLevel);
        Assert.Equal(new[] { "Loading" }, Host.LoadedScenes);
        Assert.Empty(Host.Errors);
    }
}
