/*
 * Holds one achievement's ordered stage conditions, ID and number, plus flags that decide how
 * stage progress is counted and compared.
 */
using UnityEngine;

public class AchievementData : MonoBehaviour
{
    public AchievementCondition[] conditions;

    [UniqueIdentifier]
    public string Guid;
    public int numberInGameCenter;
    public bool ShowAsBool = false;
    public bool SetInsteadOfAddProgress = false;
    public bool LowInsteadOfHightProgress = false;
}
