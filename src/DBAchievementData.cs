/*
 * Stores one achievement's progress per row: the achievement GUID, the index of its current stage,
 * a float progress value and the stage status enum saved as its integer. Fill reads columns 2 to 5
 * after the base class has read OID and level, and the string properties build matching update and
 * insert fragments.
 */
using UnityEngine;
using factoryFramework.database;
using Mono.Data.Sqlite;
using System.Data;

[System.Serializable]
public class DBAchievementData : DBDataAbstract
{
    public string achievementGuid;
    public int currentStageIndex;
    public float progress;
    public AchievementStageStatus status;

    public DBAchievementData() : base(LevelController.currentLevel) { }

    public override void Fill(SqliteDataReader reader)
    {
        base.Fill(reader);

        achievementGuid = reader.GetString(2);
        currentStageIndex = reader.GetInt32(3);
        progress = reader.GetFloat(4);
        status = (AchievementStageStatus)reader.GetInt32(5);
    }

    public override string ReadyToFillParamsStringQueryPart
    {
        get
        {
            return base.ReadyToFillParamsStringQueryPart + "AchievementGuid = '{1}', CurrentStageIndex = {2}, Progress = {3}, Status = {4}";
        }
    }

    public override string UpdateParamsStringQueryPart
    {
        get
        {
            // The GUID is escaped and quoted, and status is cast to int so the enum is written as
            // a number, such as Status = 2, not as its member name.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, ReadyToFillParamsStringQueryPart, level, EscapeSql(achievementGuid), currentStageIndex, progress, (int)status);
        }
    }

    public override string ParamsListStringQueryPart
    {
        get
        {
            return base.ParamsListStringQueryPart + " AchievementGuid, CurrentStageIndex, Progress, Status";
        }
    }

    public override string ParamsFillListStringQueryPart
    {
        get
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, base.ParamsFillListStringQueryPart + "'{0}', {1}, {2}, {3}", EscapeSql(achievementGuid), currentStageIndex, progress, (int)status);
        }
    }
}
