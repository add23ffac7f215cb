/*
 * Opens only when LeoBlocked() is false and the bag has items; instance is set in the constructor.
 */
using UnityEngine;

public class TrashButtonTrigger : WorldButtonTrigger
{
	public static TrashButtonTrigger instance;
	public TrashButtonTrigger()
	{
		instance = this;
	}

	protected override bool CanOpen()
	{
		if (TutorialController.LeoBlocked())
			return false;
		
		if (!BagController.Instance.HaveItems())
			return false;
		return base.CanOpen();
	}
}
