/*
 * Plays a comic sequence when started and records saveCode in PlayerPrefs, which IsEnable reports.
 * It first runs FadeEnumerator on the black background alone. It then runs a fade over each frame,
 * shows its localized subtitle for as long as PlaySound says its voice lasts, and runs the closing
 * fade. A frame whose successor is marked addToPrevious is kept in images and closed together with
 * the next frame that ends the group. FinishComics restores time scale, hides the object and has
 * ComicsController destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using System.Linq;

[System.Serializable]
public class ComicsEntry
{
    public Image sprite;
    [Tooltip("Если true, то предыдущий кадр не пропадетт, а текущий появится рядом")]
    public bool addToPrevious = false;

    public AudioClip voiceSound;
    /// <summary>
    /// Localization key passed to LanguageManager when the frame is shown.
    /// </summary>
    public string subtitles;
}

public class UniversalComics : AbstractComics
{
    /// <summary>
    /// Fade endpoints for frames: white tint at zero and at full alpha.
    /// </summary>
    private Color min = new Color(1f, 1f, 1f, 0f);
    private Color max = new Color(1f, 1f, 1f, 1f);

    public string saveCode;

    public ComicsEntry[] frames;

    public bool SetPortalPart = false;

    //Если этот компикс является тем, который перекрывает экран при переходе в портал
    public bool ItsPOrtalComics = false;

    void Start() {
        StartComics();
    }



    public override void StartComics()
    {
        gameObject.SetActive(true);
        InterfaceController.instance.OnChangeWindows();

        StartCoroutine(ComicsEnumerator());
    }

    IEnumerator ComicsEnumerator()
    {


        if(!PlayerPrefs.HasKey(saveCode))
        {
            PlayerPrefs.SetInt(saveCode, 1);
            PlayerPrefs.Save();
        }

        List<ComicsImageEntry> entries = new List<ComicsImageEntry>();

        // The background starts fully transparent and is the only entry in the first fade.
        GetComponent<Image>().color = new Color(0, 0, 0, 0);


        entries.Add(new ComicsImageEntry
            {
                image = GetComponent<Image>(),
                max = new Color(0, 0, 0, 1),
                min = new Color(0, 0, 0, 0),
                needChangeScale = false
            });


        skipButton.clip = skipButton["In"].clip;
        skipButton.Play();
        // Sample applies the skip button's In clip immediately.
        skipButton.Sample();


        yield return FadeEnumerator(entries.ToArray(), true);


        entries.Clear();

        // ItsPOrtalComics is cleared right after this, so a FinishComics call from then on skips
        // its early return.
        if(this.ItsPOrtalComics) {
            PortalController.Instance.EnablePortalEffect();
        }

        this.ItsPOrtalComics = false;

        SoundsController.instance.EnableComicsSnapshot(true);

        var addToPrevious = false;
        var images = new List<Image>();
        for(int i = 0; i < frames.Length; i++)
        {
            entries = (new ComicsImageEntry[]
                {
                    new ComicsImageEntry
                    {
                        image = frames[i].sprite,
                        max = max,
                        min = min
                    }
                }.ToList());

            yield return FadeEnumerator(entries.ToArray(), true);

            subText.gameObject.SetActive(true);
            subText.text = LanguageManager.Instance.GetTextValue(frames[i].subtitles);
            // A realtime wait keeps subtitle timing independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(PlaySound(frames[i].voiceSound));

            subText.gameObject.SetActive(false);

            // Grouping trace: with frames A, B(addToPrevious), C, A stays up and goes into images;
            // B is then closed together with A; C, the last frame, breaks out to the final fade.
            if(frames.Length > i + 1)
            {
                if(frames[i + 1].addToPrevious)
                {
                    addToPrevious = true;
                    images.Add(frames[i].sprite);

                    continue;
                }
                else
                {
                    if(addToPrevious)
                    {

                        images.ForEach(image => entries.Add(new ComicsImageEntry
                            {
                                image = image,
                                max = max,
                                min = min
                            }));

                        images.Clear();
                        addToPrevious = false;
                    }
                }
            }
            else
            {
                // For the last frame the closing fade is deferred to the final fade below,
                // together with any grouped images and the background.
                if(addToPrevious)
                {
                    images.ForEach(image => entries.Add(new ComicsImageEntry
                        {
                            image = image,
                            max = max,
                            min = min
                        }));
                    images.Clear();
                }
                break;
            }

            yield return FadeEnumerator(entries.ToArray(), false);
        }

        // Frame offsets are reset to 0, while the background entry added next gets 0.3.
        entries.ForEach(entry => entry.offset = 0);

        entries.Add(new ComicsImageEntry
            {
                image = GetComponent<Image>(),
                max = new Color(0, 0, 0, 1),
                min = new Color(0, 0, 0, 0),
                offset = 0.3f,
                needChangeScale = false
            });
        skipButton.clip = skipButton["Out"].clip;
        skipButton.Play();
        skipButton.Sample();
        yield return FadeEnumerator(entries.ToArray(), false);

        FinishComics();
    }

    public override bool IsEnable()
    {
        return PlayerPrefs.HasKey(saveCode);
    }

    public override void FinishComics()
    {
        // A portal comic that also sets portal parts is left open here.
        if(this.ItsPOrtalComics && SetPortalPart) {
            return;
        }

        // Restores normal time before the object is deactivated and handed to ComicsController for
        // destruction.
        Time.timeScale = 1;
        gameObject.SetActive(false);
        ComicsController.instance.DestroyCurrentComics();

        SoundsController.instance.EnableComicsSnapshot(false);

        if(this.SetPortalPart) {
            PortalController.Instance.SetPartsForce();
        }
    }

}
