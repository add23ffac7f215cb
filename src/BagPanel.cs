/*
 * Mirrors the inventory controller's slot contents and block states onto a list of slot
 * containers. On enable it clears every container, fills them from the controller's current items,
 * applies each container's block flag, and then subscribes to item and block change events so that
 * later edits update single containers. Show and Hide forward to every container.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BagPanel : MonoBehaviour
{
	public List<SlotContainer> slots;

	private void OnEnable()
	{
		slots.ForEach(slot => slot.Clear());
		// Item keys are used directly as indexes into slots, so every key must be a valid list
		// index. Passing false skips the add animation during this bulk fill.
		Singleton<InventoryItemsController>.Instance.inventoryItems.ToList().ForEach(pair => slots[pair.Key].SetItem(pair.Value, false));
		slots.ForEach(container =>
		{
			container.SetBlocked(Singleton<InventoryItemsController>.Instance.IsBlocked(container.slotNumber));
		});
		Singleton<InventoryItemsController>.Instance.OnInventoryItemsChange += InstanceOnOnInventoryItemsChange;
		Singleton<InventoryItemsController>.Instance.OnChangeBlockOfInventorySlot += InstanceOnOnChangeBlockOfInventorySlot;
	}

	/// <summary>
	/// The slot argument is a list index, and position becomes the active state of every block
	/// overlay on that container.
	/// </summary>
	private void InstanceOnOnChangeBlockOfInventorySlot(int slot, bool position)
	{
		var targetSlots = slots[slot];
		for (var i = 0; i < targetSlots.blockGO.Length; i++)
		{
			 targetSlots.blockGO[i].SetActive(position);
		}
	}

	private void OnDisable()
	{
		Singleton<InventoryItemsController>.Instance.OnInventoryItemsChange -= InstanceOnOnInventoryItemsChange;
	}

	public void Show()
	{
		slots.ToList().ForEach(slot => slot.Show());
	}

	public void Hide()
	{
		slots.ToList().ForEach(slot => slot.Hide());
	}

	/// <summary>
	/// The target is found by matching slotNumber rather than by list index. A null item clears
	/// that container, and anything else is set with the default animation.
	/// </summary>
	private void InstanceOnOnInventoryItemsChange(int i, ItemData itemData)
	{
		if (itemData == null)
		{
			slots.FirstOrDefault(container => container.slotNumber == i).Clear();
			return;
		}
		slots.FirstOrDefault(container => container.slotNumber == i).SetItem(itemData);
	}
}
