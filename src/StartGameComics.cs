/*
 * Plays the opening comic as a single coroutine. The black background is faded in, or shown at
 * once after the loading screen ends. Six frames then appear one by one, each with a localized
 * caption and a sound, and each waits for the inherited tapped flag. Frames fade out in groups at
 * scene breaks, and the last fade also clears the background. FinishComics records comics_1 in
 * PlayerPrefs, then either chains into the next comic or restores time scale and audio.
 * ComicsImageEntry describes one image to fade.
 */
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class StartGameComics : AbstractComics
{
    public Text subText;

    private Color minAlpha = new Color(1f, 1f, 1f, 0f);
    private Color maxAlpha = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// The object must be active before StartCoroutine, because Unity cannot start coroutines on an
    /// inactive GameObject.
    /// </summary>
    public override void StartComics()
    {
        this.gameObject.SetActive(true);
        SoundsController.instance.EnableComicsSnapshot(true);
        StartCoroutine(ComicsEnumerator());

        IngameTutorial.FinishTutorial(IngameTutorialTypes.FIRST_COMICS); //залили новичку комикс, обучению все равно
    }

    private IEnumerator ComicsEnumerator()
    {
        List<ComicsImageEntry> entries = new List<ComicsImageEntry>();
        // While loading, the background is made opaque black at once instead of fading, and the
        // skip button only animates in after loading ends.
        if (LoadingScreen.IS_LOADING_NOW == true)
        {
            this.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
            while (LoadingScreen.IS_LOADING_NOW == true)
            {
                yield return null;
            }

            // Switches the Animation's default clip to "In" and plays it; Sample applies its first
            // frame immediately.
            this.skipButton.clip = this.skipButton["In"].clip;
            this.skipButton.Play();
            this.skipButton.Sample();
        }
        else
        {

            // Without a loading screen the background fades from transparent to black;
            // needChangeScale is off, so only its colour changes.
            this.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            entries.Add(new ComicsImageEntry() { image = this.GetComponent<Image>(), max = new Color(0f, 0f, 0f, 1f), min = new Color(0f, 0f, 0f, 0f), needChangeScale = false });
            yield return FadeEnumerator(entries.ToArray(), true);
        }
        entries = null;

        // Each frame entry fades alpha between 0 and 1 with white tint and scaling left on by
        // default.
        ComicsImageEntry[] frameEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry() { image = images[0], max = maxAlpha, min = minAlpha }
        };
        yield return FadeEnumerator(frameEntries, true);

        this.subText.gameObject.SetActive(true);

        this.subText.text = LanguageManager.Instance.GetTextValue("Comics.1.1");

        PlaySound(0);
        // Yielding 0 waits one frame between checks of tapped.
        while (this.tapped == false)
        {
            yield return 0;
        }

        // The caption is hidden while frame 0 fades out, before the next frame appears.
        this.subText.gameObject.SetActive(false);

        yield return FadeEnumerator(frameEntries, false);
        frameEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry() { image = images[1], max = maxAlpha, min = minAlpha },
        };
        yield return FadeEnumerator(frameEntries, true);

        this.subText.text = LanguageManager.Instance.GetTextValue("Comics.1.2");

        PlaySound(1);

        this.subText.gameObject.SetActive(true);

        while (this.tapped == false)
        {
            yield return 0;
        }

        // Frames 2 and 3 fade in on top of the previous frames without fading those out, and the
        // caption stays visible.
        frameEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry() { image = images[2], max = maxAlpha, min = minAlpha },
        };
        yield return FadeEnumerator(frameEntries, true);

        this.subText.text = LanguageManager.Instance.GetTextValue("Comics.1.3");

        PlaySound(2);

        while (this.tapped == false)
        {
            yield return 0;
        }

        frameEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry() { image = images[3], max = maxAlpha, min = minAlpha },
        };
        yield return FadeEnumerator(frameEntries, true);

        this.subText.text = LanguageManager.Instance.GetTextValue("Comics.1.4");

        PlaySound(3);

        while (this.tapped == false)
        {
            yield return 0;
        }

        // Frames 1 to 3 are faded out together to end the second scene before frame 4 appears.
        frameEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry() { image = images[1], max = maxAlpha, min = minAlpha },
            new ComicsImageEntry() { image = images[2], max = maxAlpha, min = minAlpha },
            new ComicsImageEntry() { image = images[3], max = maxAlpha, min = minAlpha },
        };

        this.subText.gameObject.SetActive(false);

        yield return FadeEnumerator(frameEntries, false);
        frameEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry() { image = images[4], max = maxAlpha, min = minAlpha },
        };
        yield return FadeEnumerator(frameEntries, true);

        this.subText.text = LanguageManager.Instance.GetTextValue("Comics.1.5");

        PlaySound(4);
        this.subText.gameObject.SetActive(true);

        while (this.tapped == false)
        {
            yield return 0;
        }
        frameEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry() { image = images[5], max = maxAlpha, min = minAlpha },
        };
        yield return FadeEnumerator(frameEntries, true);

        this.subText.text = LanguageManager.Instance.GetTextValue("Comics.1.6");

        PlaySound(5);
        this.subText.gameObject.SetActive(true);

        while (this.tapped == false)
        {
            yield return 0;
        }

        // The skip button animates out before the final fade, since the comic is about to end.
        this.skipButton.clip = this.skipButton["Out"].clip;
        this.skipButton.Play();
        this.skipButton.Sample();

        // The last fade removes frames 4 and 5 together with the black background, which has
        // offset 0.3.
        frameEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry() { image = images[4], max = maxAlpha, min = minAlpha },
            new ComicsImageEntry() { image = images[5], max = maxAlpha, min = minAlpha },

            new ComicsImageEntry() { image = this.GetComponent<Image>(), max = new Color(0f, 0f, 0f, 1f), min = new Color(0f, 0f, 0f, 0f), offset = 0.3f, needChangeScale = false },
        };

        yield return FadeEnumerator(frameEntries, false);

        this.FinishComics();
    }

    /// <summary>
    /// Both branches record comics_1, save PlayerPrefs, hide this comic and destroy it through
    /// ComicsController.
    /// </summary>
    public override void FinishComics()
    {
        // When collections are complete and comics_2 is unseen, time scale and the comics snapshot
        // are left as they are for ShowComics(1).
        if (CollectionController.Instance.HaveCollectionsCompleted() == true && PlayerPrefs.HasKey("comics_2") == false)
        {
            this.gameObject.SetActive(false);
            ComicsController.instance.DestroyCurrentComics();
            PlayerPrefs.SetInt("comics_1", 1);
            PlayerPrefs.Save();
            ComicsController.instance.ShowComics(1);
        }
        else
        {
            // Otherwise gameplay resumes: time runs at normal speed again and the comics audio
            // snapshot is turned off.
            Time.timeScale = 1;
            SoundsController.instance.EnableComicsSnapshot(false);
            this.gameObject.SetActive(false);
            ComicsController.instance.DestroyCurrentComics();
            PlayerPrefs.SetInt("comics_1", 1);
            PlayerPrefs.Save();
        }

    }
    /// <summary>
    /// This comic has no availability condition.
    /// </summary>
    public override bool IsEnable()
    {
        return true;
    }
}

/// <summary>
/// One image for FadeEnumerator: its colour endpoints, an offset and whether its scale changes too.
/// </summary>
public class ComicsImageEntry
{
    public Image image;
    public Color min;
    public Color max;
    public float offset;
    /// <summary>
    /// Defaults to true, so entries that should only change colour, such as the background, must
    /// set it to false.
    /// </summary>
    public bool needChangeScale = true;
}
