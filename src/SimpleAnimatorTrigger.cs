/*
 * Base world trigger that shows a progress bar while something is inside, the dog is awake, the
 * dog is in Normal movement and CanOpen allows it. Subclasses override CanOpen to add conditions.
 * Entry sets wasTriggered and subscribes to the dog's state changes. Exit clears the flag,
 * unsubscribes and hides the bar. Wake-up and state changes reshow the bar when every condition
 * holds again.
 */
using UnityEngine;

public class SimpleAnimatorTrigger : MonoBehaviour
{
	public string OnEnterTrigger;
	public string OnExitTrigger;
	protected bool wasTriggered;
	public ProgressBarController progressBar;
	public bool DisableOnSleep = true;

	private void Awake()
	{
		// Shifts one unit right here and back in Start, so the object returns to its placed
		// position.
		this.transform.position = new Vector3(this.transform.position.x + 1,
			this.transform.position.y, this.transform.position.z);

		if (DisableOnSleep)
		{
			SleepController.OnWakeUpStatic += SleepControllerOnOnWakeUp;
		}
	}

	private void OnDestroy()
	{
		SleepController.OnWakeUpStatic -= SleepControllerOnOnWakeUp;
	}

	/// <summary>
	/// Re-applies CanOpen and the movement check, since either can change while sleeping.
	/// </summary>
	protected virtual void SleepControllerOnOnWakeUp()
	{
		if (wasTriggered)
		{
			if (!CanOpen())
				return;
			if (DogBehaviour.instance.state != MovementState.Normal)
				return;
			progressBar.SetProgressBarActive(true);
			progressBar.SetProgressBarValue(0f, -1f);
		}
	}

	private void Start()
	{
		this.transform.position = new Vector3(this.transform.position.x - 1,
			this.transform.position.y, this.transform.position.z);
	}

	protected virtual bool CanOpen()
	{
		return true;
	}

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		// A refused entry sets no flag and adds no subscription; the exit's unsubscribe then
		// removes nothing, which C# allows.
		if (!CanOpen())
			return;
		wasTriggered = true;
		DogBehaviour.instance.OnStateChange += DogBehaviourOnOnStateChange;
		// Sleeping keeps the flag and subscription so the wake-up handler can show the bar.
		if (SleepController.Instance.IsSleeping)
		    return;
		if (DogBehaviour.instance.state != MovementState.Normal)
			return;
		progressBar.SetProgressBarActive(true);
		progressBar.SetProgressBarValue(0f, -1f);
	}

	public virtual void OnTriggerExit2D(Collider2D other)
	{
		wasTriggered = false;
		DogBehaviour.instance.OnStateChange -= DogBehaviourOnOnStateChange;
		progressBar.SetProgressBarActive(false);
	}

	protected virtual void DogBehaviourOnOnStateChange(MovementState movementState)
	{
		// Returns early if progressBar is null, before either branch runs.
		if (progressBar == null)
			return;
		if (movementState != MovementState.Normal)
		{
			if (progressBar.gameObject.activeInHierarchy)
			{
				progressBar.SetProgressBarActive(false);
			}
		}

		if (movementState == MovementState.Normal)
		{
			// Shows the bar again only if it is hidden, the dog is awake, the dog is still inside
			// and CanOpen allows it.
			if (!progressBar.gameObject.activeInHierarchy && !SleepController.Instance.IsSleeping && wasTriggered)
			{
				if (!CanOpen())
					return;
				progressBar.SetProgressBarActive(true);
				progressBar.SetProgressBarValue(0f, -1f);
			}
		}
	}
}
