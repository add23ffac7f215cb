/*
 * Shows the box's hint cloud when a qualifying collider enters while the box is closed, out of the
 * ground, at rest and hints are enabled, and reverses it on exit. The triggered flag gates
 * Trigger, so the delayed call that BoxBehaviour.WakeUp schedules does nothing if the collider has
 * left by then.
 */
using UnityEngine;

public class BoxTrigger : MonoBehaviour
{
    public GameObject DeathContoller;

    public SleepController sleepController;

    public DogBehaviour DogBehaviour;

    public BoxBehaviour ChestBehaviour;

    public bool wasTriggered;

    public bool triggered;

    private Transform _transform;

    private void Awake()
    {
        sleepController = Singleton<SleepController>.Instance;
        DogBehaviour = DogBehaviour.instance;
        _transform = transform;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        triggered = true;
        // Boxes still in the ground mark triggered but show no hint until woken.
        if (ChestBehaviour.data.inGround)
        {
            return;
        }

        if (!ChestBehaviour.CheckPlayer(other))
        {
            if (ChestBehaviour.CheckOnlyPlayer(other))
            {
                Trigger();
            }
        }
    }

    public void Trigger()
    {
        if (!triggered)
        {
            return;
        }

        if (ChestBehaviour.IsClose())
        {
            if (!ChestController.showBoxHint)
            {
                return;
            }

            // A box with any vertical speed is still falling, so no hint is shown.
            if (Mathf.Abs(ChestBehaviour.rigidbody2D.velocity.y) > 0f)
            {
                return;
            }

            ChestBehaviour.SpawnCloudAnim();
            ChestBehaviour.CloudAnimation.gameObject.SetActive(true);
            ChestBehaviour.CloudAnimation.Play("CloudAnim");
            // Advancing the animator by one frame starts the clip at once instead of on the next
            // update.
            ChestBehaviour.CloudAnimation.Update(Time.deltaTime);
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        triggered = false;
        if (ChestBehaviour.CheckOnlyPlayer(other) && ChestBehaviour.CloudAnimation != null && ChestBehaviour.CloudAnimation.gameObject.activeSelf)
        {
            ChestBehaviour.CloudAnimation.Play("CloudAnimReverse");
        }
    }
}
