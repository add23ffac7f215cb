/*
 * HideStateFix suppresses the base enter handling and ShowStateFix suppresses the base exit
 * handling.
 */
using Object = UnityEngine.Object;

public class ExtendedAnimatorTrigger : SimpleAnimatorTrigger
{

	public bool ShowStateFix;
	public bool HideStateFix;

	public override void OnTriggerEnter2D(UnityEngine.Collider2D other)
	{
		if (!HideStateFix)
		{
			base.OnTriggerEnter2D(other);
		}
	}

	public override void OnTriggerExit2D(UnityEngine.Collider2D other)
	{
		if (!ShowStateFix)
		{
			base.OnTriggerExit2D(other);
		}
	}
}
