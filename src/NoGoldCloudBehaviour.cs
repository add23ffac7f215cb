/*
 * Shows a hint cloud with either the gold or the crystal icon, plays a dog reaction sound and
 * CloudAnim, and then hides it through CloudAnimReverse when a 3.5 second countdown in Update runs
 * out.
 */
using UnityEngine;

public class NoGoldCloudBehaviour : MonoBehaviour
{
    public GameObject goldSprite;

    public GameObject crystalSprite;

    public Animator animator;

    private float timer;

    public void Show(bool gold)
    {
        // Skipped while layer 0 is in a transition named CloudAnim, so repeated calls don't
        // restart the sound or the timer.
        if (!animator.GetAnimatorTransitionInfo(0).IsName("CloudAnim"))
        {
            goldSprite.SetActive(gold);
            crystalSprite.SetActive(!gold);
            gameObject.SetActive(true);
            SoundsController.instance.PlayRandomSound(new AudioTypes[3] { AudioTypes.DOG_REACTION_2, AudioTypes.DOG_REACTION_3, AudioTypes.DOG_REACTION_4 });
            animator.Play("CloudAnim");
            timer = 3.5f;
        }
    }

    public void Hide()
    {
        if (!animator.GetAnimatorTransitionInfo(0).IsName("CloudAnimReverse"))
        {
            animator.Play("CloudAnimReverse");
        }
    }

    private void Update()
    {
        if (timer > 0f)
        {
            timer -= Time.deltaTime;
            if (timer <= 0f)
            {
                Hide();
            }
        }
    }
}
