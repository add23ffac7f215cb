/*
 * UnlimEnergyDataEntry only holds a finish date, defaulting to DateTime.MinValue, and two flags.
 * UnscaleAnimation advances its current clip by unscaled time while timeScale is 0, and during
 * HideInfo asks the pause panel to play its close button In once past halfway.
 */
using System;
using UnityEngine;

public class UnlimEnergyDataEntry
{
    public DateTime finishDate = DateTime.MinValue;
    public bool isMaxUnlimNow = false;
    public bool needSave = false;
}

public class UnscaleAnimation : MonoBehaviour {

    public Animation animation;

    public PausePanel pausePanel;
    /// <summary>
    /// True while the trigger is armed: before HideInfo's halfway point or during any other clip.
    /// </summary>
    bool inWait = false;
    void Update() {

        if(this.animation.isPlaying && Time.timeScale == 0) {
            animation[animation.clip.name].time += Time.unscaledDeltaTime;

            if(pausePanel == null) {
                return;
            }
            if(animation.clip.name.Equals("HideInfo")) {

                // For a 1 s HideInfo clip, the call fires on the first paused frame past 0.5 s and
                // then waits to be re-armed.
                if(animation[animation.clip.name].time > animation[animation.clip.name].length / 2) {
                    if(!inWait) {
                        return;
                    }
                    inWait = false;
                    pausePanel.PlayCloseButtonAnim("In");
                }else
                    inWait = true;
            }else
                inWait = true;
        }
    }

}
