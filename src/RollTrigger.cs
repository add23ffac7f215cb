/*
 * Opens only once RollController reports wasOpened, in addition to the base rule.
 */
using UnityEngine;

public class RollTrigger : WorldButtonTrigger
{
	protected override bool CanOpen()
	{
		return base.CanOpen() && RollController.instance.wasOpened;
	}
}
