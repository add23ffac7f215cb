/*
 * Decides when frame tutorial pages appear and remembers which per-place pages have already been
 * shown. The set of unshown types is loaded lazily from the DB parameter FRAME_TUTORIAL_SHOWED, or
 * built from every enum value except NONE when nothing usable is stored. ShowAtPlace removes a
 * type from that set, marks it dirty and asks the window to show it, and Save writes the set back
 * only when it is dirty. ShowFullTutorial shows a fixed sequence regardless of that set. The
 * window calls back here to load and unload page sprites from Resources.
 */
using System.Linq;
using UnityEngine;

public class FrameTutorialController : Singleton<FrameTutorialController> {

	private const string LOAD_PATH = "FrameTutorial/FrameSprites/";

	public FrameTutorialWindow window;

	private bool canShowSticker = false;
	private bool save = false;

	private DBParametrData availableData;
	private AvailableFrameTutorialsContainer available;

	private AvailableFrameTutorialsContainer Available {
		get {
			if (available == null) {
				// The lookup runs only while available is null; once set, the cached object is
				// reused, including one built from defaults.
				availableData = Singleton<DBController>.Instance.GetParamData (SaveController.FRAME_TUTORIAL_SHOWED, 0);
				if (availableData != null)
					available = availableData.ObjectValue as AvailableFrameTutorialsContainer;
				// Covers both a missing record and a stored object of another type: every type
				// except NONE then starts as not yet shown.
				if (available == null)
					available = new AvailableFrameTutorialsContainer { at = System.Enum.GetValues (typeof(FrameTutorialTypes)).Cast<FrameTutorialTypes> ().Where (t => t != FrameTutorialTypes.NONE).ToList () };
			}
			return available;
		}
	}

	public void ShowFullTutorial() {
		if (PausePanel.Instance.pauseGO.activeSelf)
			PausePanel.Instance.Close (true);
		
		// END TUTOR MOVE
		IngameTutorial.FinishTutorial(IngameTutorialTypes.MOVE);

		// Passing false means hiding this sequence does not run the first-game callback in the
		// window's OnDisable.
		window.Show(new FrameTutorialTypes[] {
			FrameTutorialTypes.MOVE,
			FrameTutorialTypes.DIG,
			FrameTutorialTypes.PARAMS,
			FrameTutorialTypes.PARAM_FOOD,
			FrameTutorialTypes.PARAM_BAG,
			FrameTutorialTypes.PARAM_ENERGY,
			FrameTutorialTypes.PARAM_FEAR,
			FrameTutorialTypes.PARAM_HEALTH,
			FrameTutorialTypes.ITEMS,
			FrameTutorialTypes.USEABLE_ITEMS,
			FrameTutorialTypes.COLLECTIONS,
			FrameTutorialTypes.CHEST,
			FrameTutorialTypes.ENEMIES,
			FrameTutorialTypes.PORTAL,
		}, false);
	}

	protected override void Awake() {
		base.Awake ();
		Instance = this;
	}

	public void Save() {
		// Writes only when ShowAtPlace has changed the set since the last save; calling Save
		// before any ShowAtPlace does nothing.
		if (!save)
			return;
		save = false;
		if (availableData == null)
			availableData = new DBParametrData (SaveController.FRAME_TUTORIAL_SHOWED, 0);
		// The field available is used rather than Available; it is non-null here because save is
		// set only after ShowAtPlace has read Available.
		availableData.SetObjectContinedObject (available, typeof(AvailableFrameTutorialsContainer).ToString ());
		Singleton<DBController>.Instance.AddObject (availableData);
	}

	/// <summary>
	/// Shows the page of a place the first time the dog comes there; once shown it is no longer available.
	/// </summary>
	public void ShowAtPlace(FrameTutorialTypes type) {
		// Remove returns false for a type that was already shown or is not in the set, so each
		// place page is shown at most once per stored set.
		if (!Available.at.Remove (type))
			return;
		save = true;
		window.Show (type);
	}

	public Sprite LoadTutorialFromResources(FrameTutorialTypes frame) {
		// The sprite is named after the enum value, e.g. MOVE loads
		// FrameTutorial/FrameSprites/MOVE.
		return Resources.Load<Sprite>(LOAD_PATH + frame);
	}

	public void UnloadData(Sprite currentFrameData) {
		Resources.UnloadAsset(currentFrameData);
	}

	private bool CanShowFirstGameTutorial() {
		return !PlayerPrefs.HasKey("GameRun");
	}

	private bool CanShowSticker() {
		return canShowSticker;
	}

	public void OnHideFirstGameTutorial() {
		if (IngameTutorial.instance != null)
			IngameTutorial.instance.CheckOtherTutorials ();
	}
}
