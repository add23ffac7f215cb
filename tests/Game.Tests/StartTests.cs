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
    public void BootLoadsTheMenuSceneAndRemovesTheLoader()
    {
        Scenes.Start();
        Assert.True(Handheld.ActivityIndicatorShown);
        Host.Run(0.5f);
        Assert.Contains("_Begin", Host.LoadedScenes);
        Assert.Null(GameObject.Find("FirstSceneGameLoader"));
        Assert.False(Handheld.ActivityIndicatorShown);
        Assert.Empty(Host.Errors);
    }
}
