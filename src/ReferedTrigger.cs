/*
 * Forwards this object's 2D trigger enter, stay and exit callbacks as C# events carrying the other
 * collider. Other components can then react to a collider they don't own. RaiseEvent does nothing
 * without subscribers, builds fresh arguments for each call and passes this component as sender.
 */
using System;
using UnityEngine;

public class ReferedTrigger: MonoBehaviour {

	public event EventHandler <ReferedTriggerArgs> OnTriggerExit2DEvent;

	public class ReferedTriggerArgs : EventArgs{
		public Collider2D other;
	}

	public void OnTriggerExit2D(Collider2D other) {
		RaiseEvent (OnTriggerExit2DEvent, other);
	}

	public event EventHandler <ReferedTriggerArgs> OnTriggerStay2DEvent;

	/// <summary>
	/// Stay fires on every physics step while the overlap lasts, so subscribers run repeatedly.
	/// </summary>
	public void OnTriggerStay2D(Collider2D other) {
		RaiseEvent (OnTriggerStay2DEvent, other);
	}

	public event EventHandler <ReferedTriggerArgs> OnTriggerEnter2DEvent;

	public void OnTriggerEnter2D(Collider2D other) {
		RaiseEvent (OnTriggerEnter2DEvent, other);
	}

	private void RaiseEvent(EventHandler <ReferedTriggerArgs> e, Collider2D col) {
		if (e != null) {
			e (this, new ReferedTriggerArgs() { other = col });
		}
	}
}
