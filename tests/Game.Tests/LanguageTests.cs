using UnityEngine;
using Xunit;

/// <summary>The game's language: picked on the menu's flags or the pause panel's dropdown, the texts change, and the choice is kept.</summary>
public class LanguageTests : GameTest
{
    private const string Subtitles = "Comics/StartComics(Clone)/Subtitles";
    private const string Dropdown = "Game/PausePanel/pauseGO/Language/";

    [Fact]
    public void AFlagOnTheMenuTurnsTheTextsRussianKeptInTheNextRunWhereTheDropdownTurnsThemEnglishAgain()
    {
        Scenes.Start();
        Host.Run(3f);
        Host.Click(Host.FindByPath("Settings"));
        Host.Click(Host.FindByPath("Russian"));
        Host.Click(Host.FindByPath("SkipTutorial"));
        Host.Click(Host.FindByPath("Play"));
        Host.Run(6f);
        Assert.Equal("Каждое утро пёс и его хозяин играют в мяч.", Text(Subtitles));
        Application.Quit();

        // The next run: the first start's comic, not seen to its end, comes again, still in Russian.
        NewProcess();
        StartAndPlay(false);
        Host.Run(1f);
        Assert.Equal("Каждое утро пёс и его хозяин играют в мяч.", Text(Subtitles));
        Host.Click(Host.FindByPath("Comics/StartComics(Clone)/Skip/Skip"));
        Host.Run(1f);
        // The dropdown shows Russian as the current language; English, the first in its list, is a change all the same.
        Host.Click(Host.FindByPath("PauseButtons/Pause/Pause"));
        Host.Run(1f);
        Host.Click(Host.FindByPath("LanguageButton"));
        Host.Frame();
        Assert.Equal("Русский", Text(Dropdown + "settedLanguageText"));
        Assert.True(Host.FindByPath(Dropdown + "Dropdown List/Item 1: Русский/Selected").activeSelf);
        Assert.False(Host.FindByPath(Dropdown + "Dropdown List/Item 0: English/Selected").activeSelf);
        Host.Click(Host.FindByPath(Dropdown + "Dropdown List/Item 0: English"));
        Assert.Equal("English", Text(Dropdown + "settedLanguageText"));
        Host.Click(Host.FindByPath("PauseButtons/Unpause/Unpause"));
        Host.Run(1f);
        RunToShop();
        Host.Click(Host.FindByPath("Game/Shop/WorldButton(Clone)"));
        Host.Run(1f);
        Assert.Equal("Potions", NewShopController.Instance.container.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal("en", PlayerPrefs.GetString("Language"));
        AssertOnlyDebugLines();
    }
}
