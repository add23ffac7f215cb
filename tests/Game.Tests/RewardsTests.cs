using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Collections, achievements, the daily bonus, the roll wheel and the portal.</summary>
public class RewardsTests : GameTest
{
    /// <summary>The game quits; the saved date of the given parameter is moved the given days back; the game starts again.</summary>
    private static void DaysLater(WorldEntityType parameter, int days)
    {
        PauseAndSave();
        var db = Singleton<DBController>.Instance;
        var record = db.GetParamData((int)parameter, 0);
        record.DateTimeValue = record.DateTimeValue.AddDays(-days);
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
        RunTo(chest.transform.position.x);
        Host.Click(Host.FindByPath("Game/DailyChest/WorldButton(Clone)"));
        Host.Run(1.5f);
        Assert.Equal(DonatType.BONUS, DonatPopup.Instance.currentMode);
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
        NewProcess();
        StartAndPlay();
        Assert.False(Host.FindByPath("HUD/DailyBonus").activeSelf);
        // The next day the streak has grown, and so has the reward.
        DaysLater(WorldEntityType.DailyBonusDate, 1);
        Assert.True(Host.FindByPath("HUD/DailyBonus").activeSelf);
        Assert.Equal(1, DailyBonusController.instance.GetDayCombo());
        DailyBonusController.instance.CheckAndMaybeGenerateBonus();
        Assert.Equal("FoodPotion", DailyBonusController.instance.GetItem().name);
        // Two days later, a day missed: the streak starts over.
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        DaysLater(WorldEntityType.DailyBonusDate, 2);
        Assert.Equal(0, DailyBonusController.instance.GetDayCombo());
        Assert.Empty(Host.Errors);
    }

    private static AchievementStage Stage(string achievement)
    {
        return AchievementsController.instance.GetStages().Single(stage => stage.achievementData.name == achievement);
    }

    [Fact]
    public void AnAchievementCountsDugCellsItsCompletedStageKeepsOverAReloadAndItsAwardTakenFromTheWindowBeginsTheNextStage()
    {
        StartAndPlay();
        Hold(0, -200, 10f);
        Assert.Equal(AchievementStageStatus.COMPLETED, Stage("Digger").status);
        Assert.Equal(AchievementStageStatus.RUNNING, Stage("Buyer").status);
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Equal(AchievementStageStatus.COMPLETED, Stage("Digger").status);

        AchievementWindow.Instance.Open();
        Host.Run(2f);
        const string panel = "AchievementWindow/Window/Scroll/content/AchievementPanel(Clone)[0]/";
        Assert.Equal("10/10", Text(panel + "progressText"));
        int gold = MoneyController.Instance.Money;
        Host.Click(Host.FindByPath(panel + "Take"));
        Host.Run(1f);
        Assert.Equal(gold + 50, MoneyController.Instance.Money);
        Assert.Equal("0/100", Text(panel + "progressText"));
        Assert.Equal(AchievementStageStatus.RUNNING, Stage("Digger").status);
        Assert.Empty(Host.Errors);
    }
}
