/*
 * Controls the collection window music volume from the player's distance. Volume falls linearly
 * with distance and is zero beyond maxDistance. A bonus rises by deltaTime toward 0.75 while the
 * window is open and falls back toward 0 after it closes.
 */
using UnityEngine;

public class CollectionWindowMusic : Singleton<CollectionWindowMusic>
{
	Transform cachedTransform;
	public Transform dogTransform;
	public float maxDistance;
	public AudioSource source;
    public float maxVal = 1.0f;
    bool opened;
    float openedModificator;
    
	public CollectionWindowMusic()
	{
		Singleton<CollectionWindowMusic>.Instance = this;
	}

	void Start()
	{
		source.Stop();
		// Any playback started earlier is stopped, and the music restarts one second later.
		source.PlayDelayed(1f);
	}

	void OnEnable()
	{
		cachedTransform = transform;
		if (dogTransform == null)
		{
			dogTransform = Singleton<PlayerController>.Instance.transform;
		}
	}

    public void SetWindowOpened(bool value)
    {
        opened = value;
    }

	void Update()
	{
		if (!source.isPlaying)
		{
			return;
		}
		float distance = Vector3.Distance(dogTransform.position, cachedTransform.position);
		if (dogTransform.position.y < 0)
		{
			// Below zero height the real distance is ignored and 20 is used instead.
			distance = 20;
		}
		if (distance > maxDistance)
		{
			source.volume = 0f;
		}
		else
        {
            if (opened)
            {
                // The bonus can pass 0.75, or go below 0, by up to one frame's deltaTime, because
                // it is checked before each step.
                if (openedModificator < 0.75f)
                    openedModificator += Time.deltaTime;
            }
            else
            {
                if (openedModificator > 0f)
                    openedModificator-=Time.deltaTime;
            }
			// For example, with maxVal 1, maxDistance 10, distance 4 and a bonus of 0.5, the
			// volume is 1 - 0.4 + 0.5 = 1.1.
			source.volume = maxVal - distance / maxDistance + openedModificator;
		}
	}
}
