using UnityEngine;

public class FrameTutorialController : Singleton<FrameTutorialController> {

	private const string LOAD_PATH = "FrameTutorial/FrameSprites/";

	public FrameTutorialWindow window;

	private bool canShowSticker = false;
	private bool save = false;

	public void ShowFullTutorial() {
		if (PausePanel.Instance.pauseGO.activeSelf)
			PausePanel.Instance.Close (true);
		
		// END TUTOR MOVE
		IngameTutorial.FinishTutorial(IngameTutorialTypes.MOVE);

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
	}

	public Sprite LoadTutorialFromResources(FrameTutorialTypes frame) {
		var sprite = Resources.Load<Sprite>(LOAD_PATH + frame);

		return sprite;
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
	}
}
