/*
 * Runs the inventory panel. Opening places it near the player or a touch point and picks a ring or
 * a vertical layout. Clicks on its InventoryElement slots use and consume items, and closing plays
 * a hide animation. UpdatePanel rebuilds the slots from the controller's slot-keyed dictionary
 * whenever the inventory changes. The animation flag is set on open and cleared by EndOpenAnim or
 * EndCloseAnim; until then, Open(Vector3) and Close ignore calls, while closed tracks whether the
 * panel counts as shown. While the panel is enabled, a coroutine steps touch handling and every
 * element by hand each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ItemPanelController : MonoBehaviour
{
	[Serializable]
	private class SerializedItemPanelController
	{
		public const string NAME = "SerializedItemPanelController";

		[SerializeField]
		public Guid[] Items;

		[SerializeField]
		public int[] Counts;
	}

	public GameObject[] StartList;

	public VerticalLayoutGroup VerticalLayoutGroup;

	public CircleLayoutGroup CircleLayoutGroup;

	public Transform horizontalPosition;

	/// <summary>
	/// Static. It is set false after an item is used, so no second click acts while the panel
	/// closes, and OnDisable sets it back.
	/// </summary>
	public static bool CanClick = true;

	public InventoryItemsController controller;

	public InventoryElement[] elements;

	public Animator animator;

	private bool animation;

	private bool closed = true;

	public Canvas mainUICanvas;

	public static bool openedOnRightSide;

	public static bool blockAnything { get; set; }

	public GraphicRaycaster raycaster;

	private Dictionary<int, ItemData> GetItems()
	{
		return this.controller.inventoryItems;
	}

	private void OnEnable()
	{
		if (!LoadingScreen.IS_LOADING_NOW)
		{
			blockAnything = true;
			PausePanel.SpeedRaiseUp = false;
			SoundsController.instance.OnWindowOrPauseOpen(force: true);
			StartCoroutine(WaitUntouch3d());
		}
	}

	private void OnDisable()
	{
		blockAnything = false;
		VegetableAutoSleepController.instance.RegisterAction(inGame: false);
		CanClick = true;
		// Game speed may rise again only when the pause panel and the frame tutorial window are
		// both hidden.
		if (PausePanel.Instance.pauseGO != null && !PausePanel.Instance.pauseGO.activeInHierarchy && !Singleton<FrameTutorialController>.Instance.window.gameObject.activeInHierarchy)
		{
			PausePanel.SpeedRaiseUp = true;
		}
		TutorialController.OnCloseInventory();
	}

	private void OnApplicationPause(bool pause)
	{
		// Runs on both pause and resume. FromDrag true also restores normal time scale if the
		// panel was open.
		Close(FromDrag: true);
	}

	private void Start()
	{
		try
		{
			// Deactivation comes first, so the panel starts hidden even if subscribing throws.
			gameObject.SetActive(false);
			Singleton<InventoryItemsController>.Instance.OnInventoryItemsChange += InstanceOnOnInventoryItemsChange;
		}
		catch (Exception)
		{
		}
	}

	private void InstanceOnOnInventoryItemsChange(int i, ItemData itemData)
	{
		this.UpdatePanel();
	}

	public void UpdatePanel()
	{
		Dictionary<int, ItemData> items = this.GetItems();
		if (items == null)
		{
			return;
		}
		// Every slot is cleared before the filled ones are set again, so a slot missing from the
		// dictionary shows empty. Each key must be a valid index into elements.
		this.elements.ToList().ForEach(delegate(InventoryElement element)
		{
			element.Init(null);
		});
		items.ToList().ForEach(delegate(KeyValuePair<int, ItemData> pair)
		{
			this.elements[pair.Key].Init(pair.Value);
		});
	}

	public void OnClick(InventoryElement element)
	{
		if (!CanClick)
		{
			return;
		}
		// Tapping a blocked slot only asks to unblock it, and nothing is used.
		if (Singleton<InventoryItemsController>.Instance.IsBlocked(element.slotNumber))
		{
			Singleton<InventoryItemsController>.Instance.UnBlockInventorySlot(element.slotNumber);
			return;
		}
		if (element.item != null)
		{
			// Above ground (player y above 0), only items marked canUseOnGround can be used. A
			// false result from ClickFromPanel leaves both the item and the panel untouched.
			if (Singleton<PlayerController>.Instance.transform.position.y > 0f)
			{
				if (element.item.canUseOnGround && element.item.ClickFromPanel())
				{
					// A tutorial slot is cleared instead of being consumed from the inventory.
					if (element.isTutorialNow)
					{
						element.Clear();
						Close(FromDrag: false);
						return;
					}
					RemoveItem(element.slotNumber);
					CanClick = false;
					Close(FromDrag: false);
				}
			}
			else if (element.item.ClickFromPanel())
			{
				if (element.isTutorialNow)
				{
					element.Clear();
					Close(FromDrag: false);
					return;
				}
				RemoveItem(element.slotNumber);
				CanClick = false;
				Close(FromDrag: false);
			}
		}
	}

	public void RemoveItem(int slot)
	{
		if (!this.controller.inventoryItems.ContainsKey(slot))
		{
			return;
		}
		AchievementEvents.OnProgressAddWithItem.Call(AchievementConditionTypes.USE_ITEM, this.controller.inventoryItems[slot].item);
		// Adds -1 to the slot. A slot left at zero or below is cleared, and then the panel closes
		// and redraws.
		this.controller.AddToSlot(true, slot, -1);
		if (this.controller.inventoryItems.ContainsKey(slot))
		{
			if (this.controller.inventoryItems[slot] != null && this.controller.inventoryItems[slot].count <= 0)
			{
				this.controller.ClearSlot(true, slot);
			}
			Close(FromDrag: false);
			this.UpdatePanel();
		}
	}

	public void Open(Vector3 position)
	{
		if (animation)
		{
			return;
		}
		if (!Singleton<DeathContoller>.Instance.IsAlive)
		{
			return;
		}
		if (DogBehaviour.instance.state == MovementState.Dig)
		{
			return;
		}
		if (InterfaceController.instance.IsAnyWindowsOpened())
		{
			return;
		}
		// This overload always uses the ring layout: onRightSide stays false, so openedOnRightSide is
		// false and the vertical group stays off.
		bool onRightSide = false;
		TutorialController.OnOpenInventory();
		CircleLayoutGroup.enabled = true;
		VerticalLayoutGroup.enabled = false;
		foreach (InventoryElement element in elements)
		{
			element.SetBlockedObjectsToDown(enable: true);
		}
		openedOnRightSide = onRightSide;
		foreach (InventoryElement element in elements)
		{
			element.CheckSide();
		}
		if (IngameTutorial.instance != null && IngameTutorial.instance.refreshInventory)
		{
			foreach (InventoryElement element in elements)
			{
				element.RefreshAfterTutorial();
			}
			IngameTutorial.instance.refreshInventory = false;
		}
		TouchBehaviour.Instance.DisableTouchCircle();
		// Places the panel just below the player: the world position is turned into viewport
		// coordinates (0 to 1) and mapped onto the canvas centred at 0. For example, width 1920
		// and viewport x 0.75 give 1920 × 0.75 − 960 = 480.
		Vector3 belowPlayer = Singleton<PlayerController>.Instance.transform.position;
		belowPlayer.y -= 0.2f;
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(belowPlayer);
		RectTransform canvasRect = mainUICanvas.GetComponent<RectTransform>();
		Vector3 localPosition;
		localPosition.x = canvasRect.rect.width * viewportPoint.x - canvasRect.rect.width / 2f;
		localPosition.y = canvasRect.rect.height * viewportPoint.y - canvasRect.rect.height / 2f;
		localPosition.z = 0f;
		transform.localPosition = localPosition;
		animation = true;
		closed = false;
		VerticalLayoutGroup.enabled = onRightSide;
		gameObject.SetActive(true);
		CircleLayoutGroup.enabled = !onRightSide;
		animator.SetTrigger("Show");
		SoundsController.instance.PlaySound(AudioTypes.INVENTORY_OPEN);
	}

	/// <summary>
	/// Unlike the other overload, this one doesn't check the animation flag or digging, but it
	/// refuses while sleeping. ScreenPoint is used as a canvas-local, centred point.
	/// </summary>
	public void Open(Vector2 ScreenPoint)
	{
		if (!Singleton<DeathContoller>.Instance.IsAlive || Singleton<SleepController>.Instance.IsSleeping)
		{
			return;
		}
		if (InterfaceController.instance.IsAnyWindowsOpened())
		{
			return;
		}
		if (IngameTutorial.instance != null && IngameTutorial.instance.refreshInventory)
		{
			foreach (InventoryElement element in elements)
			{
				element.RefreshAfterTutorial();
			}
			IngameTutorial.instance.refreshInventory = false;
		}
		TutorialController.OnOpenInventory();
		TouchBehaviour.Instance.DisableTouchCircle();
		bool onRightSide = false;
		float width = mainUICanvas.GetComponent<RectTransform>().rect.width;
		float height = mainUICanvas.GetComponent<RectTransform>().rect.height;
		// onRightSide is set when a 180-unit margin around the point crosses any canvas edge; for
		// example, width 1920 and x 800 give 980 > 960. The panel then moves to horizontalPosition
		// and uses the vertical layout.
		onRightSide |= 180f + ScreenPoint.x > width / 2f;
		onRightSide |= -180f + ScreenPoint.x < -width / 2f;
		onRightSide |= 180f + ScreenPoint.y > height / 2f;
		onRightSide |= -180f + ScreenPoint.y < -height / 2f;
		openedOnRightSide = onRightSide;
		if (!onRightSide)
		{
			transform.localPosition = ScreenPoint;
		}
		else
		{
			transform.localPosition = horizontalPosition.localPosition;
		}
		animation = true;
		closed = false;
		CircleLayoutGroup.enabled = false;
		VerticalLayoutGroup.enabled = false;
		gameObject.SetActive(true);
		Canvas.ForceUpdateCanvases();
		CircleLayoutGroup.enabled = !onRightSide;
		VerticalLayoutGroup.enabled = onRightSide;
		foreach (InventoryElement element in elements)
		{
			element.SetBlockedObjectsToDown(!onRightSide);
		}
		animator.SetTrigger("Show");
		animator.Play("CommonUIShowAnimation");
		SoundsController.instance.PlaySoundUI(AudioTypes.INVENTORY_OPEN);
	}

	public bool IsOpened()
	{
		return !closed;
	}

	public void Close(bool FromDrag)
	{
		// Ignored mid-animation or when already closed.
		if (!animation && !closed)
		{
			StopAllCoroutines();
			if (FromDrag)
			{
				PausePanel.SpeedRaiseUp = true;
				Time.timeScale = 1f;
			}
			if (IngameTutorial.instance != null)
			{
				IngameTutorial.instance.OnCloseInventory();
			}
			SoundsController.instance.OnWindoworPauseClose(force: true);
			SoundsController.instance.PlaySoundUI(AudioTypes.INVENTORY_CLOSE);
			closed = true;
			animator.Play("CommonUIHideAnimation");
		}
	}

	public void CloseIgnoreAnimation(bool timeForce = false)
	{
		// Unlike Close, this runs even during an animation and leaves time scale alone.
		if (!closed)
		{
			StopAllCoroutines();
			if (IngameTutorial.instance != null)
			{
				IngameTutorial.instance.OnCloseInventory();
			}
			SoundsController.instance.PlaySoundUI(AudioTypes.INVENTORY_CLOSE);
			SoundsController.instance.OnWindoworPauseClose(force: true);
			closed = true;
			animator.Play("CommonUIHideAnimation");
		}
	}

	private void Disable()
	{
	}

	private void EndOpenAnim()
	{
		// If CloseIgnoreAnimation ran during the opening, closed is already set and the flag stays
		// on until EndCloseAnim.
		if (!closed)
		{
			animation = false;
		}
		if (transform.localScale.x > 1f && IngameTutorial.instance != null)
		{
			IngameTutorial.instance.OnOpenInventory();
		}
	}

	private void EndCloseAnim()
	{
		// Clearing the flag and deactivating lets OnDisable restore input and lets the next Open
		// go ahead.
		animation = false;
		gameObject.SetActive(false);
	}

	private IEnumerator WaitUntouch3d()
	{
		// Repeats every frame until the panel is disabled or Close stops all coroutines.
		while (true)
		{
			TouchBehaviour.Instance.FixedUpdate();
			foreach (InventoryElement element in elements)
			{
				element.Update();
			}
			yield return null;
		}
	}
}
