/*
 * Shows the achievement progress bar while something is inside this collider, the dog is awake and
 * the dog is in Normal movement. Entry subscribes to the dog's state changes and exit unsubscribes
 * and hides the bar. The state handler hides the bar when the dog leaves Normal and reshows it on
 * return, if the dog is still inside and awake. The wake-up handler reshows the bar when the dog
 * is inside.
 */
using UnityEngine;

public class GrandmaQuestTrigger : Singleton<GrandmaQuestTrigger> {

	public ProgressBarController progressBarAchievement;
	private bool wasTriggered;

	public GrandmaQuestTrigger()
	{
		Instance = this;
	}

	private void Awake()
	{
		SleepController.OnWakeUpStatic += SleepControllerOnOnWakeUp;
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
			// Wake-up alone is not enough; the dog must also be in Normal movement.
			if (SleepController.Instance.IsSleeping || DogBehaviour.instance.state != MovementState.Normal)
				return;
			progressBarAchievement.SetProgressBarActive(true);
			progressBarAchievement.SetProgressBarValue(0f, -1f);
		}
	}

	public void Action()
	{
	}
    
	public void OnTriggerEnter2D(Collider2D other)
	{
		// The subscription is paired with the exit's unsubscribe; two entries without an exit
		// would add the handler twice.
		DogBehaviour.instance.OnStateChange += DogBehaviourOnOnStateChange;
		wasTriggered = true;
		// While sleeping or not Normal, the bar stays hidden, but the flag and subscription remain
		// so a later change can show it.
		if (SleepController.Instance.IsSleeping || DogBehaviour.instance.state != MovementState.Normal)
		    				return;
		
		progressBarAchievement.SetProgressBarActive(true);
		progressBarAchievement.SetProgressBarValue(0f, -1f);

	}

	public void OnTriggerExit2D(Collider2D other)
	{
		wasTriggered = false;
		DogBehaviour.instance.OnStateChange -= DogBehaviourOnOnStateChange;
		progressBarAchievement.SetProgressBarActive(false);
	}

	private void DogBehaviourOnOnStateChange(MovementState movementState)
	{
		if (movementState != MovementState.Normal)
		{
			// Hides only an active bar, so repeated non-Normal changes do nothing extra.
			if (progressBarAchievement.gameObject.activeInHierarchy)
			{
				progressBarAchievement.SetProgressBarActive(false);
			}
		}

		if (movementState == MovementState.Normal)
		{
			if (!progressBarAchievement.gameObject.activeInHierarchy && !SleepController.Instance.IsSleeping)
			{
				// Guards against showing the bar after the dog has left the area.
				if (!wasTriggered)
					return;
				progressBarAchievement.SetProgressBarActive(true);
				progressBarAchievement.SetProgressBarValue(0f, -1f);
			}
		}
	}
    
}
