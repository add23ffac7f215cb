/*
 * Trigger zone that wakes its ShellEnemyBehaviour when the player enters, and again on a global
 * wake-up event if the player is still inside. Waking is skipped while SleepController reports
 * sleeping.
 */
using UnityEngine;

public class ShellBehaviour : MonoBehaviour
{
    public ShellEnemyBehaviour enemy;

    /// <summary>
    /// True while the player is inside the trigger; OnWakeup reads it.
    /// </summary>
    bool triggered;

    public virtual void OnTriggerEnter2D(Collider2D other)
    {

        Debug.LogError("OnTriggered");

        var player = other.gameObject.GetComponent<PlayerController>();
        if (player)
        {
            triggered = true;
            OnTriggerPlayer();
        }
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        Debug.LogError("OffTriggered");

        var player = other.gameObject.GetComponent<PlayerController>();
        if (player)
        {
            triggered = false;
        }
    }

    private void OnEnable()
    {
        SleepController.OnWakeUpStatic += OnWakeup;
    }

    private void OnWakeup()
    {
        Debug.LogError("WakeUp");

        if (triggered)
        {
            OnTriggerPlayer();
        }
    }

    private void OnDisable()
    {
        SleepController.OnWakeUpStatic -= OnWakeup;
    }

    /// <summary>
    /// Any exception from the sleep check or WakeUp is swallowed, for example when the controller
    /// or enemy is missing.
    /// </summary>
    protected virtual void OnTriggerPlayer()
    {
        try
        {
            if (!Singleton<SleepController>.Instance.IsSleeping)
                enemy.WakeUp();
        }
        catch
        {
        }
    }
}
