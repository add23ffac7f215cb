/*
 * Drives grandma on location 1 and her daily task chain through the game host. The dog is run to
 * her board near x 34 and to the task hole near x 30; the task location (level 20) is entered
 * through the hole and left by dying. The task controller is fetched again after every load, and
 * its state is read back from it. Between runs, the saved task record (param 5500, level 1) is
 * edited straight in the SQLite file to stand for a day passing.
 */
using System;
using Mono.Data.Sqlite;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class TaskLocationTests : GameTest
{
    [Fact]
    public void GrandmaTalksWhenTheDogComesIdlesWhenItLeavesAndJumpsWhileAnAchievementsAwardWaits()
    {
        PlayOnLocation1();
        var grandma = GrandmaCharacterController.Instance;
        RunTo(34);
        // RunTo stops within 0.3 of x 34, close enough for her to start talking.
        Assert.Equal("Talk", grandma.anim.AnimationName);
        Host.Run(2f);
        // Talk lasts only a while; two seconds on she is idle though the dog still stands there.
        Assert.Equal("Idle", grandma.anim.AnimationName);
        // Asleep beside her and woken, the dog hears her again.
        EnergyController.Instance.SetEnergy(0.5f, true);
        // With energy at 0.5, this short step puts the dog to sleep, as the next assertion checks.
        Hold(200, 0, 0.3f);
        Assert.True(SleepController.Instance.IsSleeping);
        Host.Click(Host.FindByPath("SleepScreen/FreeEnergy/FreeEnergy"));
        // The wake-up alone makes her talk again; the dog has not moved away and back.
        Assert.Equal("Talk", grandma.anim.AnimationName);
        // The dog leaves before the progress is reported, so coming back counts as a new arrival.
        RunTo(30);
        // Ten DIG_CELL progress sent through the event leaves an achievement award waiting, which
        // turns her greeting into Jump.
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.DIG_CELL, 10);
        Host.Run(0.5f);
        RunTo(34);
        Assert.Equal("Jump", grandma.anim.AnimationName);
        Host.Run(2f);
        // Unlike Talk, Jump goes on for as long as the award waits.
        Assert.Equal("Jump", grandma.anim.AnimationName);
        RunTo(30);
        Assert.Equal("Idle", grandma.anim.AnimationName);
        // Empty, not just debug lines: nothing at all may be logged here.
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GrandmasDailyTaskIsDoneAwardedAndTheNextDaysTaskUnlocksAfterARestart()
    {
        PlayOnLocation1();
        var tasks = Singleton<TaskLocationController>.Instance;
        var grandma = GrandmaCharacterController.Instance.gameObject;
        // A fresh save starts with the task untaken, and grandma and the available sticker are
        // shown.
        Assert.Equal(TaskLocationState.NOT_STARTED, tasks.GetStateOfCurrentTask());
        Assert.True(grandma.activeSelf && tasks.stickerAvailable.activeSelf);

        // Grandma's board gives the task; the hole left of it leads to the task location, her ring buried below its start.
        RunTo(34);
        Host.Click(Host.FindByPath("Game/AchievementsBoard/WorldButton(Clone)"));
        Assert.Equal(TaskLocationState.STARTED, tasks.GetStateOfCurrentTask());
        // Grandma hides once the task is taken.
        Assert.False(grandma.activeSelf);
        RunTo(30);
        Host.Click(Host.FindByPath("Game/TaskHole/WorldButton(Clone)"));
        // The wait covers both the level change and the loading flag; the main level stays 1
        // inside the task location.
        for (int i = 0; i < 1200 && (LevelController.currentLevel != 20 || LoadingScreen.IS_LOADING_NOW); i++) Host.Frame();
        Assert.Equal(1, LevelController.currentMainLevel);
        tasks = Singleton<TaskLocationController>.Instance;
        // One second of digging down reaches the ring; the extra two seconds let the pickup
        // finish.
        Hold(0, -200, 1f);
        Host.Run(2f);
        Assert.Equal(TaskLocationState.WAIT_AWARD, tasks.GetStateOfCurrentTask());
        Assert.True(tasks.stickerCompleted.activeSelf);

        // Death is the way out of the task location: back at location 1's kennel, grandma waits with the award.
        HealthController.Instance.AddHealth(-200);
        for (int i = 0; i < 1200 && (LevelController.currentLevel != 1 || LoadingScreen.IS_LOADING_NOW); i++) Host.Frame();
        Host.Click(Host.FindByPath("KennelStickers/Revive/Revive"));
        tasks = Singleton<TaskLocationController>.Instance;
        Assert.True(GrandmaCharacterController.Instance.gameObject.activeSelf);
        RunTo(34);
        Host.Click(Host.FindByPath("Game/AchievementsBoard/WorldButton(Clone)"));
        Assert.True(tasks.windowAward.gameObject.activeSelf);
        // The money is read before the award so that only the award's 50 is checked.
        int money = MoneyController.Instance.Money;
        Host.Click(Host.FindByPath("QuestAwardWindow/Window/Take"));
        Assert.Equal(money + 50, MoneyController.Instance.Money);
        // Day 1's task waits for tomorrow.
        Assert.Equal(TaskLocationState.WAIT_AVAILABLE, tasks.GetStateOfCurrentTask());
        Assert.False(GrandmaCharacterController.Instance.gameObject.activeSelf);
        Assert.Empty(Host.Errors);

        // The save is committed before the record is read from the database.
        PauseAndSave();
        // The record keeps the state in IntValue, the task's day as the string "1" and the
        // first-run date in DateTimeValue.
        var saved = Singleton<DBController>.Instance.GetParamData(5500, 1);
        Assert.Equal((int)TaskLocationState.WAIT_AVAILABLE, saved.IntValue);
        Assert.Equal("1", saved.StringValue);
        // The engine is stopped before the database file is opened directly.
        Host.Reset();
        // A day passes: the saved first-run date moves one day back.
        using (var con = new SqliteConnection("URI=file:" + Path.Combine(Application.persistentDataPath, "DB.s3db")))
        {
            con.Open();
            var cmd = con.CreateCommand();
            cmd.CommandText = "UPDATE DBParametrData SET DateTimeValue = @d WHERE ParamID = 5500 AND level = 1";
            var date = cmd.CreateParameter();
            date.ParameterName = "@d";
            // The date is written back as invariant "yyyy-MM-dd HH:mm:ss" text, one day earlier
            // than saved.
            date.Value = saved.DateTimeValue.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            cmd.Parameters.Add(date);
            // Exactly one row changed shows the record exists once for that param and level.
            Assert.Equal(1, cmd.ExecuteNonQuery());
        }

        PlayOnLocation1();
        tasks = Singleton<TaskLocationController>.Instance;
        // After the moved date, WAIT_AVAILABLE is read as a new day's NOT_STARTED, and the money
        // is kept from the save.
        Assert.Equal(TaskLocationState.NOT_STARTED, tasks.GetStateOfCurrentTask());
        Assert.True(GrandmaCharacterController.Instance.gameObject.activeSelf);
        Assert.Equal(money + 50, MoneyController.Instance.Money);

        // Day 1 is the last task: once awarded, the chain ends instead of offering it again.
        tasks.ShowTask();
        // These calls stand in for the board, the ring and the second visit walked through above.
        tasks.OnGetTaskItem();
        tasks.ShowTask();
        tasks.windowAward.TakeAward();
        Assert.Equal(money + 100, MoneyController.Instance.Money);
        Assert.Equal(TaskLocationState.COMPLETED, tasks.GetStateOfCurrentTask());
        Assert.False(GrandmaCharacterController.Instance.gameObject.activeSelf);
        PauseAndSave();
        // The day stays "1" after the chain ends.
        Assert.Equal("1", Singleton<DBController>.Instance.GetParamData(5500, 1).StringValue);
        Assert.Empty(Host.Errors);
    }
}
