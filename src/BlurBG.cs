/*
 * The blurred background behind a popup: shown while the popup is enabled and hidden when it is
 * disabled. A popup that hands over to another one (the alert opening the crystal shop) clears
 * disableInNextTime, so the background stays up once for the next popup.
 */
using UnityEngine;

public class BlurBG : MonoBehaviour
{
    public GameObject background;
    public bool disableInNextTime = true;

    void OnEnable()
    {
        if (background != null)
            background.SetActive(true);
    }

    void OnDisable()
    {
        if (!disableInNextTime)
        {
            disableInNextTime = true;
            return;
        }
        if (background != null)
            background.SetActive(false);
    }
}
