/*
 * Plays the configured sound, unlooped, whenever a 2D collider enters this trigger, unless it is
 * NONE.
 */
using UnityEngine;

public class SoundTrigger : MonoBehaviour
{
    public AudioTypes enterSound;
	
	void OnTriggerEnter2D(Collider2D collider)
	{
		if(enterSound != AudioTypes.NONE)
			SoundsController.instance.PlaySound(enterSound, false);
	}
}
