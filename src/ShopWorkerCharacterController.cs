/*
 * Runs a Spine idle animation on a shop character in a loop. Each cycle picks a clip, plays the
 * matching idle sound and uses Invoke to run again after the clip's duration. PlayRandomSound cuts
 * into the loop with a seller voice line and the third idle clip, then restarts the loop.
 */
using UnityEngine;
using Spine.Unity;

public class ShopWorkerCharacterController : MonoBehaviour {

    public static ShopWorkerCharacterController instance;

    public SkeletonAnimation anim;
    public string[] idle;
    public AudioClip[] idleSounds;

    System.Action action;
    public AudioSource source;

    public bool isMan;

    bool isAudioEnabled = true;

    System.DateTime lastUGU = System.DateTime.MinValue;

    void Start()
    {
        instance = this;
        // Sound plays only when clips exist and a source is set; idleSounds then needs an entry
        // for every index RandomAnim can pick.
        isAudioEnabled = idleSounds.Length > 0 && source != null;

        RandomAnim();
    }

    public void StartIdle()
    {
    }

    public void StartTalk()
    {
    }

    void RandomAnim()
    {
        int rand = 0;

        // Draws of 10 to 19 out of 0 to 19 pick clip 1, which is half the draws.
        if(UnityEngine.Random.Range(0, 20) >= 10)
            rand = 1;

        if(isMan)
        {
            // A character flagged isMan replaces that pick. Each of 1 to 3 comes up with chance
            // 1/12 and anything above 3 becomes 0. A non-zero pick within 20 seconds of the last
            // one is also reset to 0.
            rand = UnityEngine.Random.Range(0, 12);
            if (rand > 3)
                rand = 0;

            if ((UnbiasedTime.UtcNow() - lastUGU).TotalSeconds < 20 && rand > 0)
                rand = 0;

            if(rand > 0)
                lastUGU = UnbiasedTime.UtcNow();
        }


        anim.state.SetAnimation(0, idle[rand], false);
        if (isAudioEnabled)
        {
            source.clip = idleSounds[rand];
            if (source.clip != null)
            {
                if (source.enabled)
                    source.Play();
            }
        }

        Invoke("RandomAnim", anim.state.GetCurrent(0).Animation.Duration);
    }

    public void PlayRandomSound()
    {
        StopAllCoroutines();
        CancelInvoke();
        source.clip = SoundsController.instance.GetRandomSoundClip(new[] { AudioTypes.ANTIQUES_SELLER_1, AudioTypes.ANTIQUES_SELLER_2, AudioTypes.ANTIQUES_SELLER_3 });
        anim.state.SetAnimation(0, idle[2], false);

        Invoke("RandomAnim", anim.state.GetCurrent(0).Animation.Duration);
        source.enabled = true;
        source.Play();
    }
}
