/*
 * Calls AddAll on Awake only when a component on the same object implements ISaveObjectOnPause.
 */
using UnityEngine;

public class SaveBehaviour : MonoBehaviour
{
	internal bool Search()
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			if (mb is ISaveObjectOnPause)
			{
				return true;
			}
		}
		return false;
	}

    private void AddAll()
    {
    }

    void Awake()
	{
		if (!Search()) return;
		AddAll();
	}
}
