/*
 * On pointer down, records whether mouse button 1, the right button, is held.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TestPressureTouchController : MonoBehaviour
{
	private bool pressureTouch;

	public void OnPointerDown(BaseEventData data)
	{
		pressureTouch = Input.GetMouseButton(1);
	}

	public void OnPointerUp(BaseEventData data)
	{
	}
}
