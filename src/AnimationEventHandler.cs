/*
 * Forwards animation events to methods named by string on one of two targets, using SendMessage.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour {
	
	public GameObject target;
	public GameObject target2;
	public string method;
	public string method2;
	void Awake () {
		// The first target falls back to the parent object; target2 has no fallback, and OnEvent2
		// does nothing without it.
		if (target == null) {
			target = transform.parent.gameObject;
		}
	}
	
	public void OnEvent () {
		if (target != null) {
			target.SendMessage (method);
		}
	}
	
	public void OnEvent2 () {
		if (target2 != null) {
			target2.SendMessage (method2);
		}
	}
}
