using UnityEngine;

/// <summary>
/// Plays a clip on its own AudioSource, as loud as the dog is near: full maxVolume at the dog,
/// silent from maxDistance on.
/// </summary>
public class AudioDistanceSource : MonoBehaviour
{
    private Transform cachedTransform;
    public Transform dogTransform;
    public float maxDistance = 10f;
    public AudioSource source;
    public float maxVolume = 1f;

    private void Awake()
    {
        if (source == null)
            source = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        cachedTransform = transform;
        if (dogTransform == null && Singleton<PlayerController>.Instance != null)
            dogTransform = Singleton<PlayerController>.Instance.transform;
    }

    private void Update()
    {
        if (source == null || !source.isPlaying)
            return;
        UpdateVolume();
    }

    private void UpdateVolume()
    {
        if (dogTransform == null || cachedTransform == null)
            return;
        var d = Vector3.Distance(dogTransform.position, cachedTransform.position);
        if (d > maxDistance)
        {
            source.volume = 0;
            return;
        }
        source.volume = (1f - d / maxDistance) * maxVolume;
    }

    public void StartPlay(AudioClip clip)
    {
        if (source == null || clip == null)
            return;
        if (cachedTransform == null)
            OnEnable();
        source.clip = clip;
        source.enabled = true;
        source.Play();
        UpdateVolume();
    }
}
