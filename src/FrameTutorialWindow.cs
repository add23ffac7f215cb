/*
 * Pause-style window that shows one or more tutorial pages in a horizontal snapping scroll view,
 * with indicator dots when there is more than one page. Show queues the types, fades the canvas in
 * while game time is frozen, and spawns one page per frame from the queue, reusing pooled page
 * objects. The next button and the scroll snap move the current index; stepping past the last page
 * fades the window out, restores time and deactivates it. OnDisable then returns every page to the
 * pool, unloads its sprite, and runs follow-up actions chosen by the single page shown or the
 * first-game flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FrameTutorialWindow : AbstractWindow<FrameTutorialWindow> {

	/// <summary>
	/// Types waiting to become pages; drained one per frame by SpawnElementsCoroutine and cleared
	/// on disable.
	/// </summary>
	private Queue<FrameTutorialTypes> framesList = new Queue<FrameTutorialTypes>();
	/// <summary>
	/// Set only by the single-type Show; OnDisable uses it to open the chest window or empty the
	/// bag after that page closes.
	/// </summary>
	private FrameTutorialTypes lastType = FrameTutorialTypes.NONE;

	public GameObject counterPrefab;
	/// <summary>
	/// -1 means no indicator is in use; otherwise the index of the page being shown.
	/// </summary>
	private int currentCounterIndex = -1;
	/// <summary>
	/// Paired by index with onCounters: offCounters[i] is the first child of the i-th counter
	/// object and onCounters[i] is that child's own first child, the lit dot.
	/// </summary>
	public List<GameObject> offCounters = new List<GameObject>();
	public List<GameObject> onCounters = new List<GameObject>();
	private bool isFirstGameTutorial;

	public CanvasGroup CanvasGroup;
	public GameObject prefab;
	public ScrollRect scrollRect;
	public Transform elementsParent;
	public Transform disabledElementsParent;
	public GameObject nextButton;
	public HorizontalLayoutGroup layout;

	private List<GameObject> elements = new List<GameObject>();
	/// <summary>
	/// Pool of hidden pages parked under disabledElementsParent, reused before the prefab is
	/// instantiated again.
	/// </summary>
	private List<GameObject> disabledElements = new List<GameObject>();

	private Animator anim;

	private IEnumerator ShowCoroutine(CanvasGroup CanvasGroup) {
		var t = 0f;

		// Freezes game time, so the fades step with unscaled delta time; Hide's callback sets the
		// time scale back to 1.
		Time.timeScale = 0f;

		CanvasGroup.interactable = false;
		// Input to the UI below is blocked from the start, while the window itself stays
		// non-interactable until fully visible.
		CanvasGroup.blocksRaycasts = true;
		PausePanel.SpeedRaiseUp = false;

		// During a loading screen the window jumps straight to full opacity, so the fade loop
		// below is skipped once loading ends.
		if (LoadingScreen.IS_LOADING_NOW) {
			t = 1f;
			CanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
		}

		while (LoadingScreen.IS_LOADING_NOW) yield return null;

		// Stepping t by twice the unscaled delta makes the fade last about half a second: at 60
		// fps t grows by about 0.033 per frame.
		while (CanvasGroup.alpha < 1f) {
			CanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
			yield return null;
			t += Time.unscaledDeltaTime * 2f;
		}

		CanvasGroup.interactable = true;
	}

	private IEnumerator HideCoroutine(CanvasGroup CanvasGroup, Action callback) {
		CanvasGroup.interactable = false;
		CanvasGroup.blocksRaycasts = false;

		var t = 0f;
		while (CanvasGroup.alpha > 0f) {
			CanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
			yield return null;
			t += Time.unscaledDeltaTime * 2f;
		}

		CanvasGroup.interactable = true;
		callback();
	}

	/// <summary>
	/// Multi-page entry: lastType stays NONE, so no per-page follow-up runs when the window closes.
	/// </summary>
	public void Show(FrameTutorialTypes[] types, bool isFirstGameTutorial = true) {
		this.lastType = FrameTutorialTypes.NONE;
		this.isFirstGameTutorial = isFirstGameTutorial;

		CanvasGroup.alpha = 0f;
		gameObject.SetActive(true);

		// Sizes the indicator row before queueing; a single type hides it.
		EnableCounter(types.Length);

		foreach (var type in types) {
			framesList.Enqueue (type);
		}

		// Both coroutines start together, so pages spawn while the fade runs.
		StartCoroutine(ShowCoroutine(CanvasGroup));
		StartCoroutine(SpawnElementsCoroutine());

		UIEvents.OnWindowShow.Call (gameObject);
	}

	void Start() {
		// Padding is half the popup canvas width on each side and spacing is the full width, e.g.
		// a width of 1920 gives 960 per side and 1920 between pages.
		int sizeDeltaX = (int)InterfaceController.instance.popupCanvas.GetComponent<RectTransform>().sizeDelta.x;
		this.layout.padding.left = sizeDeltaX / 2;
		this.layout.padding.right = sizeDeltaX / 2;
		this.layout.spacing = sizeDeltaX;
	}

	public void Show(FrameTutorialTypes type) {
		this.lastType = type;
		this.isFirstGameTutorial = false;
		CanvasGroup.alpha = 0f;
		gameObject.SetActive(true);

		// A single page never shows indicator dots.
		DisableCounter();

		framesList.Enqueue (type);

		StartCoroutine(ShowCoroutine(CanvasGroup));
		StartCoroutine(SpawnElementsCoroutine());

		UIEvents.OnWindowShow.Call (gameObject);
	}

	public override void OnDisable() {
		// Turns off the audio snapshot that OnEnable switched on.
		SoundsController.instance.SetTutorialSnapShot (false);
		base.OnDisable ();
		if (this.isFirstGameTutorial)
			FrameTutorialController.Instance.OnHideFirstGameTutorial ();
		if (this.lastType == FrameTutorialTypes.CHEST)
			ChestController.Instance.chestWindow.Show ();
		if (this.lastType == FrameTutorialTypes.ITEMS)
			BagController.Instance.RemoveAllFromBag();

		// Runs after the follow-ups on every disable, not only after Hide, so pages always return
		// to the pool.
		UnloadCurrentData();
	}

	private IEnumerator SpawnElementsCoroutine() {
		// Resets to page 0 even after DisableCounter set -1, so one Next press on a single page
		// reaches childCount 1 and hides.
		this.currentCounterIndex = 0;

		scrollRect.horizontalNormalizedPosition = 0f;
		// The count is read before any dequeue, so the first dot lights only for multi-page shows.
		if (framesList.Count > 1)
			SetCounter (0);

		while (framesList.Any()) {
			SpawnType(framesList.Dequeue());
			// Spawns one page per frame.
			yield return null;
		}
	}

	private void SpawnType(FrameTutorialTypes type) {
		GameObject element = null;
		if (disabledElements.Any()) {
			// Reuses the first pooled page; its sprite was already cleared and unloaded in
			// UnloadCurrentData.
			element = disabledElements [0].gameObject;
			disabledElements.Remove (element);
		} else {
			element = Instantiate(prefab);
		}

		element.transform.SetParent (elementsParent);
		element.transform.localScale = Vector3.one;
		element.SetActive (true);

		// Localisation keys use the enum name, e.g. DIG reads UI.FrameTutorial.Text.DIG and
		// UI.FrameTutorial.Name.DIG.
		string text = LanguageManager.Instance.GetTextValue("UI.FrameTutorial.Text." + type);
		string name = LanguageManager.Instance.GetTextValue("UI.FrameTutorial.Name." + type);

		Sprite sprite = FrameTutorialController.Instance.LoadTutorialFromResources (type);

		FrameTutorialWindowElement ui = element.GetComponent<FrameTutorialWindowElement>();
		ui.Init(name, text, sprite);

		element.name = type.ToString();
		elements.Add(element);
	}

	private void SetCounter(int i) {
		this.currentCounterIndex = i;
		this.onCounters.ForEach(o => o.SetActive(false));
		// Lights exactly one dot; i must be a valid index into onCounters.
		this.onCounters [i].SetActive (true);
	}

	private void ShowNextFrame() {
		// Scrolls to the page at the already incremented index; onScrollFinish then lights the
		// matching dot through OnOnScrollFinish.
		scrollRect.GetComponent<HorizontalScrollSnap> ().StartSnap (this.currentCounterIndex);
	}

	public void OnNextFrameButtonClick() {
		++this.currentCounterIndex;
		// An index equal to the number of spawned pages means the last page was passed, e.g. with
		// 3 pages the third press reaches 3 and hides.
		if (this.currentCounterIndex == this.elementsParent.childCount) {
			this.Hide ();
		} else {
			ShowNextFrame ();
		}
	}

	public override void Hide() {
		UIEvents.OnWindowHide.Call (gameObject);

		StartCoroutine(HideCoroutine(CanvasGroup, () => {
			// Runs after the fade-out: unfreezes time and deactivates the window, which triggers
			// OnDisable.
			Time.timeScale = 1f;
			PausePanel.SpeedRaiseUp = true;
			gameObject.SetActive(false);
		}));
	}

	protected override void ContinueShow() {
	}

	private void UnloadCurrentData() {
		foreach (var e in elements) {
			var ui = e.GetComponent<FrameTutorialWindowElement>();
			var currentSprite = ui.image.sprite;
			// The reference is cleared before unloading so the pooled image no longer points at
			// the unloaded sprite.
			ui.image.sprite = null;
			FrameTutorialController.Instance.UnloadData(currentSprite);
			ui.gameObject.SetActive(false);
			ui.transform.SetParent(disabledElementsParent);
			disabledElements.Add(ui.gameObject);
		}

		framesList.Clear();
		elements.Clear();

		// Releases assets left unreferenced once the page sprites were dropped.
		Resources.UnloadUnusedAssets();
	}

	protected override void OnForceClose() {
	}

	private void OnApplicationPause(bool pause) {
	}

	private void EnableCounter(int count) {
		// With 0 or 1 pages the dots are hidden and the index becomes -1.
		if (count <= 1) {
			DisableCounter ();
			return;
		}

		// Clones the counter prefab under the same parent until there is one counter per page,
		// e.g. 14 pages with 1 counter adds 13.
		if (this.offCounters.Count < count) {
			int remain = count - this.offCounters.Count;
			for (int i = 0; i < remain; ++i) {
				var counter = Instantiate (this.counterPrefab, this.counterPrefab.transform.parent);
				counter.SetActive (true);
				this.offCounters.Add (counter.transform.GetChild (0).gameObject);
				this.onCounters.Add (counter.transform.GetChild (0).GetChild (0).gameObject);
			}
		}

		// Shows the first count counters and hides the rest; all lit dots start off until
		// SetCounter runs.
		for (int i = 0; i < count; ++i) {
			this.offCounters [i].transform.parent.gameObject.SetActive (true);
		}

		for (int i = count; i < this.offCounters.Count; ++i) {
			this.offCounters [i].transform.parent.gameObject.SetActive (false);
		}

		this.onCounters.ForEach (o => o.SetActive (false));
		this.currentCounterIndex = 0;
	}

	private void DisableCounter() {
		this.currentCounterIndex = -1;
		// Hides the counter objects, the parents of the list entries, not just the dots.
		this.offCounters.ForEach (o => o.transform.parent.gameObject.SetActive (false));
		this.onCounters.ForEach (o => o.SetActive (false));
	}

	protected override void Awake() {
		base.Awake ();
		Instance = this;
		// Registers the prefab itself as counter 0, so clones added by EnableCounter follow it in
		// both lists.
		this.offCounters.Add (this.counterPrefab.transform.GetChild (0).gameObject);
		this.onCounters.Add (this.counterPrefab.transform.GetChild (0).GetChild(0).gameObject);
	}

	public override void OnEnable() {
		base.OnEnable ();
		// Scroll movement is watched to detect a hand swipe for the swipe sound.
		this.scrollRect.onValueChanged.AddListener (this.Call);
		this.scrollRect.GetComponent<HorizontalScrollSnap> ().onScrollFinish += this.OnOnScrollFinish;
		SoundsController.instance.SetTutorialSnapShot (true);
	}

	void OnOnScrollFinish (int i) {
		this.SetCounter (i);
	}

	bool scrollingByHand = false;
	bool scrolled = false;

	void Call (Vector2 position) {
		// Counts as scrolled only past 0.01 normalized position and only during a drag, so snaps
		// started by the Next button play no sound.
		if (position.x > 0.01f && this.scrollingByHand) {
			this.scrolled = true;
		}
	}

	public void OnStartDrag(BaseEventData data) {
		this.scrolled = false;
		this.scrollingByHand = true;
	}

	public void OnEndDrag(BaseEventData eventData) {
		// Plays the swipe sound once for each drag that actually moved.
		if (this.scrolled)
			SoundsController.instance.PlaySoundUI (AudioTypes.SWIPE);
		this.scrolled = false;
		this.scrollingByHand = false;
	}
}
