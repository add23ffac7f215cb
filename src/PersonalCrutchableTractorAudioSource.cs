/*
 * Fades an audio source by its distance to the dog, linearly from maxVolume at zero distance down
 * to silence at maxDistance, and skips the first delay seconds of playback.
 */
using UnityEngine;

public class PersonalCrutchableTractorAudioSource : MonoBehaviour
{
    private Transform cachedTransform;
    public Transform dogTransform;
    public float maxDistance;
    public AudioSource source;
    public float delay;
    public float maxVolume = 1f;

    private void Start()
    {
        source.Stop();
        // Playback begins one second after start, and delay is set to 0.121 here whatever the
        // inspector value.
        source.PlayDelayed(1f);
        delay = 0.121f;
    }

    private void OnEnable()
    {
        cachedTransform = transform;
        // dogTransform falls back to the player's transform when none is assigned.
        if (dogTransform == null)
            dogTransform = Singleton<PlayerController>.Instance.transform;
    }

    private void Update()
    {
        if (!source.isPlaying)
            return;
        if (source.time < delay)
        {
            // Moving source.time forward skips the opening of the clip.
            source.time = delay;
        }
        if (dogTransform == null || cachedTransform == null)
            return;
        var distance = Vector3.Distance(dogTransform.position, cachedTransform.position);
        if (distance > maxDistance)
        {
            source.volume = 0;
            return;
        }
        // For example, with maxDistance 10 and distance 4, the volume is 0.6 times maxVolume.
        source.volume = (1f - distance/maxDistance)*maxVolume;
    }

    public void StartPlay(AudioClip clip)
    {
        source.clip = clip;
        source.enabled = true;
        source.Play();
        {
            // Update is called straight away so the volume and start offset apply before the next
            // frame.
            Update();
        }
    }

    public void StartPlay()
    {
        source.enabled = true;
        source.Play();
        {
            Update();
        }
    }
}
