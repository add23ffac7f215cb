/*
 * Forwards a drop onto an inventory slot to the item panel's click handling, but only while
 * pressure touch is on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PressurePointerUpHandler : MonoBehaviour, IDropHandler
{
	InventoryElement element;

	void Start ()
	{
		element = GetComponent<InventoryElement> ();
	}

	public void OnDrop (PointerEventData eventData)
	{
		if (TouchBehaviour.PRESSURE_TOUCH) {
			// Acts only on occupied or blocked slots.
			if (element.item != null || InventoryItemsController.Instance.IsBlocked (element.slotNumber)) {
				InventoryItemsController.Instance.itemPanelController.OnClick (element);
			}
		}
	}
}
