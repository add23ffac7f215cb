/*
 * Action forwards to the linked itemBehaviour's OnCenterFlyAnimation, without any checks.
 */
using UnityEngine;

public class ItemBehaviourAnimationTrigger : MonoBehaviour {

	public ItemBehaviour itemBehaviour;

	public void Action()
	{
		itemBehaviour.OnCenterFlyAnimation();
	}
}
