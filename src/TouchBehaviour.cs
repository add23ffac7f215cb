/*
 * Turns pointer input on a UI element into a virtual joystick, a tap-to-open inventory, beacon
 * pickup and a hard-press inventory. Pointer down records the world point and classifies the press
 * as a tap near the player, a touch on a beacon or clicked pointer, or a joystick press. Drag
 * measures the finger's offset from the joystick circle, maps it to one of four directions outside
 * a 0.55 dead zone, and raises OnDirectionChange with the previous and new direction. Pointer up
 * and end drag resolve whatever the press was classified as. Update and FixedUpdate poll touch
 * pressure to open and close the item panel, and the flags downed, inventory, beachonTouch and
 * pressureInventory carry state between these callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchBehaviour : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler, IEndDragHandler, IBeginDragHandler
{
	/// <summary>
	/// A touch counts as a hard press when its pressure exceeds maximumPossiblePressure divided by
	/// this value. A maximum of 6 gives a threshold of 3.
	/// </summary>
	public const float PRESSURE_TOUCH_MAX_PERCENT = 2f;
	/// <summary>
	/// Static copy of pressureInventory, rewritten on every pressure poll.
	/// </summary>
	public static bool PRESSURE_TOUCH = false;
	public RectTransform Circle;
	public RectTransform Center;
	[HideInInspector]
	public Vector2 delta;
	public Direction CurrentDirection;
	public bool IsPressed;
	public PlayerController playerController;
	public bool downed;
	public VegetableAutoSleepController VegetableAutoSleepController;
	private Vector3 downPoint;
	private bool inventory;
	private bool pressureInventory;
	private bool beachonTouch;
	public InterfaceController interfaceController;
	private bool dragReturn;
	private BeaconBehaviour beacon;
	private bool pressureDowned;
	public float dogTapRadius = 0.5f;
	private bool isTablet;
	private int itemMask = -100;
	public static bool _INPUT_LOG_ENABLE;

	public Text logText;
	/// <summary>
	/// Besides storing the flag, the setter shows or hides the log text on the current instance
	/// when one exists.
	/// </summary>
	public static bool INPUT_LOG_ENABLE
		{
			set
			{
				_INPUT_LOG_ENABLE = value;
				if (Instance)
				{
						Instance.logText.gameObject.SetActive(value);
				}
			}
			get{
				return _INPUT_LOG_ENABLE;
			}
		}

	/// <summary>
	/// Instance is assigned in the constructor, so it refers to the most recently constructed
	/// component.
	/// </summary>
	public TouchBehaviour()
	{
		Instance = this;
	}

	public static TouchBehaviour Instance { get; private set; }

	public event Action<Direction, Direction> OnDirectionChange;

	private void Awake()
	{
		// Tablets are detected by a device model containing "iPad", and the pressure checks treat
		// them as never hard-pressing.
		isTablet = UnityEngine.SystemInfo.deviceModel.Contains("iPad");
	}

	private void OnDestroy()
	{
		// Clearing the event drops every subscriber when this component is destroyed.
		OnDirectionChange = null;
	}

	private void Start()
	{
		// Start fails fast when the joystick graphics are not assigned, because later callbacks
		// use them without checks.
		if (Circle == null)
		{
			throw new NullReferenceException("Circle");
		}
		if (Center == null)
		{
			throw new NullReferenceException("Center");
		}
		interfaceController.OnOpenWindow += InterfaceControllerOnOnOpenWindow;
	}

	/// <summary>
	/// When a window opens during a press, a synthetic release with null event data resets the
	/// press state. OnPointerUp never reads its argument.
	/// </summary>
	private void InterfaceControllerOnOnOpenWindow()
	{
		if (downed)
		{
			OnPointerUp(null);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// The screen point is converted to world space through the pressing camera. Z is flattened
		// so that later distance checks are planar.
		var point = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
		point.z = 0;
		downPoint = point;
		OnPointerDown(point, true);
	}

	private void OnApplicationPause(bool value)
	{
		if (value)
		{
			// On pause, listeners hear a stop and the joystick is hidden, but CurrentDirection
			// itself keeps its value.
			if (OnDirectionChange != null && CurrentDirection != Direction.Undefined)
			{
				OnDirectionChange(CurrentDirection, Direction.Undefined);
			}
			downed = false;
			Circle.gameObject.SetActive(false);
			Center.gameObject.SetActive(false);
		}
	}

	private void OnPointerDown(Vector3 pointDown, bool checkInventory,bool checkBeachonTouch = true)
	{
		// Presses are ignored while any window is open, or while sleeping in the house once the
		// tutorial has started.
		if (InterfaceController.instance.IsAnyWindowsOpened())
		{
			return;
		}
		if(LevelController.ISTutorialStarted() && SleepController.Instance.IsSleeping && SleepController.Instance.IsSleepingHouse)
		{
			return;
		}

		downed = true;

		this.VegetableAutoSleepController.RegisterAction();
		this.pressureInventory = false;
		// A tap is an inventory tap unless sleeping in the house; otherwise it needs tutorial
		// permission, checkInventory, and a distance to the player below dogTapRadius. With the
		// default 0.5, a tap 0.3 units away counts, and the method returns before showing the
		// joystick.
		inventory = SleepController.Instance.IsSleepingHouse && SleepController.Instance.IsSleeping
			? false
			: TutorialController.CanOpenInventory() && checkInventory && Vector3.Distance(pointDown, PlayerController.Instance.transform.position) < dogTapRadius;

		// pressureInventory was cleared just above, so only an inventory tap returns here.
		if (inventory || pressureInventory)
		{
			return;
		}

		if (checkBeachonTouch)
		{
			// Touching a beacon, or having a clicked pointer, marks the press as a beacon touch,
			// and its handling waits for the drag or the release.
			beacon = UseableItemController.Instance.ChechTouchToBeacon(pointDown);
			if (beacon != null || PointerBehaviour.currentClicked != null)
			{
				beachonTouch = true;
				return;
			}
		}
		// IsPressed is set before the alive check, so a dead player's press counts as pressed but
		// shows no joystick.
		IsPressed = true;

		if(!DeathContoller.Instance.IsAlive)
		{
			return;
		}

		Circle.gameObject.SetActive(true);
		Center.gameObject.SetActive(true);
		// The joystick circle is centred on the press point, and the knob is reset to the circle's
		// centre.
		var cursorPoint = pointDown;
		cursorPoint.z = 0;
		downPoint = cursorPoint;
		Circle.position = cursorPoint;
		Center.localPosition = Vector3.zero;
	}

	private void Update()
	{
		UpdateLogs();

		if (downed)
		{
			// After a hard press opens the panel, pressureDowned stops further pressure handling
			// until the press ends and the else branch clears it.
			if (pressureDowned)
			{
				return;
			}

			if(Input.touchCount == 0)
			{
				pressureInventory = false;
			}
			else
			{
				// Only the first touch is tested, and it needs a non-tablet device, pressure above
				// half the maximum, and platform pressure support.
				pressureInventory = (isTablet ? false : (Input.GetTouch(0).pressure > Input.GetTouch(0).maximumPossiblePressure / PRESSURE_TOUCH_MAX_PERCENT)) && Input.touchPressureSupported;
			}

			// A visible pause panel or a tutorial that forbids the inventory cancels the hard
			// press.
			pressureInventory &= !PausePanel.Instance.pauseGO.activeInHierarchy;
			pressureInventory &= TutorialController.CanOpenInventory();
			PRESSURE_TOUCH = pressureInventory;
			if (PRESSURE_TOUCH)
			{
				// A hard press overrides a pending inventory tap, so the release will not toggle
				// the panel again.
				if(inventory)
				{
					inventory = false;
				}

				Vector2 inventoryPositionOnUI;
				// The mouse position is converted into the main UI canvas's local space, so the
				// panel opens under the finger.
				RectTransformUtility.ScreenPointToLocalPointInRectangle((
					InventoryItemsController.Instance.itemPanelController.mainUICanvas.transform as RectTransform),
					Input.mousePosition,
					InventoryItemsController.Instance.itemPanelController.mainUICanvas.worldCamera,
					out inventoryPositionOnUI);
				inventoryInstance.Open(inventoryPositionOnUI);
				pressureDowned = true;
			}
		}
		else
		{
			pressureDowned = false;
		}
	}
	public ItemPanelController inventoryInstance;

	public void FixedUpdate()
	{
		// This polling runs only while timeScale is below 1. Here a hard press stays latched
		// through previousState while any touch remains.
		if(Time.timeScale < 1f)
		{
			var previousState = PRESSURE_TOUCH;
			if (Input.touchCount == 0)
			{
				pressureInventory = false;
				// With no touches left, the press itself is also ended.
				downed = false;
			}
			else
			{
				pressureInventory = isTablet ? false : (previousState || (Input.GetTouch(0).pressure > Input.GetTouch(0).maximumPossiblePressure / PRESSURE_TOUCH_MAX_PERCENT && Input.touchPressureSupported));
			}
			pressureInventory &= !PausePanel.Instance.pauseGO.activeInHierarchy;
			PRESSURE_TOUCH = pressureInventory;

			// On the falling edge of a hard press, the panel closes without animation and pressure
			// handling is re-armed.
			if(previousState && !PRESSURE_TOUCH)
			{
				if (inventoryInstance.gameObject.activeInHierarchy)
				{
					inventoryInstance.CloseIgnoreAnimation();
				}
				pressureDowned = false;
			}
		}
	}

	bool dragStarted = false;

	/// <summary>
	/// Builds a debug readout only while logging is on. Pressure strings are cut to four
	/// characters, so "0.3333" becomes "0.33".
	/// </summary>
	void UpdateLogs()
	{
		if(!_INPUT_LOG_ENABLE)
		{
			return;
		}
		var data = "\nIsTablet:" + isTablet + "\nTouches:";
		if (Input.touchCount > 0)
		{
			for (var i = 0; i < Input.touchCount; i++)
			{
				var touch = Input.GetTouch(i);
				var pressure = touch.pressure.ToString(); if(pressure.Length > 4) {pressure = pressure.Substring(0, 4);}
				var maxPressure = touch.maximumPossiblePressure.ToString(); if(maxPressure.Length > 4) {maxPressure = maxPressure.Substring(0, 4);}

				data += "\nTouch " + i + " P: " + pressure + "/" + maxPressure + " 3d: " + (touch.pressure > touch.maximumPossiblePressure / PRESSURE_TOUCH_MAX_PERCENT && Input.touchPressureSupported);
			}
		}
		logText.text = string.Format(
				"DOG DRAG: " + dragStarted + @"
touchPressureSupported: " + Input.touchPressureSupported + @"
Inventory: " + inventory +
data

				, new object[0]);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!downed)
		{
			return;
		}
		
		// Drags during a hard press are ignored, and an open panel is closed as soon as dragging
		// starts.
		if (pressureInventory)
		{
			return;
		}
		if (inventoryInstance.IsOpened())
		{
			inventoryInstance.Close(true);
		}
		// A drag that began as an inventory or beacon tap becomes a joystick press. Pointer down
		// is rerun at the original point with the inventory and beacon checks turned off.
		if (inventory)
		{
			inventory = false;
			OnPointerDown(downPoint, false, false);
		}
		if (beachonTouch)
		{
			beachonTouch = false;
			OnPointerDown(downPoint,false,false);
		}

		// delta is the finger's world offset from the circle centre, which stays where the press
		// or drag began.
		var touch = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
		var origin = Circle.position;
		delta = (Vector2)touch - (Vector2)origin;
		var deadZoneRadius = 0.55f;
		if (delta.magnitude > deadZoneRadius)
		{
			float xa = 0, ya = 0;
			bool intersect = SegmentCircleIntersection(origin.x, origin.y, deadZoneRadius, origin.x, origin.y, touch.x, touch.y, ref xa, ref ya);
		}

		Direction dir;
		// Inside the dead zone the direction is Undefined, but the knob still turns to face the
		// finger. The angle from +x is negated when delta points downward, giving a signed
		// rotation.
		if (delta.magnitude < deadZoneRadius)
		{
			dir = Direction.Undefined;
			var angle = Vector2.Angle(new Vector2(1, 0), delta);
			if (Vector2.Angle(delta, new Vector2(0, -1)) < 90)
			{
				angle = -angle;
			}
			Center.rotation = Quaternion.Euler(0, 0, angle);
		}
		else
		{
			// Outside the dead zone, angle is measured from the (1,1) diagonal and negated on the
			// far side of (-1,1). It is then shifted by 180 and split into quarters. Delta (1,0)
			// gives -45, then 135, which is Right; delta (0,1) gives 45, then 225, which is Up.
			var angle = Vector2.Angle(Vector2.one, delta);

			var oangle = Vector2.Angle(new Vector2(1, 0), delta);
			if (Vector2.Angle(delta, new Vector2(-1, 1)) > 90)
			{
				angle = -angle;
			}
			if (Vector2.Angle(delta, new Vector2(0, -1)) < 90)
			{
				oangle = -oangle;
			}
			Center.rotation = Quaternion.Euler(0, 0, oangle);

			angle = (angle + 180) % 360;
			if (angle < 90)
			{
				dir = Direction.Down;
			}
			else if (angle < 180)
			{
				dir = Direction.Right;
			}
			else if (angle < 270)
			{
				dir = Direction.Up;
			}
			else
			{
				dir = Direction.Left;
			}
		}
		// Listeners hear only real changes, with the previous direction first and the new one
		// second.
		if (dir != CurrentDirection)
		{
			if (OnDirectionChange != null)
			{
				OnDirectionChange(CurrentDirection, dir);
			}
			CurrentDirection = dir;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// The press ends, and a panel opened by a hard press is closed.
		this.VegetableAutoSleepController.RegisterAction(false);
		downed = false;
		dragStarted = false;
		if (PRESSURE_TOUCH && inventoryInstance.IsOpened())
		{
			inventoryInstance.Close(true);
		}

		// A beacon touch ends by returning the beacon to the bag, or by releasing the clicked
		// pointer when no beacon was hit. No direction change is reported in that case.
		if(beachonTouch)
		{
			if(beacon == null)
			{
				if (PointerBehaviour.currentClicked != null)
				{
					PointerBehaviour.RemoveClicked();
				}
			}
			else
			{
				beacon.ReturnToBag();
			}
			beachonTouch = false;
			return;
		}

		var touch = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
		var origin = Circle.position;

		if(inventory)
		{
			// An inventory tap that ends as a drag opens the panel at the player, unless the game
			// is fully paused.
			if(Time.timeScale != 0f)
			{
				inventoryInstance.Open(playerController.transform.position);
			}
			return;
		}

		delta = (Vector2)touch - (Vector2)origin;
		// Ending inside the dead zone reports a stop. Ending outside it leaves the last direction
		// active.
		if (delta.magnitude < 0.55f)
		{
			if (OnDirectionChange != null)
			{
				OnDirectionChange(CurrentDirection, Direction.Undefined);
			}
			CurrentDirection = Direction.Undefined;
		}
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		// A hard-press panel is closed without animation before the release is classified.
		if(pressureInventory && inventoryInstance.IsOpened())
		{
			inventoryInstance.CloseIgnoreAnimation(false);
		}
		this.VegetableAutoSleepController.RegisterAction(false);
		downed = false;
		if (beachonTouch)
		{
			if (beacon == null)
			{
				if (PointerBehaviour.currentClicked != null)
				{
					PointerBehaviour.RemoveClicked();
				}
			}
			else
			{
				beacon.ReturnToBag();
			}
			beachonTouch = false;
			return;
		}

		// Non-beacon releases drop any clicked pointer.
		PointerBehaviour.currentClicked = null;
		if (inventory)
		{
			// An inventory tap toggles the panel, unless the pause panel is showing.
			if (!PausePanel.Instance.pauseGO.activeInHierarchy)
			{
				if(inventoryInstance.IsOpened())
				{
					inventoryInstance.Close(true);
				}
				else
				{
					inventoryInstance.Open(playerController.transform.position);
				}
			}
			return;
		}
		IsPressed = false;
		Circle.gameObject.SetActive(false);
		Center.gameObject.SetActive(false);

		if(OnDirectionChange != null && CurrentDirection != Direction.Undefined)
		{
			OnDirectionChange(CurrentDirection, Direction.Undefined);
		}
		CurrentDirection = Direction.Undefined;
		// After a joystick release, blocked sleep starts when energy is under its boundary, no
		// touches remain, auto-eat has not triggered, and slow sleep is allowed.
		if(EnergyController.Instance.IsUnderBoundaryValue(checkB:true) && Input.touchCount == 0 && !AutoEatController.Instance.triggered && AutoEatController.Instance.CanSlowSleep())
		{
			SleepController.Instance.StartBlockedSleep();
		}
	}

	/// <summary>
	/// Finds where segment (x1,y1)-(x2,y2) crosses the circle of radius r around (x0,y0). One
	/// endpoint must be inside the circle and the other outside, and the first line intersection
	/// inside the segment's bounding box wins. For centre (0,0), r 0.55 and a segment to (1,0), the
	/// result is (0.55,0).
	/// </summary>
	private bool SegmentCircleIntersection(float x0, float y0, float r, float x1, float y1, float x2, float y2, ref float xa, ref float ya)
	{
		float dist1 = Mathf.Sqrt(Mathf.Pow(x1 - x0, 2) + Mathf.Pow(y1 - y0, 2));
		float dist2 = Mathf.Sqrt(Mathf.Pow(x2 - x0, 2) + Mathf.Pow(y2 - y0, 2));

		if (dist1 > r && dist2 > r) return false;
		if (dist1 < r && dist2 < r) return false;

		float xa0 = 0, ya0 = 0, xa1 = 0, ya1 = 0;

		if (LineCircleIntersection(x0, y0, r, x1, y1, x2, y2, ref xa0, ref ya0, ref xa1, ref ya1) < 1)
		{
			return false;
		}

		float minx = Mathf.Min(x1, x2);
		float maxx = Mathf.Max(x1, x2);
		float miny = Mathf.Min(y1, y2);
		float maxy = Mathf.Max(y1, y2);

		if (xa0 >= minx && xa0 <= maxx && ya0 >= miny && ya0 <= maxy)
		{
			xa = xa0;
			ya = ya0;
			return true;
		}
		
		if (xa1 >= minx && xa1 <= maxx && ya1 >= miny && ya1 <= maxy)
		{
			xa = xa1;
			ya = ya1;
			return true;
		}

		return false;
	}

	private bool EqualFloats(float a, float b, float delta)
	{
		return (Mathf.Abs(a - b) <= delta);
	}

	/// <summary>
	/// The line is written as f*y = e*x + d, which holds at both points. Substituting it into the
	/// circle equation x^2 + y^2 + b*x + c*y + a = 0 gives the quadratic A*x^2 + B*x + C = 0. For
	/// the example above, A is 1, B is 0, C is -0.3025 and det is 1.21, giving x = ±0.55.
	/// </summary>
	private int LineCircleIntersection(float x0, float y0, float r, float x1, float y1, float x2, float y2, ref float xa, ref float ya, ref float xb, ref float yb)
	{
		float a = x0 * x0 + y0 * y0 - r * r;
		float b = -2 * x0;
		float c = -2 * y0;
		float d = x1 * y2 - x2 * y1;
		float e = y1 - y2;
		float f = x1 - x2;

		// Near-vertical lines get f = 0.001, so the divisions by f below stay finite.
		if (EqualFloats(f, 0, 0.001f))
		{
			f = 0.001f;
		}

		float A = f * f + e * e;
		float B = f * f * b + 2 * d * e + f * c * e;
		float C = a * f * f + d * d + f * c * d;
		float B2 = B * B;
		float det = B2 - 4 * A * C;

		if (det < 0)
		{
			return 0; //No intersections
		}
		else if (det < 0.001) //One intersection, return it
		{
			xa = -B / (2 * A);
			ya = (e * xa + d) / f;
			return 1;
		}

		xa = (-B + Mathf.Sqrt(det)) / (2 * A);
		ya = (e * xa + d) / f;
		xb = (-B - Mathf.Sqrt(det)) / (2 * A);
		yb = (e * xb + d) / f;

		return 2; //Two intersections
	}

	/// <summary>
	/// A dead player blinks and no drag starts. Otherwise, with no window open, a drag wakes the
	/// player, closes the pause panel, and re-centres the joystick at the drag start. The direction
	/// is reset to Undefined with a stop event.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		if(!DeathContoller.Instance.IsAlive)
		{
			DeathContoller.Instance.Blink();
			return;
		}
		if (InterfaceController.instance.IsAnyWindowsOpened())
		{
			return;
		}
		if (SleepController.Instance.IsSleeping)
		{
			SleepController.Instance.WakeUp();
		}

		if (PausePanel.Instance.pauseGO.activeInHierarchy)
		{
			PausePanel.Instance.Close();
		}

		// During a hard press the joystick stays hidden, but it is still re-centred below.
		if(!pressureInventory)
		{
			dragStarted = true;
			Circle.gameObject.SetActive(true);
			Center.gameObject.SetActive(true);
		}
		var point = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);
		point.z = 0;
		downPoint = point;
		Circle.position = point;
		Center.localPosition = Vector3.zero;
		delta = Vector2.zero;
		if (OnDirectionChange != null && CurrentDirection != Direction.Undefined)
		{
			OnDirectionChange(CurrentDirection, Direction.Undefined);
		}
		CurrentDirection = Direction.Undefined;
	}

	/// <summary>
	/// Hides the joystick and clears the drag flag, without touching the direction or the press
	/// state.
	/// </summary>
	public void DisableTouchCircle()
	{
		dragStarted = false;
		Circle.gameObject.SetActive(false);
		Center.gameObject.SetActive(false);
	}
}
