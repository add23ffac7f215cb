/*
 * Plays clickAnim on Click, and when showOnEnableAnim is set, plays showAnim on every enable and
 * makes it the default clip.
 */
using UnityEngine;

public class UniversalButton : MonoBehaviour 
{
    public Animation anim;
    public bool showOnEnableAnim;
    public string clickAnim = "universalClickButton";
    public string showAnim = "universalClickButton";

    void OnEnable()
    {
        if(showOnEnableAnim)
        {
            anim.Play(showAnim);
            anim.clip = anim[showAnim].clip;
            anim.Play();
        }
    }

    public void Click()
    {
        anim.Play(clickAnim);
    }

}
