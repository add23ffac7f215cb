using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The social prompts: the rate prompt's sticker after ten minutes of play, its window, the share queue, the analytics' events.</summary>
public class SocialTests : GameTest
{
    /// <summary>A player who played once and left the game three seconds short of the ten minutes (as a pause saves them).</summary>
    private static void StartThreeSecondsShortOfTheRatePrompt()
    {
        PlayerPrefs.SetInt("GameRun", 0);
        PlayerPrefs.SetFloat("tenMinutes", 0.25f);
        StartAndPlay();
        Assert.False(Host.FindByPath("SocialSticker").activeSelf);
        Host.Run(15f);
        Host.Click(Host.FindByPath("SocialSticker"));
        Host.Run(1f);
        Assert.True(Host.FindByPath("SocialWindow/Window/Good").activeInHierarchy);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void AfterTenMinutesTheStickerOpensTheRatePromptWhoseGoodMarkAsksTheStoreForAReviewAndLeavesTheShareNext()
    {
        StartThreeSecondsShortOfTheRatePrompt();
        Assert.False(Host.FindByPath("HUD/GameServices/Achievements").activeSelf);
        Host.Click(Host.FindByPath("SocialWindow/Window/Good"));
        Host.Run(2f);
        Assert.NotNull(NPBinding.Utility.RateMyApp.Prompt);
        var mark = AppMetrica.Instance.ReportedEvents.Last();
        Assert.Equal("MARK", mark.Name);
        Assert.Equal(true, mark.Parameters["GOOD"]);
        Assert.Equal("3", PlayerPrefs.GetString("SocialQueue"));
        Assert.False(Host.FindByPath("SocialSticker").activeSelf || Host.FindByPath("SocialWindow/Window").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.Errors);

        // The next run finds the share at the head of the queue: it is dropped, and the share's award (a wear) is given.
        NewProcess();
        StartAndPlay();
        Assert.Equal("", PlayerPrefs.GetString("SocialQueue"));
        Assert.True(Singleton<WearController>.Instance.IsShareWearSolded());
    }

    [Fact]
    public void NoPromptOnTheFirstRunThenTheTimerIsKeptOverAPauseAndABadMarkPutsThePromptAtTheBackOfTheQueue()
    {
        StartAndPlay();
        PauseAndSave();
        Assert.False(PlayerPrefs.HasKey("tenMinutes"));
        Application.Quit();
        NewProcess();
        StartAndPlay();
        Host.Run(2f);
        Host.ApplicationPause(true);
        Assert.InRange(PlayerPrefs.GetFloat("tenMinutes"), 9.8f, 10f);

        NewProcess();
        StartThreeSecondsShortOfTheRatePrompt();
        Host.Click(Host.FindByPath("SocialWindow/Window/Bad"));
        Host.Run(2f);
        Assert.Equal("32", PlayerPrefs.GetString("SocialQueue"));
        Assert.False(Host.FindByPath("SocialSticker").activeSelf || Host.FindByPath("SocialWindow/Window").activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ABlankAtTheHeadOfTheQueueSkipsTheRunAndKeepsTheShareWithoutItsAward()
    {
        PlayerPrefs.SetInt("GameRun", 1);
        PlayerPrefs.SetString("SocialQueue", " 23");
        StartAndPlay();
        Assert.False(Singleton<WearController>.Instance.IsShareWearSolded());
        Assert.False(Host.FindByPath("SocialSticker").activeSelf);
        Assert.Empty(Host.Errors);
    }
}
