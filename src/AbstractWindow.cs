/*
 * Base of the game's windows. Show registers the window as opened in InterfaceController, moves
 * the sound to the window snapshot, hides the HUD panels for windows on the popup canvas, raises
 * UIEvents.OnWindowShow and then lets the subclass show itself through ContinueShow. Hide starts
 * the close (the sound goes back to the game); the subclass calls OnHide when its close animation
 * is done, which unregisters the window, brings the HUD panels back after the last window and
 * raises UIEvents.OnWindowHide.
 * OnForceClose does the same at once, without animation; the application pause uses it.
 */
using UnityEngine;

public abstract class AbstractWindow<T> : Singleton<T> where T : AbstractWindow<T>
{
    public AudioTypes openSound = AudioTypes.NONE;

    private bool isOpened;

    protected AbstractWindow()
    {
        Instance = (T)this;
    }

    public virtual void OnEnable()
    {
        // A window on the popup canvas draws over the popups opened before it.
        if (IsPopupCanvasPopup())
            transform.SetAsLastSibling();
    }

    public virtual void OnDisable()
    {
        // A window deactivated without closing (its parent went away, say) must not keep the
        // game counted as in a window.
        if (isOpened)
            Unregister(true);
    }

    public virtual void Show()
    {
        if (isOpened)
            return;
        isOpened = true;

        InterfaceController controller = InterfaceController.instance;
        controller.RegisterOpenedValue(gameObject, true);
        if (IsPopupCanvasPopup())
        {
            controller.TopPanelHide(false);
            controller.DownPanelHide(false);
        }

        if (SoundsController.instance != null)
        {
            SoundsController.instance.OnWindowOrPauseOpen(false);
            if (openSound != AudioTypes.NONE)
                SoundsController.instance.PlaySoundUI(openSound);
        }

        UIEvents.OnWindowShow.Call(gameObject);
        ContinueShow();
    }

    public virtual void Hide()
    {
        if (!isOpened)
            return;
        if (SoundsController.instance != null)
            SoundsController.instance.OnWindoworPauseClose(false);
    }

    /// <summary>
    /// Called by the window when its close animation has finished.
    /// </summary>
    public virtual void OnHide()
    {
        if (!isOpened)
            return;
        Unregister(false);
    }

    protected abstract void ContinueShow();

    protected virtual void OnForceClose()
    {
        if (SoundsController.instance != null)
            SoundsController.instance.OnWindoworPauseClose(false);
        if (isOpened)
            Unregister(true);
    }

    public virtual void OnApplicationPause(bool val)
    {
        if (!val || !isOpened)
            return;
        OnForceClose();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// True for windows on the popup canvas, which cover the HUD panels while they are open.
    /// </summary>
    public virtual bool IsPopupCanvasPopup()
    {
        return true;
    }

    private void Unregister(bool immediate)
    {
        isOpened = false;
        InterfaceController controller = InterfaceController.instance;
        if (controller == null)
            return;
        controller.RegisterOpenedValue(gameObject, false);
        // The HUD panels come back when the last window has closed.
        if (IsPopupCanvasPopup() && !controller.IsAnyWindowsOpened())
        {
            controller.TopPanelShow(immediate);
            controller.DownPanelShow(immediate);
        }
        UIEvents.OnWindowHide.Call(gameObject);
    }
}
