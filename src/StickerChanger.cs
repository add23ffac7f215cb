/*
 * Switches a sticker between its uncompleted and completed looks: each enable resets it and
 * restarts ChangeStatus, Change reveals the completed state, and Close hides the parent object.
 */
using UnityEngine;

public class StickerChanger : MonoBehaviour
{
    public GameObject completeButton;
    public GameObject completedImage;
    public GameObject uncompleted;
    public Animator animator;

    public void Change()
    {
        this.completeButton.SetActive(true);
        // Advances the freshly activated button's animator by one frame right away.
        this.completeButton.GetComponent<Animator>().Update(Time.deltaTime);
        this.uncompleted.SetActive(false);
        this.completedImage.SetActive(true);
    }

    public void Close()
    {
        this.transform.parent.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        this.uncompleted.SetActive(true);
        this.completedImage.SetActive(false);
        animator.Play("ChangeStatus");
        // Update(0) applies the first pose of ChangeStatus immediately, without waiting for the
        // next frame.
        animator.Update(0);
    }
}
