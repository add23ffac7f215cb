/*
 * Passes 2D trigger entries on to the base animator trigger, except while the tutorial reports
 * chests as blocked.
 */
using UnityEngine;

public class ChestPopupTrigger : SimpleAnimatorTrigger
{
	public override void OnTriggerEnter2D(Collider2D other)
	{
		if (TutorialController.ChestBlocked())
			return;
		base.OnTriggerEnter2D(other);
	}
}
