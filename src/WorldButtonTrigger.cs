/*
 * Shows a world button while a layer-8 collider stays inside this zone, and hides it on exit,
 * death or sleep. wasTriggered records that the player is inside. button holds the pooled button
 * now on screen, and that button's hide callback clears the reference when its hide animation
 * ends. Sleep and death handlers are subscribed on enter and removed on exit. Waking up or closing
 * a window shows the button again.
 */
using UnityEngine;
using ExEvent;


public class WorldButtonTrigger : EventBehaviour
{
    [HideInInspector]
    public bool wasTriggered;

    protected WorldButton button;

    public WorldButtonsTypes type;
    public bool DisableOnSleep = true;

    public Vector3 buttonScale = Vector3.one;
    public Vector3 buttonPosition = Vector3.zero;

    protected virtual void SleepControllerOnOnWakeUp()
    {
        // Waking up shows the button again only if the player is still inside and alive.
        if (wasTriggered)
        {
            if (!CanOpen())
            {
                return;
            }
            ShowButton();
        }
    }


    [ExEventHandler(typeof(UIEvents.OnWindowHide), false)]
    public virtual void OnFrameTutorialHide(UIEvents.OnWindowHide e)
    {
        // A closed window brings the button back only when the player is inside, no window is
        // open, and the player is alive and not sleeping.
        if (wasTriggered && !InterfaceController.instance.IsAnyWindowsOpened() && CanOpen() && !Singleton<SleepController>.Instance.IsSleeping)
        {
            ShowButton();
        }
    }

    protected virtual bool CanOpen()
    {
        if (Singleton<DeathContoller>.Instance.IsAlive)
        {
            return true;
        }
        return false;
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer != 8)
        {
            return;
        }
        if (DisableOnSleep)
        {
            SleepController.OnSleep += HideButtonForce;
            SleepController.OnWakeUpStatic += SleepControllerOnOnWakeUp;
        }

        DeathContoller.onDeath += HideButton;

        if (!CanOpen())
        {
            return;
        }

        // On a fresh entry, a button still left active (for example, mid-hide) is deactivated and
        // dropped, so ShowButton takes a new one.
        if (!wasTriggered && button != null && button.isActiveAndEnabled)
        {
            button.gameObject.SetActive(false);
            button = null;
        }
        wasTriggered = true;
        // While sleeping, the entry is remembered but the button waits for the wake-up handler.
        if (Singleton<SleepController>.Instance.IsSleeping)
        {
            return;
        }
                
        ShowButton();
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer != 8)
        {
            return;
        }
        if (DisableOnSleep)
        {
            SleepController.OnWakeUpStatic -= SleepControllerOnOnWakeUp;
            SleepController.OnSleep -= HideButtonForce;
        }

        DeathContoller.onDeath -= HideButton;
        wasTriggered = false;
        HideButton();
    }

    public virtual void ShowButton()
    {
        // If a button is already showing, it is kept rather than taking a second one from the
        // controller.
        if (button != null && button.isActiveAndEnabled)
        {
            return;
        }
        button = InterfaceController.instance.GetWorldButton();
        button.AddActionOnHide(() =>
                {
                    button = null;
                });
        button.Init(type);
        button.transform.SetParent(transform);
        button.transform.localScale = buttonScale;
        button.transform.localPosition = buttonPosition;
        button.Show();
    }

    public void HideButton()
    {
        if (button != null)
        {
            // Only starts the hide animation; the reference is cleared later by the hide callback.
            button.Hide();
        }
    }

    private void HideButtonForce()
    {
        if (button != null)
        {
            // Sleep removes the button at once, skipping both the animation and the hide callback.
            InterfaceController.instance.DisableWorldButton(button);
            button = null;
        }
    }
}
