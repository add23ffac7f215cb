/*
 * A singleton subclass that declares no members of its own.
 */
using UnityEngine;

public class PlayerAnimationBehaviour : Singleton<PlayerAnimationBehaviour> {}
