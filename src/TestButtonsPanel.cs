/*
 * Debug buttons that jump by offset index: GoToChestLocation(2) opens location 12 and
 * GoToTaskLocation(2) opens 22.
 */
using UnityEngine;
using NorbeLor;

public class TestButtonsPanel : MonoBehaviour {

    public void GoToChestLocation(int i)
    {
        Singleton<LevelController>.Instance.GoToLocation(i + 10);
    }

    public void GoToTaskLocation(int i)
    {
        // Task jumps happen only while task locations are enabled and the current task is STARTED.
        if (TaskLocationController.IsTaskLocationsEnabled() && Singleton<TaskLocationController>.Instance.GetStateOfCurrentTask() == TaskLocationState.STARTED)
        {
            Singleton<LevelController>.Instance.GoToLocation(i + 20);
        }
    }
}
