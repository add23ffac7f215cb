/*
 * A stage with an inspector-set minimum energy percent whose override of the progress handler does
 * nothing.
 */
using UnityEngine;

public class AchievementLowEnergyStage : AchievementStage
{
    public float minEnergyPercent;

    public override void OnProgressAdd(AchievementEvents.OnProgressAdd e)
    {
    }
}
