/*
 * A singleton heal screen animated with Spine. Show plays "in" or "Idol", and each completed
 * animation chains into "Idol", with an occasional "Action". Hide plays "Out" with a sound and
 * smoke, and the object deactivates when that finishes; the hiding flag stops the chaining.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using Random = UnityEngine.Random;

public class HealScreenController : Singleton<HealScreenController>
{
    public SkeletonAnimation anim;
    public GameObject smokeAnimator;

    private bool hiding;

    public HealScreenController()
    {
        // Instance is assigned when the component object is constructed, not in Awake.
        Instance = this;
    }
	// Use this for initialization
	void Start () {
        anim.state.Complete += StateOnComplete;
	}

    void StateOnComplete(TrackEntry trackEntry)
    {
        string anim = trackEntry.Animation.Name;
        if (!hiding && (anim.Equals("Action") || anim.Equals("in")))
        {
            this.anim.state.SetAnimation(0, "Idol", false);
        }

        if (anim.Equals("Out"))
        {
            gameObject.SetActive(false);
        }

        if (!hiding && anim.Equals("Idol"))
        {
            // Integer Random.Range(0, 5) yields 0–4, so each finished idle turns into "Action"
            // with a 1-in-5 chance.
            this.anim.state.SetAnimation(0, Random.Range(0, 5) == 4 ? "Action" : "Idol", false);
        }


    }

    public void Show(bool force)
    {
        hiding = false;
        // If Show is called while "Out" is still playing, it only clears hiding; the "Out"
        // completion still deactivates the object.
        if (gameObject.activeSelf) return;
        gameObject.SetActive(true);
        if (anim.state != null)
        {
            anim.state.SetAnimation(0, force ? "in" : "Idol", false);
        }
        else
        {
            // Before the Spine state exists, setting AnimationName picks the starting animation.
            anim.AnimationName = force ? "in" : "Idol";
        }
    }

    public void Hide(bool force)
    {
        // Set first, so completion callbacks stop chaining idle animations during "Out" or after a
        // forced hide.
        hiding = true;
        if (force)
        {
            gameObject.SetActive(false);
        }
        else if (gameObject.activeSelf)
        {
            SoundsController.instance.PlaySound(AudioTypes.CURE, false);
            anim.AnimationName = null;
            anim.state.SetAnimation(0, "Out", false);
            smokeAnimator.gameObject.SetActive(true);
        }
    }
}
