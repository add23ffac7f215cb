/*
 * Refuses while TutorialController.ChestBlocked() is true, otherwise uses the base rule.
 */
using UnityEngine;

public class TopChestTrigger : WorldButtonTrigger
{
	protected override bool CanOpen()
	{
		if (TutorialController.ChestBlocked())
			return false;
		return base.CanOpen();
	}
}
