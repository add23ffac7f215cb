using UnityEngine;

/// <summary>
/// The "back to the bag" sign over a placed beacon. It is shown while the dog stands by the
/// beacon; a tap on the beacon then returns it (UseableItemController.ChechTouchToBeacon).
/// </summary>
public class ReturnToBagButtonBehaviour : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
