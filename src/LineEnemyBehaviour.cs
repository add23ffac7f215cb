/*
 * Moves an enemy back and forth along a LineOfLineEnemy at one local unit per second, taking
 * height and tilt from the line's curves. FixedUpdate turns it away when enemy light comes near.
 * While the light stays near, the enemy stops at a border instead of turning back. Saving is
 * handed to the line.
 */
using UnityEngine;

public class LineEnemyBehaviour : AbstractEnemyBehaviour
{
    public LineOfLineEnemy line;
    bool isliteNear;
    LighterBehaviour lighter;


    /// <summary>
    /// Each call moves Time.deltaTime units along x, clamps to the line's borders, and reads y and
    /// the rotation for the new x from the line.
    /// </summary>
    public override void Follow()
    {
        Vector3 newPos = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localScale.z);

        if (positiveMoving)
        {
            newPos.x += Time.deltaTime;
            if (newPos.x > line.rightMoveBorder)
            {
                newPos.x = line.rightMoveBorder;
                // While light is near, it returns without writing the clamped position, so the
                // enemy waits at the border rather than turning back toward the light.
                if (isliteNear)
                    return;
                positiveMoving = false;
                animator.SetFlip(true);
            }

            newPos.y = line.GetYForX(newPos.x);
            transform.localRotation = Quaternion.Euler(0, 0, line.GetAngleForY(newPos.x));
            transform.localPosition = newPos;
        }
        else
        {
            newPos.x -= Time.deltaTime;
            if (newPos.x < line.leftMoveBorder)
            {
                newPos.x = line.leftMoveBorder;
                if (isliteNear)
                    return;
                positiveMoving = true;
                animator.SetFlip(false);
            }

            newPos.y = line.GetYForX(newPos.x);
            transform.localRotation = Quaternion.Euler(0, 0, line.GetAngleForY(newPos.x));
            transform.localPosition = newPos;
        }
    }

    public override void Destroy()
    {
        Destroy(line.gameObject);
    }

    /// <summary>
    /// Bites only while the player is alive.
    /// </summary>
    public override void Attack()
    {
        if (Singleton<DeathContoller>.Instance.IsAlive)
            base.Attack();
    }

    /// <summary>
    /// Stops the animation and shows the passive head; WakeUp reverses this only from this state.
    /// </summary>
    public void Sleep()
    {
        state = EnemyState.Sleep;
        animator.StopAnimation(0);
        animator.PlayPassiveHead(false);
    }

    bool positiveMoving = true;

    /// <summary>
    /// Reacts only once when light first comes near: it reverses, then, if a nearest fire exists,
    /// heads away from it. For example, enemy x 5 and fire x 3 give positiveMoving true, so it
    /// moves right.
    /// </summary>
    void FixedUpdate()
    {
        if (state == EnemyState.Follow)
        if (Singleton<LightController>.Instance != null)
        {
            
            {
                var near = Singleton<LightController>.Instance.IsNearEnemyLight(transform.position);
                if (near && !isliteNear)
                {
                    isliteNear = near;

                    animator.SetFlip(positiveMoving);
                    positiveMoving = !positiveMoving;

                    lighter = Singleton<LightController>.Instance.GetNearestFire(transform.position);
                    if (lighter != null)
                        positiveMoving = transform.position.x > lighter.transform.position.x;
                    animator.SetFlip(!positiveMoving);

                    AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ENEMY_GO_OUT_BY_LIGHT, 1);
                }   

                if (!near)
                {
                    isliteNear = near;
                }
            }
        }
    }

    /// <summary>
    /// This enemy has no return trip, so GoOut is replaced by Follow.
    /// </summary>
    public override void SetStateForce(EnemyState state)
    {
        base.SetStateForce(state);

        if (state == EnemyState.GoOut)
            this.state = EnemyState.Follow;
    }

    /// <summary>
    /// Ignored unless the enemy is asleep.
    /// </summary>
    public override void WakeUp()
    {
        if (state != EnemyState.Sleep)
            return;
        state = EnemyState.Follow;

        animator.PlayAgressiveHead(false);
        animator.PlayIdleBody(false);
        animator.PlayAudioMove();
    }

    // The line keeps the record: where it starts, its size and where the enemy is on it.
    public override void Save(bool full)
    {
        line.Save();
    }

    public override void ShowStats()
    {
    }

    public override bool isFlying()
    {
        return false;
    }
}
