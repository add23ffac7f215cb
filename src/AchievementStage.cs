/*
 * One stage of an achievement. It tracks progress toward the goal set in the achievement's
 * condition at its index, and reacts to progress events only while RUNNING. Init must run before
 * any handler or text call, because both read achievementData and the index; one overload starts
 * fresh and the other restores saved progress and status. Each matching event adds to or sets
 * progress, and then CheckComplete either marks the stage COMPLETED and raises the completion
 * event, or a data-changed event is raised if the stage is still running.
 */
using UnityEngine;
using ExEvent;
using SmartLocalization;

public class AchievementStage : EventBehaviour
{
    public float progress
    {
        get;
        private set;
    }
    public float maxProgress
    {
        get;
        private set;
    }
    public AchievementData achievementData
    {
        get;
        private set;
    }
    public int indexInAchievement
    {
        get;
        private set;
    }
    private AchievementConditionTypes type;
    public AchievementStageStatus status;


    public virtual string GetTaskText()
    {
        string taskText = null;
        // Keys pad the achievement number to two digits, and overridden tasks also append the
        // 1-based stage index. For example, number 7 at stage 2 gives Achievement.Task.072;
        // without the override it gives Achievement.Task.07.
        if (achievementData.conditions[indexInAchievement].overrideTask)
        {
            string number = achievementData.numberInGameCenter.ToString();
            if (number.Length < 2)
                number = "0" + number;
            number += (indexInAchievement + 1).ToString();
            taskText = "Achievement.Task." + number;
        }
        else
        {
            string number = achievementData.numberInGameCenter.ToString();
            if (number.Length < 2)
                number = "0" + number;
            taskText = "Achievement.Task." + number;
        }

        taskText = LanguageManager.Instance.GetTextValue(taskText);
        // The localized text may contain {0}, which is filled with the goal as an integer.
        taskText = string.Format(taskText, (int)maxProgress);
        return taskText;
    }
    public virtual AchivementAwardEntry[] award
    {
        get
        {
            return achievementData.conditions[indexInAchievement].award;
        }
    }
    public void Init(AchievementData achievementData, int indexInAchievement)
    {
        AchievementCondition condition = achievementData.conditions[indexInAchievement];
        type = condition.type;
        progress = 0;
        maxProgress = condition.maxProgress;
        this.achievementData = achievementData;
        this.indexInAchievement = indexInAchievement;
    }

    [ExEventHandler(typeof(AchievementEvents.OnProgressAdd), false)]
    public virtual void OnProgressAdd(AchievementEvents.OnProgressAdd e)
    {
        // Stages that are not running ignore events, so a completed stage cannot complete a second
        // time.
        if (status != AchievementStageStatus.RUNNING)
            return;

        if (e.type == type)
        {
            // For values 3 then 5, set mode leaves 5 and add mode leaves 8.
            if (achievementData.SetInsteadOfAddProgress)
            {
                progress = e.value;
            }
            else
            {
                progress += e.value;
            }
            CheckComplete();
            if (status == AchievementStageStatus.RUNNING)
                AchievementEvents.OnChangeAchievementStageData.Call(this);
        }
    }

    [ExEventHandler(typeof(AchievementEvents.OnProgressAddWithItem), false)]
    public virtual void OnProgressAddWithItem(AchievementEvents.OnProgressAddWithItem e)
    {
        if (status != AchievementStageStatus.RUNNING)
            return;

        // Only USE_ITEM stages whose condition item matches the event's item count it. In set
        // mode, progress is simply marked as 1.
        if (e.type == type && e.type == AchievementConditionTypes.USE_ITEM && achievementData.conditions[indexInAchievement].item == e.item)
        {
            if (achievementData.SetInsteadOfAddProgress)
            {
                progress = 1;
            }
            else
            {
                progress++;
            }
            CheckComplete();
            if (status == AchievementStageStatus.RUNNING)
                AchievementEvents.OnChangeAchievementStageData.Call(this);
        }
    }

    public virtual void CheckComplete()
    {
        // In low mode the goal is a ceiling, so progress 20 against maxProgress 25 completes.
        // Otherwise progress must reach the goal.
        if (achievementData.LowInsteadOfHightProgress)
        {
            if (progress <= maxProgress)
            {
                status = AchievementStageStatus.COMPLETED;
                AchievementEvents.OnCompleteAchievementStage.Call(this);
            }
        }
        else
        {
            if (progress >= maxProgress)
            {
                status = AchievementStageStatus.COMPLETED;
                AchievementEvents.OnCompleteAchievementStage.Call(this);
            }
        }

    }
    /// <summary>
    /// Restores a saved stage without checking completion or raising any event.
    /// </summary>
    public void Init(AchievementData achievementData, int indexInAchievement, float progress, AchievementStageStatus status)
    {
        AchievementCondition condition = achievementData.conditions[indexInAchievement];
        type = condition.type;
        this.progress = progress;
        maxProgress = condition.maxProgress;
        this.achievementData = achievementData;
        this.status = status;
        this.indexInAchievement = indexInAchievement;
    }

}
