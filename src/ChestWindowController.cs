/*
 * Controls the chest window. It fills the ChestWindowElement array from
 * InventoryItemsController.chestItems and subscribes to OnChestItemsChange, so element i is
 * refreshed whenever chest slot i changes. Show and Hide play the In and Out states on the window
 * and button animators and show or hide the bag panel. A forced close ends any drag in progress,
 * then hides the content behind the mask.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChestWindowController : AbstractWindow<ChestWindowController>
{
    public Animator animator;
    public GameObject content;
    public BagPanel bagPanel;
    public ChestWindowElement[] elements;
    public Animator buttonAnimator;
    public UnityEngine.UI.Mask mask;
    public UnityEngine.UI.Image maskImage;
    
    public ChestWindowController()
    {
        // The singleton is assigned in the constructor, so it exists when Unity creates the
        // component, before Awake.
        Singleton<ChestWindowController>.Instance = this;
    }
	
    void Awake()
    {
        // Every element is cleared first, so slots with no entry in chestItems appear empty.
        elements.ToList().ForEach(element => element.Clear());
        Singleton<InventoryItemsController>.Instance.chestItems.ToList().ForEach(
		pair =>
		{
			// Key -1 is skipped; every other key is used directly as an index into elements.
			if (pair.Key != -1)
			{
				elements[pair.Key].SetItem(pair.Value, false);
			}
		});
        Singleton<InventoryItemsController>.Instance.OnChestItemsChange += InstanceOnOnChestItemsChange;
    }

    void InstanceOnOnChestItemsChange(int i, ItemData itemData)
    {
        elements[i].SetItem(itemData);
    }

    protected override void OnForceClose()
    {
        SoundsController.instance.OnWindoworPauseClose(false);
        if (ChestWindowDraggableObject.draggableItem != null)
        {
            // Ending the drag resets the static draggableItem and raycast blocking, so no item is
            // left stuck mid-drag when the window closes.
            ChestWindowDraggableObject.draggableItem.OnEndDrag(new PointerEventData(EventSystem.current));
        }
        DisableContent();
        EnableMask();
    }
    
    public override void Hide()
    {
        base.Hide();
        animator.Play("Out");
        bagPanel.Hide();
        buttonAnimator.Play("Out");
        // Updating by one frame's delta applies the first frame of the new state immediately.
        buttonAnimator.Update(Time.deltaTime);
    }

    protected override void ContinueShow()
    {
        gameObject.SetActive(true);
        animator.Play("In");
        buttonAnimator.Play("In");
        buttonAnimator.Update(Time.deltaTime);
        bagPanel.Show();
        animator.Update(Time.deltaTime);
        elements.ToList().ForEach(
            element =>
            {
                element.animator.Update(Time.deltaTime);
            });
    }

	public override void Show()
	{
		// When TutorialController.OnChestShow returns true, the window is not shown.
		if (TutorialController.OnChestShow())
		{
			return;
		}

		base.Show();
	}

    public void Disable()
    {
        OnHide();
        gameObject.SetActive(false);
    }
    
    public void EnableContent()
    {
        content.SetActive(true);
    }
    
    public void DisableContent()
    {
        content.SetActive(false);
    }
    
    public void EnableMask()
    {
        mask.enabled = true;
        maskImage.enabled = true;
    }
    
    public void DisableMask()
    {
        mask.enabled = false;
        maskImage.enabled = false;
    }
}
