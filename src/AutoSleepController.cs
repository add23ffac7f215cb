/*
 * Puts the dog to sleep after a wait. Entering the kennel collider, or a call to SleepAfterEat or
 * StartCoroutineAutoSleep, starts AutoSleep, which after autoSleepTimeout seconds starts blocked
 * sleep unless the dog is eating. Leaving the kennel stops every coroutine on this object, which
 * cancels a pending wait.
 */
using System.Collections;
using UnityEngine;

public class AutoSleepController : Singleton<AutoSleepController>
{
    public Collider2D kennelCollider;
    public DogAnimator dogAnimator;
    public float autoSleepTimeout = 30.0f;
    public float autoSleepValue = 0.01f;

    public AutoSleepController()
    {
        Instance = this;
    }

    private void Awake()
    {
    }

    private IEnumerator Sleep()
    {
        yield return null;
    }

    private IEnumerator AutoSleep()
    {
        yield return new WaitForSeconds(autoSleepTimeout);
        // If a meal is in progress when the wait ends, sleep is skipped, not retried.
        if (!Singleton<AutoEatController>.Instance.isEating)
        {
            Singleton<SleepController>.Instance.StartBlockedSleep();
            StartCoroutine("Sleep");
        }
    }

    public void SleepAfterEat()
    {
        StartCoroutine("AutoSleep");
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other == kennelCollider)
        {
            StartCoroutine("AutoSleep");
        }
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other == kennelCollider)
        {
            StopAllCoroutines();
        }
    }

    public void StartCoroutineAutoSleep()
    {
        StartCoroutine("AutoSleep");
    }
}
