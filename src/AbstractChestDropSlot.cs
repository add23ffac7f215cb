/*
 * Base class for chest-window slots that accept a dragged item. The pointer OnDrop reads the
 * shared ChestWindowDraggableObject.draggableItem and takes one of three paths. If the item is
 * dropped back on its own slot, it is re-seated. If the item matches the one already here, a
 * stacking path runs. Otherwise the dragged object moves into this slot and the source slot is
 * cleared, and the abstract OnDrop(from, item) then lets the subclass update the stored inventory
 * data. The SetItem overloads either reuse this slot's existing draggable object or instantiate
 * itemPrefab under parentForItem.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public abstract class AbstractChestDropSlot : SlotContainer, IDropHandler
{
    public GameObject itemPrefab;
    public ChestWindowDraggableObject currentItem;
    public Transform parentForItem;

    public abstract void OnDrop(AbstractChestDropSlot from, ItemData item);

    void Awake()
    {
        // The count label's parent object is destroyed here, so later checks of lbl_count != null
        // see a destroyed Unity object, which compares equal to null.
        Destroy(lbl_count.transform.parent.gameObject);
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Bag slots that InventoryItemsController reports as blocked refuse every drop.
        if (this is ChestWindowBagSlot && Singleton<InventoryItemsController>.Instance.IsBlocked(slotNumber))
        {
            return;
        }

        Transform tr = null;
        // The item was dropped on the slot it came from, so it is only snapped back to this slot's
        // position and chest scale, and no data changes.
        if (currentItem == ChestWindowDraggableObject.draggableItem && currentItem != null)
        {
            tr = currentItem.transform;
            tr.SetParent(transform);
            tr.position = transform.position;
            tr.localScale = currentItem.item.item.scaleInChest;
            return;
        }

        // Same item type on both sides: the stacking path, which always returns without running
        // the move below.
        if (currentItem != null && currentItem.item.item == ChestWindowDraggableObject.draggableItem.item.item)
        {
            int slt = ChestWindowDraggableObject.draggableItem.slot.slotNumber;
            var stackCount = ChestWindowDraggableObject.draggableItem.item.count +
                             (this is ChestWindowBagSlot? Singleton<InventoryItemsController>.Instance.GetItemsCountInInventory(slotNumber) : Singleton<InventoryItemsController>.Instance.GetItemsCountInChest(slotNumber));
            // The merge runs only when the summed count is below 1. For example, a dragged count
            // of 3 plus 2 already in the slot gives 5, so nothing is merged or moved.
            if (stackCount < 1)
            {
				Singleton<InventoryItemsController>.Instance.AddToSlot(this is ChestWindowBagSlot, slotNumber, ChestWindowDraggableObject.draggableItem.item.count);
				if (lbl_count != null)
				{
					lbl_count.text = (this is ChestWindowBagSlot? Singleton<InventoryItemsController>.Instance.GetItemsCountInInventory(slotNumber) : Singleton<InventoryItemsController>.Instance.GetItemsCountInChest(slotNumber)).ToString();
				}
                // slt was read before the dragged object is destroyed, because the source slot's
                // data is cleared by number.
                Singleton<InventoryItemsController>.Instance.ClearSlot(ChestWindowDraggableObject.draggableItem.slot is ChestWindowBagSlot, slt);
                Destroy(ChestWindowDraggableObject.draggableItem.gameObject);
                ChestWindowDraggableObject.draggableItem.slot.currentItem = null;
                ChestWindowDraggableObject.draggableItem = null;
            }
            return;
        }

        // Any item already in this slot is destroyed rather than sent back to the source slot.
        if (currentItem != null)
        {
            Destroy(currentItem.gameObject);
        }

        currentItem = ChestWindowDraggableObject.draggableItem;
        // The source slot is captured before currentItem.slot is reassigned, so it can still be
        // cleared and passed to the subclass.
        var slot = currentItem.slot;
        currentItem.slot.currentItem = null;
        slot.Clear();
        currentItem.slot = this;
        tr = currentItem.transform;
        tr.SetParent(transform);
        tr.position = transform.position;
        tr.localScale = currentItem.item.item.scaleInChest;
        
        // The visual move is done; the subclass now swaps the stored data between the source slot
        // and this one.
        OnDrop(slot, currentItem.item);
    }


    /// <summary>
    /// Unlike the overload below, a new object gets no slot assignment and a fixed scale of (1, 1,
    /// 0). An existing object is reactivated before its item is set.
    /// </summary>
    public override void SetItem(ItemData item, bool playAnim = true)
    {
        if (currentItem != null)
        {
            currentItem.gameObject.SetActive(true);
            currentItem.SetItem(item);
            return;
        }

        var guiItemGO = Instantiate(itemPrefab);
        guiItemGO.transform.SetParent(parentForItem);
        guiItemGO.transform.position = parentForItem.position;
        guiItemGO.transform.localScale = new Vector3(1, 1, 0);
        guiItemGO.transform.rotation = Quaternion.Euler(0, 0, 0);
        currentItem = guiItemGO.GetComponent<ChestWindowDraggableObject>();
        guiItemGO.GetComponent<ChestWindowDraggableObject>().SetItem(item);
        guiItemGO.SetActive(true);
    }

    /// <summary>
    /// A null item clears the slot. A new object gets slot = this before SetItem, because
    /// ChestWindowDraggableObject.SetItem reads the slot's label and animator.
    /// </summary>
    public override void SetItem(ItemData item, AbstractChestDropSlot parentSlot, bool playAnim = true)
    {
        if (item == null)
        {
            Clear();
            return;
        }

        if (currentItem != null)
        {
            currentItem.SetItem(item);
            currentItem.gameObject.SetActive(true);
            return;

        }

        var guiItemGO = Instantiate(itemPrefab);
        guiItemGO.transform.SetParent(parentForItem);
        guiItemGO.transform.position = parentForItem.position;
        guiItemGO.transform.localRotation = Quaternion.Euler(0, 0, 0);
        guiItemGO.GetComponent<ChestWindowDraggableObject>().slot = this;
        guiItemGO.GetComponent<ChestWindowDraggableObject>().SetItem(item);
        currentItem = guiItemGO.GetComponent<ChestWindowDraggableObject>();
        // Chest elements use the item's own scaleInChest; every other slot type uses 0.6.
        if (this is ChestWindowElement)
        {
            guiItemGO.transform.localScale = item.item.scaleInChest;
        }
        else
        {
            guiItemGO.transform.localScale = new Vector3(0.6f, 0.6f);
        }

        guiItemGO.SetActive(true);
    }
}
