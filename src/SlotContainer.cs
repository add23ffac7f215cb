/*
 * Base class for inventory and chest slots. It holds the slot number, the blocking overlays, a
 * count label and an animator with configurable state names; subclasses supply the two SetItem
 * forms and Clear.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class SlotContainer : MonoBehaviour
{
    public int slotNumber;
    public GameObject[] blockGO;
    public Animator animator;
    public Text lbl_count;

    public string animNameIn = "In";
    public string animNameOut = "Out";
    public string animNameAddItem = "AddItem";
    
    public abstract void SetItem(ItemData item, bool playAnim = true);
    public abstract void SetItem(ItemData item, AbstractChestDropSlot parentSlot, bool playAnim = true);
    public abstract void Clear();

    public void PlayAddAnimation()
    {
        // Restarts the add animation from time 0 on layer 0, so repeated adds replay it.
        animator.Play(animNameAddItem, 0, 0);
    }

    public void Show()
    {
        animator.Play(animNameIn);
        // Applies the In state at once rather than on the next frame.
        animator.Update(Time.deltaTime);

    }

    public void Hide()
    {
        animator.Play(animNameOut);
    }

    public void SetBlocked(bool isBlocked)
    {
        foreach (var o in blockGO)
        {
            // Each blocking overlay is shown when the slot is blocked and hidden otherwise.
            o.SetActive(isBlocked);
        }
    }
}
