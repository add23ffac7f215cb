/*
 * An on/off tab button. Click turns it on (the switches in `group` go off) or, when it is alone,
 * flips it; every change raises StateChanged and shows `onObject` while on.
 */
using System;
using UnityEngine;

public class Switch : MonoBehaviour
{
    public GameObject onObject;
    /// <summary>
    /// Switches that go off when this one goes on.
    /// </summary>
    public Switch[] group;

    private bool state;

    public event EventHandler StateChanged;

    public bool State
    {
        get { return state; }
    }

    public void Click()
    {
        if (group != null && group.Length > 0)
        {
            if (state)
                return;
            foreach (Switch other in group)
            {
                if (other != null && other != this)
                    other.SetState(false);
            }
            SetState(true);
        }
        else
        {
            SetState(!state);
        }
    }

    private void SetState(bool value)
    {
        if (state == value)
            return;
        state = value;
        if (onObject != null)
            onObject.SetActive(value);
        if (StateChanged != null)
            StateChanged(this, EventArgs.Empty);
    }
}
