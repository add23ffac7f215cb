/*
 * Plays the second comic as one coroutine. It fades a black backdrop in, then shows three pages
 * one at a time, each with a localized caption and a voice clip, and waits for the inherited
 * tapped flag before moving on. After the last page it fades the page and the backdrop out
 * together and calls FinishComics. The "comics_2" preference key marks the comic as seen, and
 * IsEnable reports that key. FinishComics either opens the comic in Resources folder 4 or restores
 * normal game speed and sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

// ReSharper disable once CheckNamespace
public class CollectionComics : AbstractComics
{
    /// <summary>
    /// Pages fade between transparent white and opaque white, so only alpha changes and each sprite
    /// keeps its own colours.
    /// </summary>
    private Color minColor = new Color(1f, 1f, 1f, 0f);
    private Color maxColor = new Color(1f, 1f, 1f, 1f);

    public override bool IsEnable()
    {
        // Becomes true as soon as the comic has been started once, because the coroutine writes
        // this key at its very start.
        return PlayerPrefs.HasKey("comics_2");
    }

    public override void StartComics()
    {
        gameObject.SetActive(true);
        SoundsController.instance.EnableComicsSnapshot(true);
        StartCoroutine(ComicsEnumerator());
        InterfaceController.instance.OnChangeWindows();
    }

    IEnumerator ComicsEnumerator()
    {
		// The key is written before any page is shown, so a comic left midway still counts as
		// seen.
		if (!PlayerPrefs.HasKey ("comics_2")) {
			PlayerPrefs.SetInt ("comics_2", 1);
			PlayerPrefs.Save ();
		}
        List<ComicsImageEntry> entries = new List<ComicsImageEntry>();
        // The backdrop starts fully transparent so that the first fade begins from nothing.
        // needChangeScale is false so that only its colour animates.
        GetComponent<Image>().color = new Color(0, 0, 0, 0);
        entries.Add(new ComicsImageEntry()
        {
            image = GetComponent<Image>(),
            max = new Color(0, 0, 0, 1),
            min = new Color(0, 0, 0, 0),
            needChangeScale = false,
        });

        // Sample applies the first frame of the "In" clip at once, so the skip button does not
        // show its old pose for a frame.
        skipButton.clip = skipButton["In"].clip;
        skipButton.Play();
        skipButton.Sample();

        yield return FadeEnumerator(entries.ToArray(), true);
        entries = null;
        SoundsController.instance.EnableComicsSnapshot(true);

		ComicsImageEntry[] pageEntries = new ComicsImageEntry[]
        {
			new ComicsImageEntry
            {
                image = images[0],
                max = maxColor,
                min = minColor,
            }
        };
		yield return FadeEnumerator(pageEntries, true);

        subText.gameObject.SetActive(true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.2.1");
		PlaySound(0);
        // Yields one frame at a time until the tapped flag from the base class is set.
        while (!tapped)
            yield return 0;
        subText.gameObject.SetActive(false);
		yield return FadeEnumerator(pageEntries, false);

        pageEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[1],
                max = maxColor,
                min = minColor,
            }
        };
        yield return FadeEnumerator(pageEntries, true);

        subText.gameObject.SetActive(true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.2.2");
        PlaySound(1);
        while (!tapped)
            yield return 0;
        yield return FadeEnumerator(pageEntries, false);

        pageEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[2],
                max = maxColor,
                min = minColor,
            }
        };
        yield return FadeEnumerator(pageEntries, true);

        subText.gameObject.SetActive(true);
        subText.text = LanguageManager.Instance.GetTextValue("Comics.2.3");
        PlaySound(2);
        while (!tapped)
            yield return 0;

        skipButton.clip = skipButton["Out"].clip;
        skipButton.Play();
        skipButton.Sample();

        // The last page and the black backdrop are faded out in one call so they disappear
        // together.
        pageEntries = new ComicsImageEntry[]
        {
            new ComicsImageEntry
            {
                image = images[2],
                max = maxColor,
                min = minColor,
            },
            new ComicsImageEntry
            {
                image = GetComponent<Image>(),
                max = new Color(0, 0, 0, 1),
                min = new Color(0, 0, 0, 0),
                needChangeScale = false,
            }
        };
        yield return FadeEnumerator(pageEntries, false);
        FinishComics();
    }

    public override void FinishComics()
    {
        // Comic 4 is chained only when every shelf is Completed or Awarded and "comics_4" is not
        // yet saved. With no shelves at all, HaveAllCollectionsCompleted is also true. In this
        // branch the time scale and the sound snapshot are left for the next comic.
        if (Singleton<CollectionController>.Instance.HaveAllCollectionsCompleted() && !PlayerPrefs.HasKey("comics_4"))
        {
            gameObject.SetActive(false);
            ComicsController.instance.DestroyCurrentComics();
            ComicsController.instance.ShowComics(3);
        }
        else
        {
            // Restores normal game speed and turns the comic sound snapshot off.
            Time.timeScale = 1;
            ComicsController.instance.DestroyCurrentComics();
            SoundsController.instance.EnableComicsSnapshot(false);
        }
    }
}
