/*
 * Every frame writes the remaining ad cooldown into a text as h:mm:ss, leaving out hour and minute
 * parts that are zero. Once under a second remains, it asks the popup to refresh its ad slot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Spine.Unity;

public class DonatPopapTimer : MonoBehaviour
{
    public Text timer;

    private void OnEnable()
    {
        Update();
    }

    private void Update()
    {
        var left = Singleton<CrystalController>.Instance.GetCurrentADTimerSeconds();
        float seconds = (int) left.TotalSeconds;

		if(seconds<1) Singleton<DonatPopup>.Instance.InitADSlot();

        // For example, 3725 s gives 62 minutes and 5 seconds, then 1 hour and 2 minutes, shown as
        // 1:02:05.
        int minutes = (int)seconds/60;
        if (minutes != 0)
        {
            seconds %= 60;
        }

        int hours = minutes/60;
        if (hours != 0)
        {
            minutes %= 60;
        }
       
        string newSec = seconds.ToString();
        string newMinutes = minutes.ToString();

        if (newSec.Length < 2)
        {
            newSec = "0" + newSec;
        }

        if (newMinutes.Length < 2)
        {
            newMinutes = "0" + minutes;
        }

        timer.text = (hours != 0 ? hours + ":" : String.Empty) + (minutes != 0 ? newMinutes + ":" : String.Empty) + newSec;
    }
}
