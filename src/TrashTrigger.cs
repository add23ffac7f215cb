/*
 * Shows the sell progress bar while something is inside this collider, the tutorial does not block
 * it, the bag has items and the dog is awake and in Normal movement. It repeats the flag and
 * subscription flow of SimpleAnimatorTrigger inline rather than inheriting it. StartSell empties
 * the bag with RemoveAllFromBag.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class TrashTrigger : MonoBehaviour
{
	public static TrashTrigger instance;
	public string OnEnterTrigger;
	public string OnExitTrigger;
	/// <summary>
	/// Public, so other code can read whether the dog is currently inside.
	/// </summary>
	public bool wasTriggered;
	public ProgressBarController progressBar;
	public bool DisableOnSleep = true;

	private void Awake()
	{
		instance = this;
		this.transform.position = new Vector3(this.transform.position.x + 1,
			this.transform.position.y, this.transform.position.z);

		if (DisableOnSleep)
		{
			SleepController.OnWakeUpStatic += SleepControllerOnOnWakeUp;
		}

		this.transform.position = new Vector3(this.transform.position.x - 1,
			this.transform.position.y, this.transform.position.z);
	}

	private void OnDestroy()
	{
		SleepController.OnWakeUpStatic -= SleepControllerOnOnWakeUp;
	}

	private void SleepControllerOnOnWakeUp()
	{
		// On wake-up, checks only the movement state before showing the bar.
		if (wasTriggered)
		{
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

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		// A blocked tutorial or an empty bag returns before the flag and subscription, so nothing
		// reacts until the next entry.
		if (TutorialController.LeoBlocked())
			return;
		
		if (!BagController.Instance.HaveItems())
			return;
		
		wasTriggered = true;
		DogBehaviour.instance.OnStateChange += DogBehaviourOnOnStateChange;
		// Sleeping keeps the flag and subscription so the bar can appear after waking.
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

	private void DogBehaviourOnOnStateChange(MovementState movementState)
	{
		if (movementState != MovementState.Normal)
		{
			if (progressBar.gameObject.activeInHierarchy)
			{
				progressBar.SetProgressBarActive(false);
			}
		}

		if (movementState == MovementState.Normal)
		{
			if (!progressBar.gameObject.activeInHierarchy && !SleepController.Instance.IsSleeping && wasTriggered)
			{
				// Bag contents are rechecked because they may have been sold while the dog stood
				// inside.
				if (!BagController.Instance.HaveItems())
					return;
				progressBar.SetProgressBarActive(true);
				progressBar.SetProgressBarValue(0f, -1f);
			}
		}
	}

	public void StartSell()
	{
		BagController.Instance.RemoveAllFromBag();
	}
}
