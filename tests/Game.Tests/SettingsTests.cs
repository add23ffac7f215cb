using UnityEngine;
using Xunit;

/// <summary>The main menu's settings sticker: its buttons turn the sound and the music off and on, kept across runs.</summary>
public class SettingsTests : GameTest
{
    /// <summary>The game starts and shows the menu with its buttons.</summary>
    private static SoundsController StartToTheMenu()
    {
        Scenes.Start();
        Host.Run(3f);
        return SoundsController.instance;
    }

    [Fact]
    public void SoundAndMusicTurnedOffOnTheStickerStayOffInTheNextRunWhereOneClickTurnsTheMusicBackOn()
    {
        var sounds = StartToTheMenu();
        Assert.True(sounds.mainMenuSource.isPlaying);
        Host.Click(Host.FindByPath("Settings"));
        Host.Click(Host.FindByPath("Sound"));
        Host.Click(Host.FindByPath("Music"));
        Assert.True(sounds.sourceRun.mute && sounds.ambOnGroundSource.mute && sounds.mainMenuSource.mute && sounds.loaderSource.mute);
        Application.Quit();

        NewProcess();
        sounds = StartToTheMenu();
        Assert.True(sounds.sourceRun.mute && sounds.ambOnGroundSource.mute && sounds.mainMenuSource.mute && sounds.loaderSource.mute);
        Assert.True(Host.FindByPath("SoundOff").activeSelf && Host.FindByPath("MusicOff").activeSelf);
        Host.Click(Host.FindByPath("Music"));
        Assert.False(sounds.mainMenuSource.mute || sounds.loaderSource.mute || Host.FindByPath("MusicOff").activeSelf);
        Assert.True(sounds.sourceRun.mute && Host.FindByPath("SoundOff").activeSelf);
        Assert.Empty(Host.Errors);
    }
}
