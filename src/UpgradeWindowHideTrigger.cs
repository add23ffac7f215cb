/*
 * Passes an end-of-hide callback on to panel.OnEndHide, but only when Action is set.
 */
using UnityEngine;

public class UpgradeWindowHideTrigger : MonoBehaviour 
{
    public UpgradeWindowPanel panel;
    public bool Action;
    public void OnEndHideAction()
    {
        if(Action)
            panel.OnEndHide();
    }
}
