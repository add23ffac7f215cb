using UnityEngine;

/// <summary>
/// A world marker the player can tap. While one is held, the touch does not steer the dog;
/// releasing the touch removes it.
/// </summary>
public class PointerBehaviour : MonoBehaviour
{
    public static PointerBehaviour currentClicked;

    public static void RemoveClicked()
    {
        if (currentClicked != null)
            Destroy(currentClicked.gameObject);
        currentClicked = null;
    }

    void OnMouseDown()
    {
        currentClicked = this;
    }

    void OnDestroy()
    {
        if (currentClicked == this)
            currentClicked = null;
    }
}
