/*
 * Moves a decorative flyer sideways by one unit per second of game time along a sine or cosine
 * wave, and deactivates it once x leaves the range -1 to 61 so the spawner can reuse it. For
 * objects flagged as birds, staying visible for over 10 seconds while the player's y is above 0
 * adds progress to a bird-watching achievement.
 */
using UnityEngine;

public class GameBird : MonoBehaviour {

	public float yOfsset;
	public bool negativeMove;
	public bool cosMove;
	public SpriteRenderer SpriteRenderer;
	private Transform _transform;

	public Animator animator;
	public bool isBird = false;
	private bool visible = false;
	private float timeOfVisible = 0f;

	void Awake() {
		this._transform = transform;
	}

	public void Update() {
		this._transform.position = 
			new Vector2 (_transform.position.x + Time.deltaTime * (negativeMove ? 1 : -1), cosMove ? this.GetCosPos(_transform.position.x) : GetSinPos(_transform.position.y));

		if (_transform.position.x < -1f || _transform.position.x > 61f) {
			gameObject.SetActive (false);
		}

		if (visible) {
			if (PlayerController.Instance.transform.position.y > 0f) {
				timeOfVisible += Time.deltaTime;
				// Progress is added once per 10-second stretch, after which the flag and timer
				// reset, so the bird must become visible again before it counts again.
				if (timeOfVisible > 10f) {
					AchievementEvents.OnProgressAdd.Call (AchievementConditionTypes.LOOK_FOR_BIRD, 1f);
					this.visible = false;
					this.timeOfVisible = 0f;
				}
			}
		}
	}

	private float GetCosPos(float y) {
		// One wave spans 16 units of x: at x = 8 the cosine gives -0.5 + yOfsset.
		return Mathf.Cos(_transform.position.x / 8 * Mathf.PI) / 2f + yOfsset;
	}

	private float GetSinPos(float y) {
		return Mathf.Sin(_transform.position.x / 8 * Mathf.PI) / 2f + yOfsset;
	}

	public void OnBecameVisible() {
		if (!isBird)
			return;
		visible = true;
		timeOfVisible = 0f;
	}

	public void OnBecameInvisible() {
		if (!isBird)
			return;
		visible = false;
		timeOfVisible = 0f;
	}
}
