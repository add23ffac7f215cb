/*
 * Tests the game's save: the first start's database, the autosave, resuming after a pause, wiping
 * the save from the menu or the pause panel, and the start position when a saved coordinate is
 * missing. The longest test drives SQLiteController directly, holding the database with a second
 * connection to show that a commit runs on its own thread, that the next transaction can begin
 * while it runs, and that a commit failing on a locked database keeps its writes for the next one.
 * The last test saves fractional values under a culture whose decimal separator is a comma. The
 * game-driving tests restart through PauseAndSave with NewProcess, or through Host.Reset.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using factoryFramework.database;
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
        // One block row is saved per map cell: 52 × 30 = 1560 rows for location 0, which is the
        // map's width times height.
        Assert.Equal(52 * 30, db.GetObjects<DBDataUBlock>(0).Count);
        Assert.Equal(MapController.MAP_WIDTH * MapController.MAP_HEIGTH, db.GetObjects<DBDataUBlock>(0).Count);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AutosaveWritesEveryTenSeconds()
    {
        StartAndPlay();
        MoneyController.Instance.AddMoney(40);
        // Twelve seconds pass one ten-second autosave; the commit then runs on its own thread, so
        // the test waits up to five seconds for it before reading parameter 200, which holds the
        // money.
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
        // The dog is moved 3 units right so the resumed position can only come from the save; the
        // check compares to 2 decimal places.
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
        // The menu is opened instead of the game, and the save from the last run is still there
        // until the tutorial button is clicked.
        Scenes.Start();
        Host.Run(3f);
        Assert.NotNull(Singleton<DBController>.Instance.GetParamData(SaveController.MAP_GENERATED));
        Host.Click(Host.FindByPath("MainMenu/Buttons/Tutorial"));
        // The click wipes the map flag, the block rows and the tutorial skip key before the next
        // frame is run.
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
        // Clearing from the pause panel asks the host to quit; after the reset a new start finds
        // no map and no money parameter.
        PausePanel.Instance.ClearDB();
        Assert.True(Host.QuitRequested);
        Host.Reset();
        Assert.False(PlayerPrefs.HasKey("SkipTutorial"));
        Scenes.Start();
        Host.Run(3f);
        Assert.Null(Singleton<DBController>.Instance.GetParamData(SaveController.MAP_GENERATED));
        Assert.Null(Singleton<DBController>.Instance.GetParamData(200));
    }

    [Fact]
    public void TheCommitThreadIsDoneBeforeTheNextUseAndAFailedCommitKeepsItsWritesForTheNext()
    {
        var sql = new GameObject().AddComponent<SQLiteController>();
        sql.Init();
        string file = Path.Combine(Application.persistentDataPath, SQLiteController.DB_NAME);
        // The game's connection waits a second, not thirty, for a database that another reader holds.
        SQLiteController.dbcon.Close();
        SQLiteController.dbcon = new SqliteConnection("URI=file:" + file + ";Default Timeout=1");
        // A second connection to the same file plays the reader whose open transaction blocks the
        // game's commits.
        var reader = new SqliteConnection("URI=file:" + file);
        reader.Open();
        void Read(string text)
        {
            using (var cmd = reader.CreateCommand()) { cmd.CommandText = text; cmd.ExecuteNonQuery(); }
        }
        bool Saved(int param)
        {
            using (var cmd = reader.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM DBParametrData WHERE ParamID = " + param;
                return System.Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }

        // A save commits on its thread while the reader holds the database for half a second; the next save's
        // transaction begins meanwhile, and what it writes waits for its own commit.
        sql.BeginTransaction();
        Assert.True(sql.AddObject<DBParametrData>(new DBParametrData(7001)));
        // BEGIN followed by a SELECT leaves the reader holding a read lock, which a commit has to
        // wait out.
        Read("BEGIN; SELECT COUNT(*) FROM DBParametrData");
        sql.CommitTransaction(false);
        // The reader lets go after half a second, inside the one-second wait, so the first commit
        // succeeds late.
        var release = Task.Run(() => { Thread.Sleep(500); Read("ROLLBACK"); });
        sql.BeginTransaction();
        // The second transaction begins while the first commit may still be pending, and its row
        // is not saved until it is committed itself.
        Assert.True(sql.AddObject<DBParametrData>(new DBParametrData(7002)));
        release.Wait();
        Assert.True(SpinWait.SpinUntil(() => !SQLiteController.Commiting, 5000));
        Assert.True(Saved(7001));
        Assert.False(Saved(7002));
        sql.CommitTransaction(false);
        Assert.True(SpinWait.SpinUntil(() => !SQLiteController.Commiting, 5000));
        Assert.True(Saved(7002));

        // The reader holds the database past the wait: the commit fails, is logged, and the next commit writes it.
        sql.BeginTransaction();
        Assert.True(sql.AddObject<DBParametrData>(new DBParametrData(7003)));
        Read("BEGIN; SELECT COUNT(*) FROM DBParametrData");
        // This time the reader keeps its lock past the one-second wait, so the commit fails and a
        // message containing "locked" is logged.
        sql.CommitTransaction(false);
        Assert.True(SpinWait.SpinUntil(() => !SQLiteController.Commiting, 5000));
        Read("ROLLBACK");
        Assert.Contains(Host.Errors, error => error.Contains("locked"));
        // An empty transaction is enough: its commit writes row 7003, kept from the failed commit.
        sql.BeginTransaction();
        sql.CommitTransaction(false);
        Assert.True(SpinWait.SpinUntil(() => !SQLiteController.Commiting, 5000));
        Assert.True(Saved(7003));
        reader.Close();
    }

    [Fact]
    public void ASavedXWithoutItsYPutsTheDogAtTheLocationsStart()
    {
        StartAndPlay();
        PauseAndSave();
        var db = Singleton<DBController>.Instance;
        // The saved x of the current location, parameter 1000, is deleted; Init then puts the dog
        // at the location's start position, both x and y.
        db.DeleteObject(db.GetParamData(1000, LevelController.currentLevel));
        PlayerController.Instance.transform.position += new Vector3(3f, 0f, 0f);
        PlayerController.Instance.Init();
        Vector3 start = LevelController.currentLevelData.startPosition;
        Assert.Equal(start.x, PlayerController.Instance.transform.position.x);
        Assert.Equal(start.y, PlayerController.Instance.transform.position.y);
    }

    [Fact]
    public void FractionalValuesAreInsertedAndUpdatedUnderACommaDecimalCulture()
    {
        // The test's culture is saved here and put back in finally, so a failing check cannot
        // leave the comma culture in place.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // With a comma as decimal separator, 1.5 formats as "1,5", so a value written into SQL
            // text through the current culture would be read wrongly.
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            var sql = new GameObject().AddComponent<SQLiteController>();
            sql.Init();
            // Each object is added twice, an insert and then an update of the same row; the stored
            // value is then read back by OID and compared with the original.
            void Check<T>(T data, Func<T, float> value) where T : DBDataAbstract
            {
                Assert.True(sql.AddObject<T>(data), typeof(T).Name);
                Assert.True(sql.AddObject<T>(data), typeof(T).Name);
                Assert.Equal(value(data), value(sql.GetObjects<T>(0).Single(saved => saved.OID == data.OID)));
            }
            // All the values are exactly representable binary fractions, so comparing for equality
            // is exact: a stone's 1.5 + -2.25 is -0.75.
            Check(new DBAchievementData { achievementGuid = "a", progress = 0.5f }, data => data.progress);
            Check(new DBDataStone { PositionX = 1.5f, PositionY = -2.25f, Sprite = "s" }, data => data.PositionX + data.PositionY);
            Check(new DBDataTunnel { positionX = 1.5f, positionY = -2.25f }, data => data.positionX + data.positionY);
            Check(new DBDataEnemy { PositionX = 1.5f, PositionY = -2.25f, StartPositionX = 0.5f, StartPositionY = 0.75f, FloatValue = 0.125f }, data => data.PositionX + data.PositionY + data.StartPositionX + data.StartPositionY + data.FloatValue);
            Check(new DBDataUseableItem { PositionX = 1.5f, PositionY = -2.25f, Guid = "g" }, data => data.PositionX + data.PositionY);
            Check(new DBDataBox { PositionX = 1.5f, PositionY = -2.25f, Guid = "g" }, data => data.PositionX + data.PositionY);
            Check(new DBDataSpike { positionX = 1.5f, positionY = -2.25f }, data => data.positionX + data.positionY);
            Check(new DBDataThicket { positionX = 1.5f, positionY = -2.25f }, data => data.positionX + data.positionY);
            Check(new DBDateItem { PositionX = 1.5f, PositionY = -2.25f, Guid = "g" }, data => data.PositionX + data.PositionY);
            Check(new DBDataKey { PositionX = 1.5f, PositionY = -2.25f, Guid = "g" }, data => data.PositionX + data.PositionY);
            Check(new DBParametrData(7000) { FloatValue = 1.5f }, data => data.FloatValue);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
