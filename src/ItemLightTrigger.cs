/*
 * Tells the light controller to start or stop watching the parent item as visibility changes, but
 * only while the item is in the world. Start applies the current visibility of the item's sprite
 * once.
 */
using UnityEngine;

public class ItemLightTrigger : MonoBehaviour
{
	private ItemBehaviour item;

	#region Unity methods
	void Awake()
	{
		// Needs a parent with an ItemBehaviour; it is cached here so that Start can read it.
		item = transform.parent.GetComponent<ItemBehaviour>();
	}

	void Start()
	{
		if (item.SpriteRenderer.isVisible)
			OnBecameVisible();
		else
			OnBecameInvisible();
	}
	#endregion

	public void OnBecameVisible()
	{
		if (item.state == ItemBehaviour.ItemState.InWorld && LightController.Instance != null)
			LightController.Instance.StartLookOnItem(item);
	}

	public void OnBecameInvisible()
	{
		if (item.state == ItemBehaviour.ItemState.InWorld && LightController.Instance != null)
			LightController.Instance.StopLookOnItem(item);
	}
}
