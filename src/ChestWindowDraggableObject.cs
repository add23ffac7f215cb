/*
 * A draggable item icon inside a chest window slot. Only one drag runs at a time, tracked in the
 * static draggableItem. OnBeginDrag moves the icon under parentForDrag and stops it blocking
 * raycasts, so the slot under the pointer gets OnDrop. OnEndDrag moves the icon back under its
 * slot's parentForItem, which may be a new slot if a drop changed slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChestWindowDraggableObject : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Set when a drag begins and cleared at its end or by a stacking drop; slots read it in
    /// OnDrop.
    /// </summary>
    public static ChestWindowDraggableObject draggableItem;

    private Vector3 startPosition;
    public AbstractChestDropSlot slot;
    /// <summary>
    /// The slot at drag start, compared in OnEndDrag to learn whether a drop moved the item.
    /// </summary>
    public AbstractChestDropSlot prentSlot;
    public CanvasGroup canvasGroup;
    public ItemData item;
    public Transform parentForDrag;
    public Image icon;
    public AspectRatioFitter fitter;

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (draggableItem != null)
        {
            return;
        }

        draggableItem = this;
        prentSlot = slot;
        startPosition = transform.position;
        transform.parent = parentForDrag;
        transform.localScale = new Vector3(1f, 1f, 1f);
        // Lets raycasts pass through the dragged icon to the drop slot beneath it.
        canvasGroup.blocksRaycasts = false;
		SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_TAKE_BAG);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (prentSlot == slot)
        {
            transform.position = startPosition;
        }

        transform.parent = slot.parentForItem;
		// The scale depends on whether the icon now sits under a ChestWindowElement: chest scale
		// there, 0.6 elsewhere.
		transform.localScale = GetComponentInParent<ChestWindowElement>() != null? item.item.scaleInChest : new Vector3(0.6f, 0.6f);
        transform.localPosition = Vector3.zero;
        draggableItem = null;
        canvasGroup.blocksRaycasts = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = Camera.main.ScreenToWorldPoint(eventData.position);
    }

    public void SetItem(ItemData item)
    {
		this.item = item;
        icon.sprite = item.item.GetIcon();
        // The aspect ratio is taken from the sprite bounds; for example, bounds of 2 by 1 give 2.
        fitter.aspectRatio = icon.sprite.bounds.size.x/icon.sprite.bounds.size.y;
		if (slot.lbl_count != null)
		{
			slot.lbl_count.text = item.count.ToString();
		}

        icon.gameObject.SetActive(true);
        if (slot.lbl_count != null)
        {
            slot.lbl_count.gameObject.SetActive(true);
        }

        // The add animation plays only when the icon is active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            slot.PlayAddAnimation();
        }
    }
}
