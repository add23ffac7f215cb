using UnityEngine;

public class SaveBehaviour : MonoBehaviour
{
	internal bool Search()
	{
		MonoBehaviour[] mBs = GetComponents<MonoBehaviour>();
		foreach (MonoBehaviour mb in mBs)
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
