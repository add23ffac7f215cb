/*
 * Enables the GraphicRaycaster on the same object whenever its own flag or an outside flag is
 * true. With DisableOnMove set, its own flag follows the touch joystick's direction events while
 * the object is enabled. On disable, the flag is reset to true before unsubscribing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastDisabler : MonoBehaviour
{
#pragma warning disable 0649
	private GraphicRaycaster raycaster;
	public bool DefaultValue;
	[SerializeField] private bool DisableOnMove;
#pragma warning restore 0649

	private bool outSideBool = true;
	private bool mySelfValue = true;

	public void Start()
	{
		if (raycaster == null)
		{
			raycaster = GetComponent<GraphicRaycaster>();
		}
	}

	private void OnEnable()
	{
		if (DisableOnMove)
		{
			TouchBehaviour.Instance.OnDirectionChange += InstanceOnOnDirectionChange;
		}
	}

	private void OnDisable()
	{
		if (DisableOnMove)
		{
			SetRaycastValue(true);
			TouchBehaviour.Instance.OnDirectionChange -= InstanceOnOnDirectionChange;
		}
	}

	private void InstanceOnOnDirectionChange(Direction newDir, Direction oldDir)
	{
		// The own flag becomes true when the first event argument is any direction other than
		// Undefined.
		SetRaycastValue(newDir != Direction.Undefined);
	}

	private void SetRaycastValue(bool value)
	{
		mySelfValue = value;
		UpdateValue();
	}

	public void SetOutSideValue(bool any)
	{
		// Repeating the current value returns early, so the raycaster is not touched.
		if (outSideBool == any)
		{
			return;
		}
		outSideBool = any;
		UpdateValue();
	}

	private void UpdateValue()
	{
		if (raycaster == null)
		{
			raycaster = GetComponent<GraphicRaycaster>();
		}
		// For example, an own flag of false and an outside flag of true leave the raycaster
		// enabled. It is disabled only when both flags are false.
		raycaster.enabled = mySelfValue || outSideBool;
	}
}
