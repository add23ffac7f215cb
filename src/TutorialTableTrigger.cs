/*
 * Lets the base animator trigger fire only during the table tutorial.
 */
using UnityEngine;

public class TutorialTableTrigger : SimpleAnimatorTrigger
{
    public override void OnTriggerEnter2D(Collider2D other)
    {
        if (!TutorialController.IsTableTutorialNow()) return;
        base.OnTriggerEnter2D(other);
    }

    protected override void SleepControllerOnOnWakeUp()
    {
        // If the trigger fired earlier, it stays marked only while the table tutorial is still
        // running, so the flag is cleared before the base handler runs.
        if (wasTriggered)
        {
            wasTriggered = TutorialController.IsTableTutorialNow();
        }
        base.SleepControllerOnOnWakeUp();
    }

    protected override void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        // Applies the same reset as on wake-up before the base handles the movement change.
        if (wasTriggered)
        {
            wasTriggered = TutorialController.IsTableTutorialNow();
        }
        base.DogBehaviourOnOnStateChange(movementState);
    }
}
