/*
 * Hides the share and rate-us buttons each time the end-game UI is enabled.
 */
using UnityEngine;

public class EndGameUi : MonoBehaviour {

    public GameObject shareButton;
    public GameObject rateUsButton;

    void OnEnable()
    {
        shareButton.SetActive(false);
        rateUsButton.SetActive(false);
    }
}
