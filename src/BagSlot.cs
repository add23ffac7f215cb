/*
 * Bag slot that shows one item as an icon, with an aspect fitter matched to the sprite. The count
 * label's parent object is destroyed on Awake, and the overload that takes a chest slot does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BagSlot : SlotContainer
{

#pragma warning disable 0649
	public ItemData item;
	public Image icon;
	public AspectRatioFitter fitter;
#pragma warning restore 0649

	private void Awake()
	{
		// After this destruction completes, Unity makes lbl_count compare equal to null, so the
		// later label branches are skipped.
		Destroy(lbl_count.transform.parent.gameObject);
	}

	public override void SetItem(ItemData item, bool playAnim = true)
	{
		if (item != null)
		{
			this.item = item;
		}
		icon.sprite = item.item.GetIcon();
		// The ratio is sprite width over height, so bounds of 2 by 1 give an aspect ratio of 2.
		fitter.aspectRatio = icon.sprite.bounds.size.x / icon.sprite.bounds.size.y;
		icon.gameObject.SetActive(true);
		if (lbl_count != null)
		{
			lbl_count.text = item.count.ToString();
			lbl_count.gameObject.SetActive(true);
		}
		// The add animation plays only when the slot is visible in the hierarchy and the caller
		// asked for it.
		if (gameObject.activeInHierarchy && playAnim)
		{
			PlayAddAnimation();
		}
	}
	public override void SetItem(ItemData item, AbstractChestDropSlot parentSlot, bool playAnim = true)
	{
	}

	public override void Clear()
	{
		icon.gameObject.SetActive(false);
		if (lbl_count != null)
		{
			lbl_count.gameObject.SetActive(false);
		}
	}
}
