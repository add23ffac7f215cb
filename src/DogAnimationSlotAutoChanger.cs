/*
 * Swaps the dog's accessories between its front slots and their left-facing counterparts, based on
 * where the current animation is on track 0. Update reads the track time, takes it modulo 3.6, and
 * treats 1.3333 to 3 as the left-facing window. When that side differs from isRightPlace,
 * SetRightFace copies each attachment name into the other set of slots and empties the set it came
 * from. The nose is the exception: its name is kept in noseLeft rather than moved to a slot.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;

public class DogAnimationSlotAutoChanger : MonoBehaviour
{
    public SkeletonAnimation animation;

    bool needCheck = false;

    /// <summary>
    /// Holds the side whose slots currently hold the accessories; SetRightFace is called only when
    /// the computed side differs from it.
    /// </summary>
    bool isRightPlace = false;

    /// <summary>
    /// Holds the nose attachment name while facing left; a left turn with an empty nose slot
    /// clears it.
    /// </summary>
    string noseLeft;

    void OnEnable()
    {
        Update();
        // Update runs first against the previous side, then the side is reset from the skeleton's
        // flip without moving any attachments.
        isRightPlace = !animation.Skeleton.flipX;
    }

    void Update()
    {
        CheckNeedCkeck();
        if (needCheck)
        {
            float trackTime = animation.state.GetCurrent(0).TrackTime;
            trackTime = trackTime % 3.6f;

            // For example, a track time of 5.0 becomes 1.4, which is inside the window, so the
            // left-facing slots are used.
            bool rightPlace = !(trackTime >= 1.3333f && trackTime <= 3f);
            if (rightPlace != isRightPlace)
            {
                SetRightFace(rightPlace);
            }
        }
    }

    void SetRightFace(bool right)
    {
        isRightPlace = right;
        if (isRightPlace)
        {
            // Each slot is copied only if it holds an attachment, but all five source slots are
            // then cleared regardless.
            if (animation.skeleton.FindSlot("GlassesLeft").Attachment != null)
                animation.skeleton.SetAttachment("Glasses", animation.skeleton.FindSlot("GlassesLeft").Attachment.Name);

            if (animation.skeleton.FindSlot("HatTop2").Attachment != null)
                animation.skeleton.SetAttachment("HatTop", animation.skeleton.FindSlot("HatTop2").Attachment.Name);

            if (animation.skeleton.FindSlot("MustacheLeft").Attachment != null)
                animation.skeleton.SetAttachment("Mustache", animation.skeleton.FindSlot("MustacheLeft").Attachment.Name);

            if(noseLeft != null)
                animation.skeleton.SetAttachment("NoseAtribute", noseLeft);

            if (animation.skeleton.FindSlot("HatBack2").Attachment != null)
                animation.skeleton.SetAttachment("HatBack", animation.skeleton.FindSlot("HatBack2").Attachment.Name);


            animation.skeleton.SetAttachment("GlassesLeft", null);
            animation.skeleton.SetAttachment("HatTop2", null);
            animation.skeleton.SetAttachment("MustacheLeft", null);
            animation.skeleton.SetAttachment("NoseAtributeLeft", null);
            animation.skeleton.SetAttachment("HatBack2", null);
        }
        else
        {
            if (animation.skeleton.FindSlot("Glasses").Attachment != null)
                animation.skeleton.SetAttachment("GlassesLeft", animation.skeleton.FindSlot("Glasses").Attachment.Name);

            if (animation.skeleton.FindSlot("HatTop").Attachment != null)
                animation.skeleton.SetAttachment("HatTop2", animation.skeleton.FindSlot("HatTop").Attachment.Name);

            if (animation.skeleton.FindSlot("Mustache").Attachment != null)
                animation.skeleton.SetAttachment("MustacheLeft", animation.skeleton.FindSlot("Mustache").Attachment.Name);


            // The nose name is stored instead of copied, so NoseAtributeLeft is never filled.
            if ( animation.skeleton.FindSlot("NoseAtribute").Attachment != null)
                noseLeft = animation.skeleton.FindSlot("NoseAtribute").Attachment.Name;
            else
                noseLeft = null;

            if (animation.skeleton.FindSlot("HatBack").Attachment != null)
                animation.skeleton.SetAttachment("HatBack2", animation.skeleton.FindSlot("HatBack").Attachment.Name);



            animation.skeleton.SetAttachment("Glasses", null);
            animation.skeleton.SetAttachment("HatTop", null);
            animation.skeleton.SetAttachment("Mustache", null);
            animation.skeleton.SetAttachment("NoseAtribute", null);
            animation.skeleton.SetAttachment("HatBack", null);
        }
    }

    void CheckNeedCkeck()
    {
        // The checks run left to right, so GetCurrent is reached only after the animation, its
        // state and its animation name are non-null; a track time of exactly 0 also skips the
        // swap.
        if (animation != null && animation.state != null && animation.AnimationName != null && animation.state.GetCurrent(0).TrackTime != 0)
        {
            needCheck = true;
        }
        else
            needCheck = false;
    }
}
