using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void FirstStartMakesANewLocationAndSavesItInFull()
    {
        StartAndPlay();
        Assert.False(LoadingScreen.IS_LOADING_NOW);
        Assert.Equal(0, LevelController.currentLevel);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "DB.s3db")));
        var db = Singleton<DBController>.Instance;
        Assert.NotNull(db.GetParamData(SaveController.MAP_GENERATED));
        Assert.Equal(52 * 30, db.GetObjects<DBDataUBlock>(0).Count);
        Assert.Equal(MapController.MAP_WIDTH * MapController.MAP_HEIGTH, db.GetObjects<DBDataUBlock>(0).Count);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AutosaveWritesEveryTenSeconds()
    {
        StartAndPlay();
        MoneyController.Instance.AddMoney(40);
        Host.Run(12f);
        Assert.True(System.Threading.SpinWait.SpinUntil(() => !SQLiteController.Commiting, 5000));
        Assert.Equal(MoneyController.Instance.Money, Singleton<DBController>.Instance.GetParamData(200).IntValue);
    }

    [Fact]
    public void PauseSavesAndTheNextStartResumesIt()
    {
        StartAndPlay();
        MoneyController.Instance.AddMoney(77);
        int money = MoneyController.Instance.Money;
        float x = PlayerController.Instance.transform.position.x + 3f;
        PlayerController.Instance.transform.position = new Vector3(x, PlayerController.Instance.transform.position.y, 0f);
        PauseAndSave();

        Host.Reset();
        StartAndPlay();
        Assert.Equal(money, MoneyController.Instance.Money);
        Assert.Equal(x, PlayerController.Instance.transform.position.x, 2);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheMenusTutorialStartWipesTheSave()
    {
        StartAndPlay();
        PauseAndSave();
        NewProcess();
        Scenes.Start();
        Host.Run(3f);
        Assert.NotNull(Singleton<DBController>.Instance.GetParamData(SaveController.MAP_GENERATED));
        Host.Click(Host.FindByPath("MainMenu/Buttons/Tutorial"));
        Assert.Null(Singleton<DBController>.Instance.GetParamData(SaveController.MAP_GENERATED));
        Assert.Empty(Singleton<DBController>.Instance.GetObjects<DBDataUBlock>(0));
        Assert.False(PlayerPrefs.HasKey("SkipTutorial"));
        // The tutorial location loads, with every script of the scene reading it from its start.
        Host.Run(2f);
        Assert.Equal(LevelController.TUTORIAL_LEVEL, LevelController.currentLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ClearingTheSaveFromThePausePanelQuitsWithNothingLeft()
    {
        StartAndPlay();
        PauseAndSave();
        PausePanel.Instance.ClearDB();
        Assert.True(Host.QuitRequested);
        Host.Reset();
        Assert.False(PlayerPrefs.HasKey("SkipTutorial"));
        Scenes.Start();
        Host.Run(3f);
        Assert.Null(Singleton<DBController>.Instance.GetParamData(SaveController.MAP_GENERATED));
        Assert.Null(Singleton<DBController>.Instance.GetParamData(200));
    }
}
