/*
 * Shows the place's frame tutorial when an object tagged Player enters this 2D trigger.
 */
using UnityEngine;

public class FrameTutorialTrigger : MonoBehaviour {

	public FrameTutorialTypes type;

	public void OnTriggerEnter2D(Collider2D other) {
		if (other.gameObject.tag == "Player")
			Singleton<FrameTutorialController>.Instance.ShowAtPlace (type);
	}
}
