/*
 * An empty component that adds no fields or methods.
 */
using UnityEngine;

public class MovementBehaviour : MonoBehaviour {}
