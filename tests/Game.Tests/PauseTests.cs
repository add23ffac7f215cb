using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pause button over the HUD and the pause panel.</summary>
public class PauseTests : GameTest
{
    [Fact]
    public void ThePauseButtonStopsTheGameUnderThePanelWhoseButtonsWorkTheUnpauseButtonResumesAndTheJumpReloadsTheLocation()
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

        Host.Click(Host.FindByPath("PauseButtons/Unpause/Unpause"));
        Host.Run(1f);
        Assert.Equal(1, Time.timeScale);
        Assert.False(PausePanel.Instance.pauseGO.activeSelf);
        Assert.True(Host.FindByPath("PauseButtons/Pause").activeSelf);
        Assert.NotEqual(x, enemy.transform.position.x);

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
}
