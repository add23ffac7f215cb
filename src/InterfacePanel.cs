/*
 * Detects when the Animator leaves its "Hide" state. StartListen arms a check 0.1 s later; if
 * "Hide" is playing then, Update polls every frame and notifies InterfaceController once the state
 * changes. StopListen cancels both the pending check and the polling.
 */
using UnityEngine;

public class InterfacePanel : MonoBehaviour {
    public Animator animator;
    public GameObject donatButton;

    private bool ChangeWaitEndAnimation=true; 

    private string hidestring = "Hide";

    public bool listenEndHide = false;

    void OnEnable()
    {

    }
    public void SetWaitEndAnimation()
    {                                         
        if (animator != null)
        {
            // With an animator, the value is true only while "Hide" is current; without one, it
            // just flips.
            ChangeWaitEndAnimation = animator.GetCurrentAnimatorStateInfo(0).IsName("Hide");
        }
        else
        {
            ChangeWaitEndAnimation = !ChangeWaitEndAnimation;
        }
    }

    void Update()
    {
        if (listenEndHide)
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"))
            {
                listenEndHide = false;
                OnEndAnimationFixed();
            }
        }
    }

    void StartListenDelayed()
    {
        // If "Hide" is not current when this runs, nothing is armed and no notification follows.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"))
        {
            listenEndHide = true;
        }
    }

    public void StopListen()
    {
        listenEndHide = false;
        CancelInvoke("StartListenDelayed");
    }

    public void StartListen()
    {
        Invoke("StartListenDelayed", 0.1f);
    }

    public void OnEndAnimation()
    {
    }

    public void OnEndAnimationFixed()
    {
        if (InterfaceController.instance != null)
        {
            InterfaceController.instance.OnAnimationFinish();
        }
    }
}
