/*
 * Abstract base for projectiles: FixedUpdate calls Move every physics step for subclasses to
 * override, and GetMoveVector gives the direction. A custom vector from AlterMoveVector wins over
 * the enum direction from then on, since nothing shown clears the flag. On a trigger hit,
 * PlayerDamage runs first if the collider has a PlayerController, then OtherCollision, which by
 * default deactivates the bullet for any hit, player included.
 */
using UnityEngine;

public abstract class Bullet : MonoBehaviour
{
    public enum BulletMoveVector
    {
        none,
        left,
        right,
        up,
        down
    }

    public Rigidbody2D rb;

    public float speedMove;

    private Vector2 shootVector;

    private bool alterVector;

    private BulletMoveVector bulletMoveVector;

    public Vector2 GetMoveVector()
    {
        if (alterVector)
        {
            return shootVector;
        }

        switch (bulletMoveVector)
        {
            case BulletMoveVector.right:
                return Vector2.right;
            case BulletMoveVector.left:
                return Vector2.left;
            case BulletMoveVector.up:
                return Vector2.up;
            case BulletMoveVector.down:
                return Vector2.down;
            case BulletMoveVector.none:
            default:
                // With no direction set, the bullet reports zero movement.
                return Vector2.zero;
        }
    }

    protected virtual void Start()
    {
    }

    protected void OnEnable()
    {
    }

    protected virtual void FixedUpdate()
    {
        Move();
    }

    protected virtual void Move()
    {
    }

    public void SetMoveVector(BulletMoveVector bulletMoveVector)
    {
        this.bulletMoveVector = bulletMoveVector;
    }

    public void AlterMoveVector(Vector2 alterVector)
    {
        this.alterVector = true;
        shootVector = alterVector;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        CollisionProcess(collision);
    }

    protected virtual void CollisionProcess(Collider2D collision)
    {
        PlayerController playerController = collision.GetComponent<PlayerController>();
        if (playerController != null)
        {
            PlayerDamage(playerController);
        }

        OtherCollision(collision);
    }

    protected virtual void PlayerDamage(PlayerController player)
    {
    }

    protected virtual void OtherCollision(Collider2D collision)
    {
        DeactiveObject();
    }

    /// <summary>
    /// Deactivates rather than destroys, so the object can be enabled again.
    /// </summary>
    protected virtual void DeactiveObject()
    {
        gameObject.SetActive(false);
    }
}
