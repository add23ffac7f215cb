/*
 * Bag slot inside the chest window that turns a drop into a swap on the inventory controller. It
 * picks a chest-to-bag or bag-to-bag swap by the type of the source slot, and it sets items
 * through the base overload with itself as the parent slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestWindowBagSlot : AbstractChestDropSlot
{
	public override void OnDrop(AbstractChestDropSlot slotFrom, ItemData item)
	{
		// A ChestWindowElement source is treated as a chest slot, and any other source as another
		// bag slot.
		if(slotFrom is ChestWindowElement)
		{
			Singleton<InventoryItemsController>.Instance.ReplaceBagSlotAndChestSlot(slotFrom.slotNumber, slotNumber);
		}
		else
		{
			Singleton<InventoryItemsController>.Instance.ReplaceBagSlotAndBagSlot(slotFrom.slotNumber, slotNumber);
		}
	}

	public override void Clear()
	{
		if (lbl_count != null)
		{
			lbl_count.gameObject.SetActive(false);
		}
		if (currentItem != null)
		{
			currentItem.gameObject.SetActive(false);
		}
	}

	public override void SetItem(ItemData item, bool playAnim = true)
	{
		base.SetItem(item, this, playAnim);
	}
}
