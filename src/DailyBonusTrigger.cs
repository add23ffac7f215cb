/*
 * Lets the world button open only while the daily bonus can be claimed.
 */
using UnityEngine;

public class DailyBonusTrigger : WorldButtonTrigger
{
    public DailyBonusController controller;

    protected override bool CanOpen()
    {
        return base.CanOpen() && controller.CanGetBonus();
    }
}
