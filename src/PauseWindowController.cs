/*
 * Debug actions: low energy, completing a collection, wiping saves, a test exception and quitting.
 * While this object is enabled the DebugPanel singleton is shown at its parent's origin; when it
 * is disabled the panel is scaled to zero.
 */
using UnityEngine;

/// <summary>
/// Дебаг панель
/// </summary>
public class PauseWindowController : MonoBehaviour
{

    public ItemBehaviour[] collectionItems;

	public void SetLowEnergy()
	{
        // Sets energy to 0.1, passing true as the second argument.
        Singleton<EnergyController>.Instance.SetEnergy(0.1f, true);
	}

    void OnEnable()
    {
        if (DebugPanel.Instance != null)
        {
            DebugPanel.Instance.transform.localScale = new Vector3(1f, 1f, 1f);
            DebugPanel.Instance.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
    }

    void OnDisable()
    {
        if (DebugPanel.Instance != null)
        {
            // A zero scale hides the panel while it stays active.
            DebugPanel.Instance.transform.localScale = Vector3.zero;
        }
    }

    public void CompleteCollection()
	{
		for(int i=0; i<collectionItems.Length; i++)
		{
            // Reports every configured item as collected through CollectionController, passing
            // false for the second argument.
            Singleton<CollectionController>.Instance.ItemCollect(collectionItems[i].ItemGUID, false);
		}
	}

    public void DeleteSaves()
    {
        Debug.Log("Delete saves");
        // The DB controller's coroutines are stopped and the controller is disabled after the
        // drop, and the application quits last.
        Singleton<DBController>.Instance.StopAllCoroutines();
        Singleton<DBController>.Instance.DropDB(false);
        Singleton<DBController>.Instance.enabled = false;
        Application.Quit();
    }

    public void ThrowException()
    {
        // Always throws.
        throw new System.Exception("TestException");
    }
    public void CloseGame()
    {
        Application.Quit();
    }
}
