/*
 * Stationary enemy that shoots at the player while the player is inside the playerChecker trigger
 * and has been seen by a raycast since the last shot. Entering the trigger starts a coroutine that
 * casts a ray toward the player at each frame end and records a sighting. Follow fires when both
 * flags are set and timeShoot seconds have passed. Each shot clears the sighting, so another ray
 * hit is needed before the next one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StayShooterEnemyBehaviour : AbstractEnemyBehaviour
{
    public TriggerHelper playerChecker;
    /// <summary>
    /// Minimum seconds between shots.
    /// </summary>
    public float timeShoot;
    public GameObject bulletPrefab;
    private bool isPlayer;
    private bool isShowPlayer;
    private float _lastShootTime;
    private Coroutine _playerShowCheck;

    private void OnEnable()
    {
        // Plain assignment replaces any handlers the trigger helper held before.
        playerChecker.OnEnter = PlayerCheckerEnter;
        playerChecker.OnExit = PlayerCheckerExit;
    }

    private void PlayerCheckerEnter(Collider2D collision)
    {
        var player = collision.GetComponent<PlayerController>();
        if (player != null)
        {
            PlayerExists();
        }
    }
    private void PlayerCheckerExit(Collider2D collision)
    {
        var player = collision.GetComponent<PlayerController>();
        if (player != null)
        {
            PlayerNotExists();
        }
    }

    private void PlayerExists()
    {
        isPlayer = true;
        _playerShowCheck = StartCoroutine(CheckPlayerShow());
    }

    private void PlayerNotExists()
    {
        // Leaving stops the sight checks, but a sighting already recorded stays set until the next
        // shot.
        isPlayer = false;
        if (_playerShowCheck!=null)
            StopCoroutine(_playerShowCheck);
    }

    public override void Follow()
    {
        // Example: timeShoot 2 and a last shot at 5 allow the next shot at Time.time 7 or later.
        if (isPlayer && isShowPlayer && _lastShootTime+ timeShoot <= Time.time)
        {
            Shoot();
        }
    }

    private void Shoot()
    {
        // Consumes the sighting so every shot needs a fresh ray hit.
        isShowPlayer = false;

        _lastShootTime = Time.time;
        var bullet = Instantiate(bulletPrefab);
        bullet.transform.position = transform.position;
        // The bullet is aimed along the unit vector from this enemy to the player's position at
        // the moment of firing.
        bullet.GetComponent<Bullet>().AlterMoveVector((PlayerController.Instance.transform.position - transform.position).normalized);
    }

    public override bool isFlying()
    {
        return false;
    }
    private IEnumerator CheckPlayerShow()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Casts at most 3 units toward the player and only against colliders on the Player
            // layer, so a farther player is never marked as seen.
            var hit = Physics2D.Raycast(transform.position, PlayerController.Instance.transform.position - transform.position,3f, 1 << LayerMask.NameToLayer("Player"));
            if (hit.collider != null && hit.collider.GetComponent<PlayerController>() != null)
            {
                isShowPlayer = true;
            }                
        }
    }
}
