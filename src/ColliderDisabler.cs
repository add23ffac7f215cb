/*
 * Only holds inspector-assigned references to a 2D collider and a renderer; it has no methods.
 */
using UnityEngine;

public class ColliderDisabler : MonoBehaviour
{
	public Collider2D Collider2D;
    public Renderer renderer;
}
