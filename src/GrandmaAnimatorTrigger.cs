/*
 * Makes grandma react when something enters this collider: she jumps if any achievement is
 * completed, otherwise she speaks, and she goes idle on exit. wasTriggered remembers presence
 * inside the collider. When DisableOnSleep subscribes to wake-up, the same reaction replays after
 * sleep ends.
 */
using UnityEngine;

public class GrandmaAnimatorTrigger : Singleton<GrandmaAnimatorTrigger>
{
	private bool wasTriggered;
	public bool DisableOnSleep = true;

	public GrandmaAnimatorTrigger()
	{
		Instance = this;
	}

	private void Awake()
	{
		this.transform.position = new Vector3(this.transform.position.x,
			this.transform.position.y, this.transform.position.z + 1);
		this.transform.position = new Vector3(this.transform.position.x,
			this.transform.position.y, this.transform.position.z - 1);

		if (DisableOnSleep)
		{
			SleepController.OnWakeUpStatic += SleepControllerOnOnWakeUp;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		SleepController.OnWakeUpStatic -= SleepControllerOnOnWakeUp;
	}

	private void SleepControllerOnOnWakeUp()
	{
		if (wasTriggered)
		{
			if (GrandmaCharacterController.Instance == null)
				return;
			if (AchievementsController.instance.HaveCompletedAchievements())
			{
				GrandmaCharacterController.Instance.StartJump();
			}
			else
			{
				GrandmaCharacterController.Instance.StartSpeak();
			}
		}
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		wasTriggered = true;
		// While sleeping, entry only records presence; the wake-up handler plays the reaction
		// later.
		if (SleepController.Instance.IsSleeping)
			return;
		if (GrandmaCharacterController.Instance == null)
			return;
		if (AchievementsController.instance.HaveCompletedAchievements())
		{
			GrandmaCharacterController.Instance.StartJump();
		}
		else
		{
			GrandmaCharacterController.Instance.StartSpeak();
		}
	}

	public void OnTriggerExit2D(Collider2D other)
	{
		wasTriggered = false;
		// With no grandma instance, exit still clears the flag but does nothing else.
		if (GrandmaCharacterController.Instance == null)
			return;

		GrandmaCharacterController.Instance.StartIdle();
	}
}
