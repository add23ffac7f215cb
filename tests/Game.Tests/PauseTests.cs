using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pause button over the HUD and the pause panel; the developers' aids of a development build.</summary>
public class PauseTests : GameTest
{
    [Fact]
    public void ThePauseButtonStopsTheGameUnderThePanelWhoseButtonsAndInfoPageWorkTheUnpauseButtonResumesAndTheJumpReloadsTheLocation()
    {
        StartAndPlay();
        var enemy = Object.FindObjectsOfType<LineEnemyBehaviour>().Single();
        Host.Click(Host.FindByPath("PauseButtons/Pause/Pause"));
        Host.Run(1f);
        Assert.Equal(0, Time.timeScale);
        Assert.True(PausePanel.Instance.pauseGO.activeSelf);
        Assert.True(Host.FindByPath("PauseButtons/Unpause").activeSelf);
        Assert.False(Host.FindByPath("PauseButtons/Pause").activeSelf);
        float x = enemy.transform.position.x;
        Host.Run(1f);
        Assert.Equal(x, enemy.transform.position.x);
        Host.Click(Host.FindByPath("Game/PausePanel/pauseGO/Sound"));
        Assert.True(SoundsController.instance.isMuted);
        // The info page, whose site button opens the studio's site; back from it, the unpause button still gives way.
        Host.Click(Host.FindByPath("Game/PausePanel/pauseGO/Info"));
        Host.Run(1f);
        Assert.True(PausePanel.Instance.infoGo.activeSelf);
        Host.Click(Host.FindByPath("Game/PausePanel/visiteSiteButton"));
        Assert.Equal("http://www.gamestudio.example", Application.OpenedUrls.Last());
        Host.Click(Host.FindByPath("Game/PausePanel/infoGo/Back"));
        Host.Run(1f);
        Assert.False(PausePanel.Instance.infoGo.activeSelf || PausePanel.Instance.visiteSiteButton.activeSelf);

        Host.Click(Host.FindByPath("PauseButtons/Unpause/Unpause"));
        Host.Run(1f);
        Assert.Equal(1, Time.timeScale);
        Assert.False(PausePanel.Instance.pauseGO.activeSelf);
        Assert.True(Host.FindByPath("PauseButtons/Pause").activeSelf);
        Assert.NotEqual(x, enemy.transform.position.x);

        // Paused again, a drag anywhere resumes the game and runs the dog; the pause button is back.
        Host.Click(Host.FindByPath("PauseButtons/Pause/Pause"));
        Host.Run(1f);
        float dogX = Dog.transform.position.x;
        Host.DragBegin(Host.FindByPath("Game/PausePanel/touch"), new Vector2(200, 0));
        Host.Run(0.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.False(PausePanel.Instance.pauseGO.activeSelf);
        Assert.True(Dog.transform.position.x > dogX + 0.5f);
        Host.DragRelease();
        Host.Run(0.5f);
        Assert.True(Host.FindByPath("PauseButtons/Pause").activeSelf);
        Assert.False(Host.FindByPath("Game/PausePanel/touch").activeSelf);

        // The developers' jump to location 0 loads it again, and the game runs on.
        Host.Click(Host.FindByPath("PauseButtons/Pause/Pause"));
        Host.Run(1f);
        Host.Click(Host.FindByPath("Game/PausePanel/pauseGO/FirstLocation"));
        Host.Run(8f);
        Assert.False(LoadingScreen.IS_LOADING_NOW);
        Assert.Equal(0, LevelController.currentLevel);
        Assert.Equal(1, Time.timeScale);
        Assert.NotSame(enemy, Object.FindObjectsOfType<LineEnemyBehaviour>().Single());
        AssertOnlyDebugLines();
    }

    [Fact]
    public void ADevelopmentBuildShowsTheFrameRateARowForEachMessageLoggedAndATaskJumpThatWaitsForTheTask()
    {
        StartAndPlay();
        Assert.False(Host.FindByPath("DevCanvas").activeSelf);

        System.Environment.SetEnvironmentVariable("DEVELOPMENT_BUILD", "1");
        NewProcess();
        StartAndPlay();
        Host.Run(1f);
        Assert.Matches("^[0-9]+ FPS$", Text("DevCanvas/Fps"));
        Debug.LogWarning("Dug too deep");
        Debug.LogWarning("Dug too deep");
        Host.Run(0.5f);
        Assert.Equal("x2  Warning", Text("DevCanvas/DebugPanel/Rows/Dug too deep/Value"));
        DebugPanel.Instance.categories[LogType.Warning] = false;
        Host.Run(0.5f);
        Assert.Null(GameObject.Find("Dug too deep"));

        // No task under way: the jump to the task location stays put.
        Host.Click(Host.FindByPath("DevCanvas/TestButtons/TaskLocation"));
        Host.Run(2f);
        Assert.Equal(0, LevelController.currentLevel);
        Assert.False(LoadingScreen.IS_LOADING_NOW);
    }
}
