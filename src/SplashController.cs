/*
 * The splash screen's sound: the audio source the splash dog plays through and its clips.
 */
using UnityEngine;

public class SplashController : MonoBehaviour
{
    public AudioSource audi;
    public AudioClip dogRun;
    public AudioClip dogDontDig;

    void Awake()
    {
        if (audi == null)
            audi = GetComponent<AudioSource>();
    }
}
