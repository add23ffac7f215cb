/*
 * On any 2D trigger entry, plays a random clip from sounds and starts the character talking when
 * man is set.
 */
using UnityEngine;

public class ManAudioController : MonoBehaviour {
    public OnGroundCharacterController man;
    public AudioSource source;
    public AudioTypes[] sounds;
    void OnTriggerEnter2D(Collider2D coll)
    {
        source.clip = SoundsController.instance.GetRandomSoundClip(sounds);
        if (man != null) man.StartTalk();
        source.enabled = true;
        source.Play();
    }
}
