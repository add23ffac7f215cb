using System.Collections.Generic;
using factoryFramework.database;
using UnityEngine;

/// <summary>
/// Base of the enemies: a state machine whose Update runs the subclass's Follow while the enemy is
/// awake. The animator ends the timed states (bite, wake-up, going to sleep); a bite hurts the
/// dog, and an enemy whose health runs out is removed through EnemiesController.
/// </summary>
public abstract class AbstractEnemyBehaviour : ICanBeInTemplate, Healthable
{
    public EnemyState state;
    public DBDataEnemy data;
    public AbstractEnemyAnimator animator;
    public Rigidbody2D Rigidbody2D;

    public float maxHealth = 100f;
    public float biteDamage = 10f;

    protected RaycastHit2D[] arrRaycastHit2D = new RaycastHit2D[4];
    protected int _mapLayerMask;

    float health;

    protected virtual void Awake()
    {
        _mapLayerMask = 1 << LayerMask.NameToLayer("Map");
        if (Rigidbody2D == null)
            Rigidbody2D = GetComponent<Rigidbody2D>();
        if (animator == null)
            animator = GetComponentInChildren<AbstractEnemyAnimator>();
        health = maxHealth;
    }

    public virtual void Update()
    {
        if (state == EnemyState.Sleep || state == EnemyState.WakingUp)
            return;
        Follow();
    }

    public abstract void Follow();

    public abstract bool isFlying();

    public virtual void WakeUp()
    {
        if (state != EnemyState.Sleep)
            return;
        SetStateForce(EnemyState.WakingUp);
        animator.PlayWakeUpAnim();
    }

    /// <summary>
    /// Bites the dog when chasing it; the animator returns to Follow at the end of the bite.
    /// </summary>
    public virtual void Attack()
    {
        if (state != EnemyState.Follow && state != EnemyState.FollowToCell)
            return;

        animator.SetFlip(transform.position.x > Singleton<PlayerController>.Instance.transform.position.x);
        animator.PlayByteAnim();
        animator.PlayAudioATTACK();

        SetStateForce(EnemyState.Bite);

        if (Rigidbody2D != null)
            Rigidbody2D.velocity = Vector2.zero;
    }

    public virtual void SetStateForce(EnemyState state)
    {
        this.state = state;

        switch (state)
        {
            case EnemyState.Sleep:
                if (Rigidbody2D != null)
                {
                    Rigidbody2D.velocity = Vector2.zero;
                    Rigidbody2D.isKinematic = true;
                }
                break;
            case EnemyState.Bite:
                if (Singleton<DeathContoller>.Instance != null && Singleton<DeathContoller>.Instance.IsAlive)
                    Singleton<HealthController>.Instance.AddHealth(-biteDamage);
                break;
        }
    }

    public void AddHealth(float value)
    {
        health = Mathf.Min(health + value, maxHealth);
        if (data != null)
            data.health = health;

        if (health <= 0f)
            EnemiesController.Instance.OnKillEnemy(this);
    }

    public virtual void Save(bool full)
    {
        if (data == null)
            data = new DBDataEnemy();

        data.state = state;
        data.PositionX = transform.position.x;
        data.PositionY = transform.position.y;

        Singleton<DBController>.Instance.AddObject<DBDataEnemy>(data);
    }

    public virtual void Destroy()
    {
        Destroy(gameObject);
    }

    public virtual void ShowStats()
    {
        Debug.Log(name + ": " + state + ", health " + health + "/" + maxHealth);
    }

    /// <summary>
    /// Places this enemy at the cell through EnemiesController, which keeps and saves it.
    /// </summary>
    public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam = null)
    {
        Singleton<EnemiesController>.Instance.SpawnEnemy(this, new Vector2(posX, posY), spawnParam);
    }
}
