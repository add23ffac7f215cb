/*
 * Removes itself once its tutorial type is finished: at start if it is already recorded as
 * finished, or when the player enters and FinishTutorial returns true.
 */
using UnityEngine;

public class IngameTutorialTrigger : MonoBehaviour
{
	public IngameTutorialTypes type;

	public void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.tag == "Player" && IngameTutorial.FinishTutorial(type))
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		if (IngameTutorial.instance != null && IngameTutorial.GetKey(type) == IngameTutorialState.FINISHED)
		{
			Destroy(gameObject);
			return;
		}
	}
}
