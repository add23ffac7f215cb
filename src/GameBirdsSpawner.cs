/*
 * Spawns a bird every 5 to 15 seconds for as long as this object lives, reusing inactive birds
 * from its own pool before instantiating new ones. Each spawn picks a direction, wave shape and
 * animation at random, then places the bird on either a background layer at small scale or the
 * prefab's layer at larger scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameBirdsSpawner : MonoBehaviour {
	public GameBird birdPrefab;
	private List<GameBird> birds = new List<GameBird>();

	public string[] birdsAnim;
	/// <summary>
	/// Parallel to birdsAnim: birdsBool[i] says whether animation i counts as a bird for the
	/// achievement, so both arrays need the same length.
	/// </summary>
	public bool[] birdsBool;

	void Awake() {
		this.StartCoroutine(SpawnEnumerator());
	}

	IEnumerator SpawnEnumerator() {
		while (true) {
			this.SpawnBird();
			yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 15f));
		}
	}

	private GameBird GetBird() {
		// Inactive birds are the ones GameBird switched off after they left the x range.
		var result = birds.FirstOrDefault(bird => !bird.gameObject.activeSelf);
		if (result != null)
			return result;
		result = Instantiate (this.birdPrefab.gameObject).GetComponent<GameBird> ();
		result.transform.SetParent (this.transform);
		this.birds.Add (result);
		return result;
	}

	private void SpawnBird() {
		var bird = this.GetBird ();
		bird.gameObject.SetActive (true);
		bird.cosMove = UnityEngine.Random.Range(0, 2) == 0;
		bird.negativeMove = UnityEngine.Random.Range(0, 2) == 0;

		var animIndex = UnityEngine.Random.Range(0, birdsAnim.Length);

		bird.isBird = this.birdsBool [animIndex];
		bird.animator.Play(birdsAnim[animIndex]);
		// Starts at x 0 when moving right and at 60 when moving left, both inside GameBird's -1 to
		// 61 bounds.
		bird.transform.position = bird.negativeMove ? new Vector3(0f, this.birdPrefab.yOfsset) : new Vector3(60f, this.birdPrefab.yOfsset);
			if (UnityEngine.Random.Range(0, 2) == 0) {
			bird.SpriteRenderer.sortingLayerName = "Background";
			bird.SpriteRenderer.sortingOrder = 6;
			// A negative x scale mirrors the sprite when moving right; the background variant is
			// half the size of the foreground one.
			bird.transform.localScale = new Vector2 (bird.negativeMove ? -0.0025f : 0.0025f, 0.0025f);
		} else {
			bird.SpriteRenderer.sortingLayerName = this.birdPrefab.SpriteRenderer.sortingLayerName;
			bird.SpriteRenderer.sortingOrder = this.birdPrefab.SpriteRenderer.sortingOrder;
			bird.transform.localScale = new Vector2 (bird.negativeMove ? -0.005f : 0.005f, 0.005f);
			// Animations 1 and 3 are shrunk by a further 1.5, e.g. 0.005 becomes about 0.0033.
			if (animIndex == 1 || animIndex == 3)
				bird.transform.localScale = bird.transform.localScale / 1.5f;
		}
	}
}
