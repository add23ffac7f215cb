/*
 * Base class for comic scenes that pause the game while shown and fade their images in or out in
 * real time. Enabling sets the time scale to zero, reports a COMICS event tagged with
 * indexInMetrica and notifies the interface; disabling sets the time scale back to one. Because
 * game time is frozen, the skip button animation and the fades are advanced with unscaled delta
 * time. Subclasses start and finish scenes and play clips through the shared comics AudioSource,
 * using tapped to tell when the current clip has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class AbstractComics : MonoBehaviour, IPointerClickHandler
{
    protected Color noActive = new Color(1, 1, 1, 0);
    protected Color active = new Color(1, 1, 1, 1);



    public float fadeSpeed;
    public Image[] images;
    public Text subText;
    public AudioClip[] clips;
    public Animation skipButton;
    public int indexInMetrica;
    protected bool tapped
    {
        get
        {
            return !ComicsController.instance.comicsSource.isPlaying;
        }
    }
    private void OnEnable()
    {
        Time.timeScale = 0;
        Hashtable parameters = new Hashtable();
        parameters.Add("Number", indexInMetrica);
        
        GameCenterController.ReportEvent("COMICS", parameters);
        InterfaceController.instance.OnChangeWindows();
    }
    private void OnDisable()
    {
        Time.timeScale = 1;
    }
    void Update()
    {
        if (skipButton.isPlaying)
            skipButton[skipButton.clip.name].time += Time.unscaledDeltaTime;
    }
    protected void PlaySound(int index)
    {
        ComicsController.instance.comicsSource.clip = clips[index];
        ComicsController.instance.comicsSource.Play();
    }
    protected float PlaySound(AudioClip clip)
    {
        ComicsController.instance.comicsSource.clip = clip;
        ComicsController.instance.comicsSource.Play();
        // Returns the clip length so callers can wait that long.
        return clip.length;
    }
    public IEnumerator FadeEnumerator(ComicsImageEntry[] images, bool positiveDirection)
    {
        Vector3 minScale = Vector3.one * 0.9f;
        Vector3 maxScale = Vector3.one;

        // Each image lags by offset times fadeSpeed, and Lerp clamps negative values, so an image
        // holds its start value until its turn. The loop ends once the most delayed image passes
        // 1; with fadeSpeed 2 and offsets 0 and 0.5, that takes about one real second.
        float minT = 0;
        float t = 0f;
        while (minT <= 1f)
        {
            minT = t;
            for (int i = 0; i < images.Length; ++i)
            {
                images[i].image.color = Color.Lerp((positiveDirection ? images[i].min : images[i].max), (positiveDirection ? images[i].max : images[i].min), t - images[i].offset * fadeSpeed);
                if (images[i].needChangeScale)
                    images[i].image.transform.localScale = Vector3.Lerp((positiveDirection ? minScale : maxScale), (positiveDirection ? maxScale : minScale), t - images[i].offset * fadeSpeed);
                minT = Mathf.Min(t - images[i].offset * fadeSpeed, minT);
            }
            t += Time.unscaledDeltaTime * fadeSpeed;
            yield return null;
        }
    }



    public abstract void StartComics();
    public abstract bool IsEnable();
    public abstract void FinishComics();
    public void OnPointerClick(PointerEventData eventData)
    {
     
    }
}
