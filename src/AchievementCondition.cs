/*
 * One stage's settings: counted event type, goal, rewards, per-stage text flag, target item and
 * Android ID.
 */
using UnityEngine;

[System.Serializable]
public class AchievementCondition
{
    public AchievementConditionTypes type;
    public int maxProgress;
    public AchivementAwardEntry[] award;
    public bool overrideTask;

    public AbstractItem item;
    public string AndroidID;
}
