/*
 * Drives one SkeletonAnimation on track 0. Every ShowAnimation overload leads into the
 * four-argument one, which records the animation, the loop flag and the callback, sets the flip,
 * and plays the animation by the enum member's name. Subscribe hooks the Complete event only once
 * a state exists, and the subscribed flag keeps the handler from being added twice. flipped,
 * currentAnim and currentLoop are stored so that a rebuilt skeleton can resume as it was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays the dog's Spine animations (named after DogAnimations, plus "Run"). A one-shot with an
/// end callback blocks ShowIdle/ShowRun until it completes; the callback then runs once.
/// </summary>
public class DogAnimator : MonoBehaviour
{
    private const string RUN = "Run";

    public SkeletonAnimation skeletonAnimation;

    public bool blocked { get; set; }

    public DogAnimations currentAnim;

    private bool flipped;
    private bool currentLoop = true;
    private bool subscribed;
    private Action<DogAnimations> onEnd;

    void Start()
    {
        Subscribe();
    }

    void OnDestroy()
    {
        // The handler is unhooked only if it was hooked, so subscribed must describe the state
        // object that exists now.
        if (subscribed && skeletonAnimation != null && skeletonAnimation.state != null)
            skeletonAnimation.state.Complete -= OnComplete;
    }

    public void ShowAnimation(DogAnimations anim)
    {
        // Keeps the current facing and plays once with no callback, so the animator is left
        // unblocked.
        ShowAnimation(anim, null, flipped, false);
    }

    public void ShowAnimation(DogAnimations anim, bool loop)
    {
        ShowAnimation(anim, null, flipped, loop);
    }

    public void ShowAnimation(DogAnimations anim, bool flip, bool loop)
    {
        ShowAnimation(anim, null, flip, loop);
    }

    public void ShowAnimation(DogAnimations anim, Action<DogAnimations> onEnd, bool flip)
    {
        ShowAnimation(anim, onEnd, flip, false);
    }

    public void ShowAnimation(DogAnimations anim, Action<DogAnimations> onEnd, bool flip, bool loop)
    {
        // A new call replaces any pending callback, so the earlier callback never runs; blocked
        // then depends only on whether this call passed one.
        this.onEnd = onEnd;
        blocked = onEnd != null;
        currentAnim = anim;
        currentLoop = loop;
        SetFlip(flip);
        // The enum member's name is used as the Spine animation name.
        Play(anim.ToString(), loop);
        FixEars(anim);
    }

    public void ShowIdle(bool flip)
    {
        if (blocked)
            return;
        // Idle goes through the full ShowAnimation, so it loops, drops any callback and applies
        // the ear rule again.
        ShowAnimation(DogAnimations.Idle, flip, true);
    }

    public void ShowRun(bool flip)
    {
        if (blocked)
            return;
        // Run has no DogAnimations member, so currentAnim, currentLoop and the ears are left
        // unchanged.
        onEnd = null;
        SetFlip(flip);
        Play(RUN, true);
    }

    public bool FlippedNow()
    {
        return flipped;
    }

    public void SetFlip(bool flip)
    {
        flipped = flip;
        if (skeletonAnimation != null && skeletonAnimation.Skeleton != null)
            skeletonAnimation.Skeleton.FlipX = flip;
    }

    /// <summary>
    /// Rebuilds the skeleton (after the dog was hidden) and resumes the current animation.
    /// </summary>
    public void ReinitCurrentAnimator()
    {
        if (skeletonAnimation == null)
            return;
        skeletonAnimation.Initialize(true);
        // The flag is reset so that Subscribe hooks the state that exists after Initialize.
        subscribed = false;
        Subscribe();
        SetFlip(flipped);
        Play(currentAnim.ToString(), currentLoop);
    }

    /// <summary>
    /// Ears are shown or hidden by the worn hat: one that covers them empties the ear slots (not while
    /// digging or eating, whose animations keep their own ears).
    /// </summary>
    public void FixEars(DogAnimations anim)
    {
        if (anim == DogAnimations.Dig || anim == DogAnimations.DigDown || anim == DogAnimations.EatIdle || skeletonAnimation == null || skeletonAnimation.skeleton == null)
            return;
        // The ears count as covered when any worn item has disableEars; with no WearController the
        // ears stay shown.
        bool covered = Singleton<WearController>.Instance != null && Singleton<WearController>.Instance.GetUsedWears().Any(wear => wear.disableEars);
        Skeleton skeleton = skeletonAnimation.skeleton;
        foreach (string ear in new[] { "Thor_png/rEar", "Thor_png/lEar" })
        {
            Slot slot = skeleton.FindSlot(ear);
            if (slot == null)
                continue;
            if (covered)
            {
                slot.Attachment = null;
            }
            else if (skeleton.skin != null)
            {
                // Without a covering hat, the skin's first attachment for the slot is restored; if
                // the skin has none, the slot stays empty.
                var attachments = new List<Attachment>();
                skeleton.skin.FindAttachmentsForSlot(skeleton.FindSlotIndex(ear), attachments);
                slot.Attachment = attachments.FirstOrDefault();
            }
        }
    }

    void Play(string name, bool loop)
    {
        Subscribe();
        if (skeletonAnimation == null || skeletonAnimation.state == null)
        {
            // Nothing to animate: a one-shot still ends, on the next frame.
            if (!loop && onEnd != null && gameObject.activeInHierarchy)
                StartCoroutine(CompleteNextFrame());
            return;
        }
        // Setting track 0 replaces whatever animation was playing on it.
        skeletonAnimation.state.SetAnimation(0, name, loop);
    }

    IEnumerator CompleteNextFrame()
    {
        yield return null;
        OnComplete(null);
    }

    void Subscribe()
    {
        if (subscribed || skeletonAnimation == null || skeletonAnimation.state == null)
            return;
        skeletonAnimation.state.Complete += OnComplete;
        subscribed = true;
    }

    void OnComplete(TrackEntry entry)
    {
        // Looping animations and ShowRun leave onEnd null, so their repeated Complete events do
        // nothing here.
        if (onEnd == null)
            return;
        // The callback is cleared and blocked is lifted before the call, so the callback can start
        // another one-shot with its own callback without that callback being wiped.
        Action<DogAnimations> callback = onEnd;
        onEnd = null;
        blocked = false;
        callback(currentAnim);
    }
}
