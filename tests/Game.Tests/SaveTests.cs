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
        Assert.Equal(52 * 90, db.GetObjects<DBDataUBlock>(0).Count);
        Assert.Equal(MapController.MAP_WIDTH * MapController.MAP_HEIGTH, db.GetObjects<DBDataUBlock>(0).Count);
    }
}
