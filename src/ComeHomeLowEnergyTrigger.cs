/*
 * Whenever a collider carrying a PlayerController enters this 2D trigger, it reports the current
 * energy percent as progress for COME_TO_HOME_WITH_LOW_ENERGY.
 */
using UnityEngine;

public class ComeHomeLowEnergyTrigger : Singleton<ComeHomeLowEnergyTrigger>
{
    public ComeHomeLowEnergyTrigger()
    {
        Instance = this;
    }

    public void OnTriggerEnter2D(Collider2D coll)
    {
        PlayerController player =  coll.gameObject.GetComponent<PlayerController>();
        if (player != null)
        {
            // Each entry sends the current percent, so stages in set mode keep the latest visit's
            // value and stages in add mode sum them.
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.COME_TO_HOME_WITH_LOW_ENERGY, EnergyController.Instance.GetPercentValue());
        }
    }
}
