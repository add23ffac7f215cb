/*
 * Lets Inspector flags play named looping animations on a Spine skeleton. UpdateHeadAnim sets
 * headAnim on track 1 and UpdateBodyAnim sets bodyAnim on track 0, and each flag clears itself.
 * Any Spine event from the skeleton activates secondAnim's object.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class SlugAnimationTest : MonoBehaviour {

    private SkeletonAnimation anim;
    public SkeletonAnimation secondAnim;


    public string headAnim = "";
    public string bodyAnim = "";

    public bool UpdateBodyAnim;
    public bool UpdateHeadAnim;

    void Start()
    {
        anim = GetComponent<SkeletonAnimation>();
        anim.state.Event += StateOnEvent;
    }

    private void StateOnEvent(TrackEntry trackEntry, Spine.Event @event)
    {
        secondAnim.gameObject.SetActive(true);
    }

    void Update () {
        if (UpdateHeadAnim)
        {
            UpdateHeadAnim = false;
            anim.state.SetAnimation(1, headAnim, true);
        }
        if (UpdateBodyAnim)
        {
            UpdateBodyAnim = false;
            anim.state.SetAnimation(0, bodyAnim, true);
        }
    }
}
