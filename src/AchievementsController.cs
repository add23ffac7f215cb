/*
 * Owns the achievements: one AchievementStage per AchievementData, holding that achievement's
 * current stage. Stages are restored from DBAchievementData rows (global, level 0) on load and
 * created fresh when there is no row. A completed stage is reported to the game center; taking its
 * award gives every award item, then the achievement moves to its next condition, or is marked
 * AWARDED after its last one. Save writes only the rows whose values changed.
 */
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using UnityEngine;

public class AchievementsController : EventBehaviour
{
    public static AchievementsController instance;

    public AchievementData[] achievements;

    private readonly Dictionary<AchievementData, AchievementStage> stages =
        new Dictionary<AchievementData, AchievementStage>();
    private readonly Dictionary<AchievementData, DBAchievementData> records =
        new Dictionary<AchievementData, DBAchievementData>();

    private bool loaded;

    public AchievementsController()
    {
        instance = this;
    }

    [ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void OnLoad(ApplicationEvents.OnLoad e)
    {
        Load();
    }

    /// <summary>
    /// Current stage of every achievement; the stages are loaded first if that has not happened.
    /// </summary>
    public IEnumerable<AchievementStage> GetStages()
    {
        if (!loaded)
            Load();
        return achievements.Where(a => a != null && stages.ContainsKey(a)).Select(a => stages[a]).ToList();
    }

    public bool HaveCompletedAchievements()
    {
        if (!loaded)
            Load();
        return stages.Values.Any(s => s != null && s.status == AchievementStageStatus.COMPLETED);
    }

    /// <summary>
    /// Restores each achievement's stage from its saved row. Stage components already handed out
    /// (the window keeps them) are re-initialised rather than replaced.
    /// </summary>
    private void Load()
    {
        loaded = true;
        records.Clear();
        if (achievements == null)
            achievements = new AchievementData[0];
        var saved = Singleton<DBController>.Instance != null
            ? Singleton<DBController>.Instance.GetObjects<DBAchievementData>(0)
            : null;
        var rows = saved != null ? saved.ToList() : new List<DBAchievementData>();

        foreach (var data in achievements)
        {
            if (data == null || data.conditions == null || data.conditions.Length == 0)
                continue;

            AchievementStage stage;
            if (!stages.TryGetValue(data, out stage) || stage == null)
            {
                stage = gameObject.AddComponent<AchievementStage>();
                stages[data] = stage;
            }

            var row = rows.FirstOrDefault(r => r.achievementGuid == data.Guid);
            if (row != null && row.currentStageIndex >= 0 && row.currentStageIndex < data.conditions.Length)
            {
                stage.Init(data, row.currentStageIndex, row.progress, row.status);
                records[data] = row;
            }
            else
            {
                stage.Init(data, 0);
                stage.status = AchievementStageStatus.RUNNING;
            }
        }
    }

    public void Save()
    {
        if (!loaded)
            return;

        foreach (var pair in stages)
        {
            var stage = pair.Value;
            if (stage == null || stage.achievementData == null)
                continue;

            DBAchievementData row;
            if (!records.TryGetValue(pair.Key, out row))
            {
                row = new DBAchievementData();
                row.level = 0;
                row.achievementGuid = pair.Key.Guid;
                row.currentStageIndex = -1;
                records[pair.Key] = row;
            }

            if (row.currentStageIndex == stage.indexInAchievement && row.progress == stage.progress
                && row.status == stage.status && row.OID > 0)
                continue;

            row.currentStageIndex = stage.indexInAchievement;
            row.progress = stage.progress;
            row.status = stage.status;
            Singleton<DBController>.Instance.AddObject<DBAchievementData>(row);
        }
    }

    [ExEventHandler(typeof(AchievementEvents.OnCompleteAchievementStage))]
    public void OnCompleteAchievementStage(AchievementEvents.OnCompleteAchievementStage e)
    {
        GameCenterController.ReportAchievement(e.stage, result =>
        {
            if (!result)
                Debug.LogWarning("Achievement report failed: " + e.stage.achievementData.Guid);
        });
    }

    [ExEventHandler(typeof(AchievementEvents.OnClickGetAwardForAchievementStage))]
    public void OnClickGetAward(AchievementEvents.OnClickGetAwardForAchievementStage e)
    {
        var stage = e.stage;
        if (stage == null || stage.status != AchievementStageStatus.COMPLETED)
            return;

        var award = stage.award;
        if (award != null)
        {
            foreach (var entry in award)
            {
                if (entry != null && entry.item != null)
                    entry.item.OnGetByRoll(entry.countSize, true);
            }
        }

        AchievementEvents.OnGetAwardAchievementStage.Call(stage);

        var data = stage.achievementData;
        int next = stage.indexInAchievement + 1;
        if (next < data.conditions.Length)
        {
            stage.Init(data, next);
            stage.status = AchievementStageStatus.RUNNING;
            AchievementEvents.OnStartNewStage.Call(stage);
        }
        else
        {
            stage.status = AchievementStageStatus.AWARDED;
        }

        AchievementEvents.OnCloseAwardWindow.Call(data);
    }
}
