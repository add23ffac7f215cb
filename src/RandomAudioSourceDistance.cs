using UnityEngine;

/// <summary>
/// Plays one of its clips, picked at random, on its own AudioSource, as loud as the dog is near:
/// full maxVolume at the dog, silent from maxDistance on. Without clips it plays the source's clip.
/// </summary>
public class RandomAudioSourceDistance : MonoBehaviour
{
    private Transform cachedTransform;
    public Transform dogTransform;
    public float maxDistance = 10f;
    public AudioSource source;
    public float maxVolume = 1f;
    public AudioClip[] clips;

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

    public void StartPlay()
    {
        if (source == null)
            return;
        if (cachedTransform == null)
            OnEnable();
        if (clips != null && clips.Length > 0)
            source.clip = clips[Random.Range(0, clips.Length)];
        if (source.clip == null)
            return;
        source.enabled = true;
        source.Play();
        UpdateVolume();
    }
}
