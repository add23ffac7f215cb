/*
 * Gates a world button on the task-location state: CanOpen adds a state match to the base check
 * unless task locations are disabled, and a state-change event re-shows an already triggered
 * button once the states match.
 */
using ExEvent;
using UnityEngine;
using Random = System.Random;

public class LocationTaskTrigger : WorldButtonTrigger {

    public TaskLocationState stateForEnable;

	[ExEventHandler(typeof(TaskLocationEvents.OnTaskLocationStateChange))]
	public void OnLocationStateChage(TaskLocationEvents.OnTaskLocationStateChange e)
	{
		if (e.newValue == stateForEnable) {
			if (wasTriggered && CanOpen())
			{
                ShowButton();
			}
		}
	}

	protected override bool CanOpen()
    {
        return base.CanOpen() && (!TaskLocationController.IsTaskLocationsEnabled() || Singleton<TaskLocationController>.Instance.GetStateOfCurrentTask() == stateForEnable);
    }
}
