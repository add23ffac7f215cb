using UnityEngine;

/// <summary>
/// Tracks whether the player is inside an enemy's trigger; with an enemy set, the player entering
/// starts its attack.
/// </summary>
public class EnemyTrigger : MonoBehaviour
{
    public AbstractEnemyBehaviour enemy;

    public bool PlayerInside { get; private set; }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<PlayerController>() == null)
            return;

        PlayerInside = true;
        if (enemy != null && enemy.gameObject.activeInHierarchy)
            enemy.Attack();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<PlayerController>() != null)
            PlayerInside = false;
    }

    void OnDisable()
    {
        PlayerInside = false;
    }
}
