/*
 * A bullet that also poisons any player it damages, using its three fields, and moves at a fixed
 * speed along GetMoveVector.
 */
using UnityEngine;

public class PoisonBullet : Bullet
{
 	public float timeActive, timeDeltaDamage, damageValue;
	protected override void PlayerDamage(PlayerController player) {
		base.PlayerDamage(player);
		player.SetPoison(timeActive, timeDeltaDamage, damageValue);
	}
	protected override void Move()
	{
		base.Move();
		// Velocity is assigned after base.Move, so this value is the one that remains.
		rb.velocity = GetMoveVector() * speedMove;
	}
}
