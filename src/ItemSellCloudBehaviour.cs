/*
 * Plays the cloud animation when any 2D collider enters this trigger and the reverse animation
 * when one exits; showing is skipped while the bag holds items.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class ItemSellCloudBehaviour : MonoBehaviour
{
    public Animator anim;

    public void HideAndDisable()
    {
        Hide();
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        Show();
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        Hide();
    }

    public void Hide()
    {
        anim.Play("CloudAnimReverse");
    }

    public void Show()
    {
        // Hide has no such check, so an exit always plays the reverse animation.
        if (BagController.Instance.HaveItems())
            return;
        anim.gameObject.SetActive(true);
        anim.Play("CloudAnim");
    }

}
