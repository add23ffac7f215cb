/*
 * Drives one enemy's Spine skeleton on two tracks and its audio source, and turns the end of each
 * one-shot body animation into a state change on the parent AbstractEnemyBehaviour. Every Play
 * call first runs Init, so the behaviour lookup and the single Complete subscription happen lazily
 * even if Start has not run yet. Completions reach OnAnimationComplete either from Spine's
 * Complete event or, when there is no skeleton state, from a coroutine one frame later, so the
 * state machine still advances. A wake-up requested while the object is inactive is remembered in
 * a flag and replayed by OnEnable.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays an enemy's Spine animations (body on track 0, head on track 1) and sounds. When a one-shot
/// animation completes it moves the enemy on: bite -> Follow (GoOut if the dog is dead), wake-up
/// -> Follow, sleep -> Sleep, digging into a cell -> Sleep.
/// </summary>
public class AbstractEnemyAnimator : MonoBehaviour
{
    protected const int BODY_TRACK = 0;
    protected const int HEAD_TRACK = 1;

    public SkeletonAnimation skeletonAnimation;
    public GameObject wings;

    public string idleAnim = "idle";
    public string flyAnim = "fly";
    public string biteAnim = "bite";
    public string digSideAnim = "dig";
    public string digDownAnim = "dig_down";
    public string digUpAnim = "dig_up";
    public string sleepAnim = "sleep";
    public string wakeUpAnim = "wake_up";
    public string agressiveHeadAnim = "head_agressive";
    public string passiveHeadAnim = "head_passive";
    public string alternativeHeadAnim = "head_alternative";

    public AudioSource audioSource;
    public AudioClip moveClip;
    public AudioClip attackClip;
    public AudioClip digClip;

    protected AbstractEnemyBehaviour behaviour;
    /// <summary>
    /// Remembers the mode last passed to PlayIdle, so DisableDigAnim returns to the same fly or
    /// idle loop.
    /// </summary>
    bool flying;
    bool wakeUpDelayed;
    /// <summary>
    /// Guards against adding StateOnComplete twice, since Init runs from Start and from every Play.
    /// </summary>
    bool subscribed;

    public virtual void Start()
    {
        Init();
    }

    void Init()
    {
        if (behaviour == null)
            behaviour = GetComponentInParent<AbstractEnemyBehaviour>();
        // Spine's state can still be null here; the subscription is then retried on the next Play.
        if (!subscribed && skeletonAnimation != null && skeletonAnimation.state != null)
        {
            skeletonAnimation.state.Complete += StateOnComplete;
            subscribed = true;
        }
    }

    void OnEnable()
    {
        if (!wakeUpDelayed)
            return;
        // Cleared before playing, so each delayed wake-up is replayed once.
        wakeUpDelayed = false;
        PlayWakeUpAnim();
    }

    protected virtual void OnDestroy()
    {
        if (subscribed && skeletonAnimation != null && skeletonAnimation.state != null)
            skeletonAnimation.state.Complete -= StateOnComplete;
    }

    /// <summary>
    /// Plays the wake-up animation now, or as soon as the object is active again.
    /// </summary>
    public void DelayableWakeup()
    {
        // While inactive, the wake-up is deferred to OnEnable.
        if (!gameObject.activeInHierarchy)
        {
            wakeUpDelayed = true;
            return;
        }
        PlayWakeUpAnim();
    }

    public void PlayIdle(bool flying)
    {
        this.flying = flying;
        if (wings != null)
            wings.SetActive(flying);
        Play(BODY_TRACK, flying ? flyAnim : idleAnim, true);
    }

    public void PlayIdleBody(bool once)
    {
        Play(BODY_TRACK, idleAnim, !once);
    }

    public void SetFlip(bool flip)
    {
        var t = skeletonAnimation != null ? skeletonAnimation.transform : transform;
        var scale = t.localScale;
        // Abs keeps the magnitude, so repeated calls set the direction instead of toggling it: a
        // scale.x of -2 becomes 2 for false and -2 for true.
        scale.x = Mathf.Abs(scale.x) * (flip ? -1f : 1f);
        t.localScale = scale;
    }

    /// <summary>
    /// side: digging left or right; otherwise up when up is set, else down.
    /// </summary>
    public virtual void PlayDig(bool side, bool up = false)
    {
        Play(BODY_TRACK, side ? digSideAnim : (up ? digUpAnim : digDownAnim), false);
    }

    public void DisableDigAnim()
    {
        PlayIdle(flying);
    }

    public void PlayByteAnim()
    {
        Play(BODY_TRACK, biteAnim, false);
    }

    public virtual void PlaySleepAnim()
    {
        // StopAudio stops only a looping clip (the move loop), so an attack or dig one-shot still
        // finishes.
        StopAudio();
        Play(BODY_TRACK, sleepAnim, false);
        // The head track loops on its own, independent of the one-shot body animation.
        Play(HEAD_TRACK, passiveHeadAnim, true);
    }

    public virtual void PlayWakeUpAnim()
    {
        Play(BODY_TRACK, wakeUpAnim, false);
        Play(HEAD_TRACK, agressiveHeadAnim, true);
    }

    public void EnableHeadAlternative()
    {
        Play(HEAD_TRACK, alternativeHeadAnim, true);
    }

    public void PlayAgressiveHead(bool once)
    {
        Play(HEAD_TRACK, agressiveHeadAnim, !once);
    }

    public void PlayPassiveHead(bool once)
    {
        Play(HEAD_TRACK, passiveHeadAnim, !once);
    }

    public void StopAnimation(int track)
    {
        if (skeletonAnimation != null && skeletonAnimation.state != null)
            skeletonAnimation.state.ClearTrack(track);
    }

    public void PlayAudioMove()
    {
        if (audioSource == null || moveClip == null)
            return;
        audioSource.clip = moveClip;
        audioSource.loop = true;
        audioSource.Play();
    }

    public void PlayAudioATTACK()
    {
        PlayOnce(attackClip);
    }

    public void PlayAudioDIG()
    {
        PlayOnce(digClip);
    }

    void PlayOnce(AudioClip clip)
    {
        if (audioSource == null || clip == null)
            return;
        audioSource.loop = false;
        audioSource.clip = clip;
        audioSource.Play();
    }

    void StopAudio()
    {
        if (audioSource != null && audioSource.loop)
            audioSource.Stop();
    }

    protected void Play(int track, string anim, bool loop)
    {
        Init();
        // An empty name plays nothing and simulates no completion.
        if (string.IsNullOrEmpty(anim))
            return;

        if (skeletonAnimation == null || skeletonAnimation.state == null)
        {
            // Nothing to animate: a one-shot still ends, on the next frame.
            if (!loop && track == BODY_TRACK && gameObject.activeInHierarchy)
                StartCoroutine(CompleteNextFrame(anim));
            return;
        }
        skeletonAnimation.state.SetAnimation(track, anim, loop);
    }

    IEnumerator CompleteNextFrame(string anim)
    {
        // Waiting a frame lets the caller set the state first; Attack plays the bite before
        // setting Bite, so an immediate completion would fail the Bite check.
        yield return null;
        OnAnimationComplete(anim);
    }

    void StateOnComplete(TrackEntry trackEntry)
    {
        // Completions without an animation are ignored.
        if (trackEntry == null || trackEntry.Animation == null)
            return;
        OnAnimationComplete(trackEntry.Animation.Name);
    }

    protected virtual void OnAnimationComplete(string anim)
    {
        if (behaviour == null)
            return;

        // Names are compared as strings. A missing DeathContoller counts as alive, so the enemy
        // returns to Follow; a dead dog sends it to GoOut.
        if (anim == biteAnim && behaviour.state == EnemyState.Bite)
        {
            PlayIdle(behaviour.isFlying());
            var death = Singleton<DeathContoller>.Instance;
            behaviour.SetStateForce(death == null || death.IsAlive ? EnemyState.Follow : EnemyState.GoOut);
        }
        else if (anim == wakeUpAnim)
        {
            // A wake-up that ends after the enemy was sent back to sleep leaves the sleep pose
            // alone.
            if (behaviour.state == EnemyState.Sleep || behaviour.state == EnemyState.GoToSleep)
                return;
            PlayIdle(behaviour.isFlying());
            // Any other state gets the idle loop, but only WakingUp starts the move sound and
            // moves on to Follow.
            if (behaviour.state != EnemyState.WakingUp)
                return;
            PlayAudioMove();
            behaviour.SetStateForce(EnemyState.Follow);
        }
        else if (anim == sleepAnim && behaviour.state == EnemyState.GoToSleep)
        {
            behaviour.SetStateForce(EnemyState.Sleep);
        }
        else if ((anim == digSideAnim || anim == digDownAnim || anim == digUpAnim) && behaviour.state == EnemyState.Dig)
        {
            // The enemy has dug itself into its cell.
            StopAudio();
            // StopAudio above ends the move loop before the enemy sleeps.
            behaviour.SetStateForce(EnemyState.Sleep);
        }
    }
}
