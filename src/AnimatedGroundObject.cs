/*
 * Plays one-shot Spine idle animations on a ground object at random intervals, with an optional
 * rare variant and sound. The loop runs only while the object is visible.
 */
using UnityEngine;

public class AnimatedGroundObject : MonoBehaviour
{
    public string simpleAnim = "Idol_Calm";
    public string rareAnim = string.Empty;
    public int min = 2;
    public int max = 10;

    public int probabilityMax = 4;

    public Spine.Unity.SkeletonAnimation animation;

    public bool haveRareAnim = false;
    public RandomAudioSourceDistance audioSource;

    public bool log = false;

    bool ended = false;


    void Start()
    {
        // When min and max are both 0, the animations play back to back instead of waiting a
        // random delay.
        if (min == max && min == 0)
        {
            RandomAnim();
        } else
        {
            // The integer overload of Random.Range excludes max, so the defaults give a
            // whole-number delay from 2 to 9 seconds.
            Invoke("RandomAnim", Random.Range(min, max));
        }
    }

    void RandomAnim()
    {
        if (!haveRareAnim)
        {
            animation.AnimationName = null; //Иначе не работает
            animation.AnimationName = simpleAnim;
            animation.state.SetAnimation(0, animation.AnimationName, false);
            animation.state.Update (Time.deltaTime); 
        } else
        {
            animation.AnimationName = null; //Иначе не работает
            // The rare clip is chosen when a roll from 0 to probabilityMax - 1 returns 0; with the
            // default of 4, that is a 1-in-4 chance.
            animation.AnimationName = UnityEngine.Random.Range(0, probabilityMax) == 0 ? rareAnim : simpleAnim;
            animation.state.SetAnimation(0, animation.AnimationName, false);
            animation.state.Update (Time.deltaTime); 

            if (animation.AnimationName == rareAnim && audioSource != null) {
                audioSource.StartPlay ();
            }
        }

        if (min == max && min == 0) {
            // In back-to-back mode, the next call is scheduled for when the current clip ends.
            Invoke ("RandomAnim", animation.state.GetCurrent(0).Animation.Duration);
        } else {
            Invoke ("RandomAnim", Random.Range (min, max));
        }
    }

    void OnBecameInvisible()
    {
        CancelInvoke();
    }

    /// <summary>
    /// Cancelling first drops any pending call, so only one loop runs, and it restarts at once.
    /// </summary>
    void OnBecameVisible()
    {
        CancelInvoke();
        RandomAnim();
    }
}
