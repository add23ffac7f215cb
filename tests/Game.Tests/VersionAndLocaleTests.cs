/*
 * Two xUnit tests drive the game through GameTest's StartAndPlay, PauseAndSave and Host.Reset,
 * each changing a process-wide setting and restoring it in finally. One checks that a raised app
 * version is stored and queues a social entry; the other checks that a float position survives
 * save and reload under German formatting.
 */
using System.Globalization;
using System.Threading;
using UnityEngine;
using Xunit;

public class VersionAndLocaleTests : GameTest
{

    [Fact]
    public void AHigherVersionIsRecordedAndStartsTheNewVersionHandling()
    {
        string shipped = Application.version;
        try
        {
            Application.version = "1.3.0";
            StartAndPlay();
            Assert.Equal("1.3.0", Singleton<DBController>.Instance.GetParamData(SaveController.CUR_VERSION, 0).StringValue);
            SocialWindowsController.instance.WindowSuccess();
            // Before any upgrade, the queue must hold no "2" entry.
            Assert.DoesNotContain("2", PlayerPrefs.GetString("SocialQueue"));

            // Relaunching makes the stored "1.3.0" the previous version.
            Host.Reset();
            Application.version = "1.4.0";
            StartAndPlay();
            Assert.Equal("1.4.0", Singleton<DBController>.Instance.GetParamData(SaveController.CUR_VERSION, 0).StringValue);
            // The assertions expect "1.3.0" and "1.4.0" to read as 130 and 140.
            Assert.Equal(130, DBController.PRE_VERSION);
            Assert.Equal(140, DBController.CUR_VERSION);
            Assert.StartsWith("2", PlayerPrefs.GetString("SocialQueue"));
        }
        finally
        {
            Application.version = shipped;
        }
    }

    [Fact]
    public void AFractionalPositionSavesAndLoadsUnderACommaDecimalCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // de-DE writes 3.25 as "3,25".
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            StartAndPlay();
            // A fractional offset shows any comma/point mismatch in the saved value.
            float x = PlayerController.Instance.transform.position.x + 3.25f;
            PlayerController.Instance.transform.position = new Vector3(x, PlayerController.Instance.transform.position.y, 0f);
            PauseAndSave();

            Host.Reset();
            StartAndPlay();
            // The dog snaps to a whole cell once it stands again, so the loaded value is read where Init read it.
            Assert.Equal(x, Singleton<DBController>.Instance.GetParamData(900, LevelController.currentLevel)?.FloatValue);
        }
        finally
        {
            // Restoring the culture keeps it from leaking into later tests.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
