/*
 * Flips a cursor flag on each click and opens the sticker tutorial when the flag turns on.
 * Disabling the object always closes the tutorial, whatever the flag holds.
 */
using UnityEngine;

public class DailyBonusSticker : MonoBehaviour
{
    public bool isCursor = false;
    public StickerTutorial stickerTutorial;
    #region METHODS

    public void Click()
    {
        isCursor = !isCursor;
        if(isCursor)
            ShowArrow();
    }
    void OnDisable()
    {
        HideArrow();
    }

    void ShowArrow()
    {
        stickerTutorial.OnOpen();
    }

    void HideArrow()
    {
        stickerTutorial.OnClose();
    }
    #endregion
}
