/*
 * While changeTimescale is set, forces Time.timeScale to timeScale every frame.
 */
using UnityEngine;

public class TimeLord : MonoBehaviour
{
	public float timeScale;
	public bool changeTimescale;

	private void Update ()
	{
		if (!changeTimescale) return;
		Time.timeScale = timeScale;
	}
}
