/*
 * Bullet that, when it damages the player, also starts a timed poison effect from its three
 * settings, and sets its velocity to the move vector times speedMove after each base move step.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FreezBullet : Bullet {

	public float timeActive;
	public float timeDeltaDamage;
	public float damageValue;

	protected override void PlayerDamage(PlayerController player) {
		base.PlayerDamage(player);
		player.SetPoison(timeActive, timeDeltaDamage, damageValue);
	}

	protected override void Move() {
		base.Move ();
		rb.velocity = GetMoveVector() * speedMove;
	}
}
