/*
 * Drives an enemy that chases the player through map cells and then returns to where it woke up.
 * FixedUpdate scares it off with light or a buff, adds up distance travelled, and toggles flying
 * from a ground ray. When an obstacle blocks a direct chase, FixedUpdate takes a short path from
 * CellPathfind and switches to FollowToCell. Each Follow call sets the velocity toward
 * GetDogpoint, which is a point below the player in Follow and otherwise the waypoint popped from
 * path by UpdateNextPoint. GoOut walks a path toward wakeUpPoint, digs into the last block and
 * goes to sleep, and Sleep re-registers the enemy as a cell record and deactivates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using factoryFramework.database;

/// <summary>
/// Incell enemy behaviour.
/// </summary>
public class IncellEnemyBehaviour : AbstractEnemyBehaviour
{
    /// <summary>
    /// When entering Follow or FollowToCell, SetStateForce attacks at once if the player is already
    /// inside this trigger.
    /// </summary>
    public EnemyTrigger attackTrigger;
    /// <summary>
    /// Length of the velocity vector set by Follow after normalizing, so the enemy moves at this
    /// speed at any distance from its target.
    /// </summary>
    public float speed;
    Vector2 _nextPoint;
    /// <summary>
    /// Set by WakeUp or Load, saved as StartPosition, and used as the GoToCell target whenever the
    /// state becomes GoOut.
    /// </summary>
    Vector2 wakeUpPoint;
    /// <summary>
    /// Position at the moment nextPoint was last assigned; CheckPositionBug compares against it to
    /// tell whether the enemy has passed the waypoint.
    /// </summary>
    Vector2 startPointBeforeGoPoint;
    /// <summary>
    /// True while no map collider lies below; CanGo checks drive the switch between flying and
    /// grounded idle animations.
    /// </summary>
    bool flying;
    Vector2 lastPoint;
    /// <summary>
    /// Path length accumulated in FixedUpdate while moving, reset on entering Follow and saved as
    /// FloatValue.
    /// </summary>
    float distance;
    bool roundObstacle;
    /// <summary>
    /// Offset between enemy and target, reused in place as the velocity vector by Follow.
    /// </summary>
    public Vector2 raz;
    /// <summary>
    /// Seconds since the last pathfinding query; GetPath only queries above 0.5, and the starting
    /// 0.6 lets the first call query.
    /// </summary>
    float cachedPathCooldown = 0.6f;

    /// <summary>
    /// The setter records the current position before each change, so every waypoint has a known
    /// start for overshoot checks.
    /// </summary>
    Vector2 nextPoint
    {
        get
        {
            return _nextPoint;
        }
        set
        {
            SaveStartPointBeforeGoPoint();
            _nextPoint = value;
        }
    }


    void SaveStartPointBeforeGoPoint()
    {
        startPointBeforeGoPoint = transform.position;
    }

    /// <summary>
    /// The position at wake-up becomes the home the enemy returns to in GoOut.
    /// </summary>
    public override void WakeUp()
    {
        wakeUpPoint = transform.position;

        animator.DelayableWakeup();
    }

    /// <summary>
    /// Invoked one second after entering FollowToCell; switches back to a direct chase only if
    /// CheckObtacle finds the line to the player clear.
    /// </summary>
    void ResetFollowCell()
    {
        if (state == EnemyState.FollowToCell && !CheckObtacle())
        {
            SetStateForce(EnemyState.Follow);
        }
    }

    /// <summary>
    /// Does not place an active enemy: registers an inactive cell record at the block under the
    /// given point, and only if such a block exists.
    /// </summary>
    public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam = null)
    {
        var block = MapController.getBC(new Vector2(posX, posY));
        if (block != null)
        {
            EnemiesController.Instance.RegisterMonsterInCell(new DBDataEnemy
            {
                Type = EnemiesTypes.INCELLDIACTIVE,
                PositionX = block.Position.x,
                PositionY = block.Position.y
            });
        }
    }

    public override void Follow()
    {
        if (state == EnemyState.GoToSleep || state == EnemyState.Bite)
            return;

        // Offset from enemy to the current target; near zero means the target is reached.
        raz = (Vector2)transform.position - GetDogpoint();

        // An emptied path ends cell following and returns to a direct chase.
        if (path != null && !path.Any() && state == EnemyState.FollowToCell)
            state = EnemyState.Follow;

        // Within 0.05 of the current waypoint, advance to the next one, except while digging.
        if (path != null && path.Any() && Mathf.Abs(raz.magnitude) < 0.05f && state != EnemyState.Dig)
        {
            // In GoOut with one point left, that point is the block to dig into, so it is handled
            // below instead of being popped here.
            if (path.Count != 1 || state != EnemyState.GoOut)
            {
                UpdateNextPoint();
                raz = (Vector2)transform.position - GetDogpoint();
            }

            // Reaching or passing the final GoOut waypoint pops it and starts the dig toward it.
            if (state == EnemyState.GoOut && path.Count == 1)
                if (Mathf.Abs(raz.magnitude) < 0.05f || CheckPositionBug())
                {
                    UpdateNextPoint();
                    DigInside(nextPoint);
                }
        }


        // Returning home with no path left and within 0.01 of the target stops the body and goes
        // to sleep.
        if (Mathf.Abs(raz.magnitude) < 0.01f && state == EnemyState.GoOut && (path == null || !path.Any()))
        {
            Rigidbody2D.velocity = Vector2.zero;
            SetStateForce(EnemyState.GoToSleep);
            return;
        }

        // Flipped so raz points from the enemy toward the target.
        raz *= -1;

        // A chase is abandoned when the enemy rises above y -0.6 or the player is 3 or more units
        // away; for example, a player 3.2 units away sends it into GoOut.
        if (state == EnemyState.Follow)
            if (transform.position.y > -0.6f || ((Vector2)transform.position - GetDogpoint()).magnitude >= 3f)
            {
                SetStateForce(EnemyState.GoOut);
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1);
                return;
            }


        if (state == EnemyState.Follow && !flying && raz.y > 0 && raz.y <= 0)
            raz.y = 0;

        // For example, an offset of (3, 4) with speed 2 gives a velocity of (1.2, 1.6).
        raz.Normalize();
        raz = raz * speed;
        Rigidbody2D.velocity = raz;
        // The sprite faces left whenever the horizontal velocity is negative.
        animator.SetFlip(Rigidbody2D.velocity.x < 0);
    }

    /// <summary>
    /// Player death and sleep both send a chasing enemy home; OnDisable removes the same handlers.
    /// </summary>
    private void OnEnable()
    {
        DeathContoller.onDeath += OnDeath;
        SleepController.OnSleep += OnDeath;
    }

    private void OnDisable()
    {
        DeathContoller.onDeath -= OnDeath;
        SleepController.OnSleep -= OnDeath;
    }

    /// <summary>
    /// Only a chasing enemy reacts; in any other state it keeps its current state.
    /// </summary>
    private void OnDeath()
    {
        if (state == EnemyState.Follow || state == EnemyState.FollowToCell)
            SetStateForce(EnemyState.GoOut);
    }

    /// <summary>
    /// Returns true when, on both axes, the enemy is at or past nextPoint in the direction it came
    /// from. For example, with start x 5 and next x 3 the enemy moves left, and x 2.9 counts as
    /// passed while x 3.1 does not. An axis where start equals next uses the first branch.
    /// </summary>
    bool CheckPositionBug()
    {
        if (startPointBeforeGoPoint.x >= nextPoint.x)
        {
            if (transform.position.x > nextPoint.x)
            {
                return false;
            }
        }
        else
        {
            if (transform.position.x < nextPoint.x)
            {
                return false;
            }
        }


        if (startPointBeforeGoPoint.y >= nextPoint.y)
        {
            if (transform.position.y > nextPoint.y)
            {
                return false;
            }
        }
        else
        {
            if (transform.position.y < nextPoint.y)
            {
                return false;
            }
        }


        return true;
    }

    /// <summary>
    /// Casts three 1-unit rays from the centre of mass toward a point 0.4 below the player, one
    /// straight and two tilted by adjusting y, and reports blocked if any hits the map. Since dir
    /// points from that target to the enemy, -dir aims at the target. After both adjustments the
    /// second ray is raised by 0.2 and the third lowered by 0.2.
    /// </summary>
    public bool CheckObtacle()
    {
        var dir = Rigidbody2D.worldCenterOfMass - (Vector2) (Singleton<PlayerController>.Instance.transform.position + new Vector3(0, -0.4f));


        if (Physics2D.RaycastNonAlloc(Rigidbody2D.worldCenterOfMass, -dir, arrRaycastHit2D, 1f, _mapLayerMask) > 0)
        {
            return true;
        }

        dir.y -= 0.2f;
        if (Physics2D.RaycastNonAlloc(Rigidbody2D.worldCenterOfMass, -dir, arrRaycastHit2D, 1f, _mapLayerMask) > 0)
        {
            return true;
        }

        dir.y += 0.4f;
        if (Physics2D.RaycastNonAlloc(Rigidbody2D.worldCenterOfMass, -dir, arrRaycastHit2D, 1f, _mapLayerMask) > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs the per-step state checks; nothing happens during Bite.
    /// </summary>
    public void FixedUpdate()
    {
        if (state == EnemyState.Bite)
            return;

        // Light near the enemy or the frightening buff sends a chasing enemy home. The step then
        // continues with the GoOut movement checks below.
        if (state == EnemyState.Follow || state == EnemyState.FollowToCell)
        if (Singleton<LightController>.Instance.IsNearEnemyLight(transform.position) || Singleton<BuffController>.Instance.CanFrightenBlueEnemy())
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ENEMY_GO_OUT_BY_LIGHT, 1);
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GO_AWAY_FROM_ENEMY, 1);
            SetStateForce(EnemyState.GoOut);
        }

        if (state == EnemyState.Follow || state == EnemyState.FollowToCell || state == EnemyState.GoOut)
        {
            // Accumulates the distance moved since the previous physics step.
            distance += Mathf.Abs(((Vector2)transform.position - lastPoint).magnitude);
            lastPoint = transform.position;

            // Switches between flying and grounded only when ground presence under the enemy
            // changes.
            if (flying)
            {
                if (CanGo())
                    StartGounding();
            }
            else
            {
                if (!CanGo())
                    StartFly();
            }

            if (state == EnemyState.Follow)
            {
                var blocked = CheckObtacle();

                if (blocked && state == EnemyState.Follow)
                {
                    // Forces the cooldown above 0.5, so GetPath queries now on every blocked step.
                    cachedPathCooldown = 2f;


                    // GetPath also stores the result in path and pops its first point through
                    // UpdateNextPoint, and it forces Follow when the result is empty.
                    var newPath = GetPath(transform.position, Singleton<PlayerController>.Instance.transform.position, false);

                    // Only non-empty paths of at most 15 points are taken; otherwise the enemy
                    // stays in Follow and retries on the next blocked step.
                    if (newPath != null && newPath.Any() && newPath.Count <= 15)
                    {
                        path = newPath;
                        // Every waypoint's y is forced to zero or below, the same rule GetPath and
                        // GoToCell apply.
                        for (int i = 0; i < path.Count; i++)
                        {
                            if (path[i].y > 0)
                                path[i] = new Vector2(path[i].x, -path[i].y);
                        }

                        // GetPath already popped one point, so this call moves nextPoint to the
                        // following one.
                        UpdateNextPoint();
                        SetStateForce(EnemyState.FollowToCell);

                        // The name must match the method ResetFollowCell, because Invoke looks it
                        // up by string.
                        Invoke("ResetFollowCell", 1f);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts a 0.3-unit ray along dir; if it misses, it casts a horizontal ray using the sign of x,
    /// then a vertical one. Returns the BlockController on the hit collider, or null if all three
    /// rays miss. An x of exactly 0 counts as rightward.
    /// </summary>
    public BlockController CheckDigableWallOnDirection(Vector2 dir)
    {
        var hit = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, dir, 0.3f, _mapLayerMask);

        var wall = hit.collider;

        if (wall == null)
        {
            dir.y = 0;
            if (dir.x < 0)
                dir.x = -1;
            else
                dir.x = 1;

            hit = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, dir, 0.3f, _mapLayerMask);

            wall = hit.collider;
        }

        if (wall == null)
        {
            dir.x = 0;
            if (dir.y < 0)
                dir.y = -1;
            else
                dir.y = 1;

            hit = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, dir, 0.3f, _mapLayerMask);

            wall = hit.collider;
        }

        if (wall == null)
            return null;

        return wall.GetComponent<BlockController>();
    }

    /// <summary>
    /// Writes state, wake point, distance and position into data and hands the record to
    /// DBController.
    /// </summary>
    public override void Save(bool full)
    {
        data.state = state;
        data.StartPositionX = wakeUpPoint.x;
        data.StartPositionY = wakeUpPoint.y;

        data.FloatValue = distance;

        data.PositionX = transform.position.x;
        data.PositionY = transform.position.y;

        Singleton<DBController>.Instance.AddObject(data);
    }

    public void Load(DBDataEnemy data)
    {
        state = data.state;
        transform.position = new Vector2(data.PositionX, data.PositionY);
        wakeUpPoint = new Vector2(data.StartPositionX, data.StartPositionY);

        // A saved wake point within 1 unit of the origin is treated as unset and replaced by the
        // loaded position.
        if (Vector2.Distance(wakeUpPoint, Vector2.zero) < 1f)
            wakeUpPoint = transform.position;

        if (wakeUpPoint.magnitude < 1)
            wakeUpPoint = transform.position;

        var bc = MapController.getBC(transform.position);

        // No block, or a filled block at row 0, under the enemy removes it instead of restoring
        // it.
        if (bc == null || (bc is FilledBlockController && bc.Position.y == 0))
        {
            Debug.LogError("Kill");
            EnemiesController.Instance.OnKillEnemy(this);
            return;
        }

        // States that belong to the trip home collapse to GoOut so the return restarts.
        if (state == EnemyState.GoToSleep || state == EnemyState.Sleep || state == EnemyState.Dig)
            state = EnemyState.GoOut;

        // WakeUp sets wakeUpPoint to the loaded position, replacing the value read above.
        if (state == EnemyState.Sleep || state == EnemyState.GoOut)
            WakeUp();
        else
        {
            state = EnemyState.Follow;
            SetStateForce(state);
        }

        // Distance tracking is restored only for a chasing enemy.
        if (state == EnemyState.Follow)
        {
            lastPoint = new Vector2(data.PositionX, data.PositionY);
            distance = data.FloatValue;
        }

        if (state == EnemyState.GoOut)
            SetStateForce(EnemyState.GoOut);
    }

    /// <summary>
    /// Picks a horizontal dig animation when the target is farther sideways than vertically,
    /// otherwise a vertical one. For example, enemy (0,0) and pos (0,1) give dir (0,-1), so the
    /// vertical animation runs with true for a target above.
    /// </summary>
    public void DigInside(Vector2 pos)
    {
        state = EnemyState.Dig;
        var dir = (Vector2)transform.position - pos;

        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
            animator.PlayDig(true);
        else
            animator.PlayDig(false, dir.y < 0);
        animator.PlayAudioDIG();

    }

    void StartGounding()
    {
        flying = false;
        animator.PlayIdle(flying);
    }

    void StartFly()
    {
        flying = true;
        animator.PlayIdle(flying);
    }

    /// <summary>
    /// Reports ground when a 0.3-unit downward ray hits the map layer.
    /// </summary>
    bool CanGo()
    {
        return Physics2D.RaycastNonAlloc(Rigidbody2D.worldCenterOfMass, new Vector3(0f, -0.1f), arrRaycastHit2D, 0.3f , _mapLayerMask) > 0;
    }

    /// <summary>
    /// In Follow the target is 0.4 below the player; in every other state it is the current
    /// waypoint.
    /// </summary>
    Vector2 GetDogpoint()
    {
        if (state == EnemyState.Follow)
            return Singleton<PlayerController>.Instance.transform.position + new Vector3(0f, -0.4f);

        return nextPoint;
    }

    /// <summary>
    /// The base handles the state change first; the cases below add per-state side effects.
    /// </summary>
    public override void SetStateForce(EnemyState state)
    {
        base.SetStateForce(state);

        switch (state)
        {
            // Sleeping turns the enemy back into a cell record at its last waypoint and
            // deactivates the object.
            case EnemyState.Sleep:
                EnemiesController.Instance.RegisterMonsterInCell(new DBDataEnemy
                {
                    Type = EnemiesTypes.INCELLDIACTIVE,
                    PositionX = nextPoint.x,
                    PositionY = nextPoint.y
                }, this);

                gameObject.SetActive(false);
                break;
            case EnemyState.WakingUp:
                break;
            // Resets distance tracking, hands the body to physics, and decides flying from a
            // 1-unit downward ray.
            case EnemyState.Follow:
                roundObstacle = false;
                distance = 0;
                lastPoint = transform.position;

                Rigidbody2D.isKinematic = false;

                animator.PlayIdle(false);
                flying = Physics2D.Raycast(Rigidbody2D.worldCenterOfMass, new Vector3(0f, -1f), 1 , _mapLayerMask).collider == null;
                animator.PlayIdle(flying);

                if (attackTrigger.PlayerInside)
                    Attack();

                return;
            case EnemyState.FollowToCell:
                if (attackTrigger.PlayerInside)
                    Attack();
                break;
            case EnemyState.AgressiveFollow:
                break;
            // Builds a path home and makes the body kinematic, so only Follow's velocity moves it
            // along the path.
            case EnemyState.GoOut:
                GoToCell(wakeUpPoint);
                Rigidbody2D.isKinematic = true;
                animator.PlayAudioMove();
                break;
            case EnemyState.GoToSleep:
                break;
            case EnemyState.TestGo:
                break;
            case EnemyState.Dig:
                break;
        }
    }

    public override bool isFlying()
    {
        return flying;
    }

    /// <summary>
    /// Throttled: a new query runs only when the cooldown is above 0.5; otherwise the existing path
    /// is returned unchanged. A query replaces path, forces Follow when the result is empty, and
    /// pops the first point. The y flip is applied only to paths longer than one point.
    /// </summary>
    List<Vector2> GetPath(Vector3 from, Vector3 to, bool withDig)
    {
        if (cachedPathCooldown > 0.5f)
        {
            cachedPathCooldown = 0f;
            path = Singleton<CellPathfind>.Instance.GetPath(from, to, withDig);

            if (path != null && path.Count > 1)
            {
                for (var i = 0; i < path.Count; i++)
                {
                    if (path[i].y > 0)
                        path[i] = new Vector2(path[i].x, -path[i].y);
                }
            }


            if (path == null || !path.Any())
            {
                SetStateForce(EnemyState.Follow);
            }
            UpdateNextPoint();
        }


        return path;
    }

    List<Vector2> path
    {
        get
        {
            return _path;
        }
        set
        {
            _path = value;
        }
    }

    List<Vector2> _path;

    /// <summary>
    /// Asks for a path to a diggable block toward cell; on null the path stays null and the body's
    /// kinematic setting is left alone.
    /// </summary>
    public virtual void GoToCell(Vector2 cell)
    {
        path = Singleton<CellPathfind>.Instance.GetPathToDigableBlock(transform.position, cell);

        if (path == null)
        {
            return;
        }

        for (var i = 0; i < path.Count; i++)
        {
            if (path[i].y > 0)
                path[i] = new Vector2(path[i].x, -path[i].y);
        }

        UpdateNextPoint();
        Rigidbody2D.isKinematic = true;
    }

    /// <summary>
    /// The cooldown keeps growing in every state except Sleep, which drives GetPath's throttle.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (state != EnemyState.Sleep)
            cachedPathCooldown += Time.deltaTime;

        if (path == null || path.Count < 2)
            return;
    }


    /// <summary>
    /// Pops the front of path into nextPoint, or sets it to zero when the path is empty; the setter
    /// records the start position. Any exception is rethrown as a NullReferenceException tagged
    /// with the failing step.
    /// </summary>
    void UpdateNextPoint()
    {
        try
        {
            if (path == null || !path.Any())
            {
                nextPoint = Vector2.zero;
                return;
            }
        }
        catch (Exception e)
        {
            throw new NullReferenceException(e.Message + "Any");
        }

        try
        {
            nextPoint = path[0];
            if (nextPoint.y > 0)
                nextPoint = new Vector2(nextPoint.x, nextPoint.y * -1);
        }
        catch (Exception e)
        {
            throw new NullReferenceException(e.Message + "path");
        }

        try
        {
            path.RemoveAt(0);
        }
        catch (Exception e)
        {
            throw new NullReferenceException(e.Message + "remove");
        }
    }

    /// <summary>
    /// Only a chasing enemy bites. It faces the dog, and Bite stops both Follow and FixedUpdate
    /// while the velocity is zeroed.
    /// </summary>
    public override void Attack()
    {
        if (state != EnemyState.Follow && state != EnemyState.FollowToCell)
        {
            return;
        }

        animator.SetFlip((transform.position.x > DogBehaviour.instance.transform.position.x));
        animator.PlayByteAnim();
        animator.PlayAudioATTACK();

        SetStateForce(EnemyState.Bite);

        if (Rigidbody2D != null)
        {
            Rigidbody2D.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// When the dog digs a cell within 0.4 of the last waypoint on the way home, the path is
    /// rebuilt. Setting Follow first makes the following SetStateForce(GoOut) recompute the path to
    /// the wake point.
    /// </summary>
    public void OnDogDigCell(Vector2 cell)
    {
        if ((state == EnemyState.GoOut || state == EnemyState.Dig) && path != null)
        {
            var last = path.LastOrDefault();
            if (Vector2.Distance(cell, last) < 0.4f)
            {
                state = EnemyState.Follow;
                animator.PlayIdle(isFlying());
                animator.EnableHeadAlternative();
                SetStateForce(EnemyState.GoOut);
            }
        }
    }
}
