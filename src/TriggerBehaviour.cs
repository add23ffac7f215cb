/*
 * Relays player entry and exit on this collider to a TopBlockController on Target, passing this
 * GameObject's name so the listener can tell which trigger fired. Start resolves the listener
 * once; if Target has no such component, every event is ignored.
 */
using UnityEngine;

public class TriggerBehaviour : MonoBehaviour
{
	public GameObject Target;

	private ITriggerListener Listener;
	
	private void Start ()
	{
		var b = Target.GetComponent<TopBlockController> ();
		if (b != null) {
			Listener = b;
			return;
		}
	}
	
	private void OnTriggerEnter2D (Collider2D other)
	{
		// Colliders without a PlayerController are ignored.
		if (other.GetComponent<PlayerController> () && Listener != null) {
			Listener.Triggered (name);
		}
	}

	private void OnTriggerExit2D (Collider2D other)
	{
		if (other.GetComponent<PlayerController> () && Listener != null) {
			Listener.Detriggered (name);
		}
	}
}
