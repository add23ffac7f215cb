/*
 * A chest slot. A drop asks InventoryItemsController to swap data, either chest with chest or bag
 * with chest. The bag-chest call takes this chest slot's number first. Clear hides the label and
 * item object instead of destroying them, so a later SetItem reuses the object. The one-argument
 * SetItem always goes through the parent-slot overload, so the icon gets its slot and chest scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChestWindowElement : AbstractChestDropSlot
{
	public override void OnDrop(AbstractChestDropSlot slotFrom, ItemData item)
	{
		if (slotFrom is ChestWindowElement)
		{
			Singleton<InventoryItemsController>.Instance.ReplaceChestSlotAndChestSlot(slotFrom.slotNumber, slotNumber);
		}
		else
		{
			Singleton<InventoryItemsController>.Instance.ReplaceBagSlotAndChestSlot(slotNumber, slotFrom.slotNumber);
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
		SetItem(item, this, playAnim);
	}
}
