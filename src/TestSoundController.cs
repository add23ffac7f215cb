/*
 * Ticking setSound in the inspector plays the source once, then moves playback to delay seconds.
 */
using UnityEngine;

public class TestSoundController : MonoBehaviour
{
	public AudioSource source;
	public AudioClip sound;
	public bool setSound;
	public float delay;
	
	private void Update ()
	{
		if (setSound)
		{
			setSound = false;
			source.Play();
			source.time = delay;
		}
	}
}
