/*
 * Toggles a sticker built on a Spine skeleton between open and closed, with "In" and "Out"
 * animations and matching sounds played through SoundsController.instance. Start hides the
 * attachments of the listed slots and leaves the sticker closed. Opening shows the "Place"
 * attachment and the content, and Disable clears both and deactivates the object.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class SpineTopSticker : MonoBehaviour
{
    public SkeletonAnimation SkeletonAnimation;
    public Animator animator;
    public List<string> disableToDIsable;
    public GameObject content;
    /// <summary>
    /// Starts true, but Start sets it to false, so the first Click opens the sticker.
    /// </summary>
    private bool isOpened = true;

    private void Start()
    {
        disableToDIsable.ForEach(s => SkeletonAnimation.skeleton.SetAttachment(s, null));
        if (isOpened)
        {
            isOpened = false;
        }
    }

    private void OnEnable()
    {
    }

    public void Click()
    {
        if (isOpened)
        {
            isOpened = false;
            SkeletonAnimation.AnimationName = "Out";
            SoundsController.instance.PlaySoundSecondary(AudioTypes.STICKER_CLOSE);
        }
        else
        {
            isOpened = true;
            SkeletonAnimation.AnimationName = "In";
            SoundsController.instance.PlaySoundSecondary(AudioTypes.STICKER_OPEN);
            // Advances the skeleton one step after the animation switch, before the Place
            // attachment is set.
            SkeletonAnimation.Update(Time.deltaTime);
            SkeletonAnimation.skeleton.SetAttachment("Place", "png/Place");
            content.SetActive(true);
        }
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        isOpened = false;
        SkeletonAnimation.skeleton.SetAttachment("Place", null);
        content.SetActive(false);
        gameObject.SetActive(false);
    }
}
