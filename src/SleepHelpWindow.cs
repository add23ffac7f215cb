/*
 * Pops up a hint window with an arrow when the dog is tired, then hides it after ten seconds.
 * EnableAndInit checks the sleep controller before showing it. Show and Hide share one coroutine
 * that scales the window and the arrow through an overshoot of 1.1, and a hide ends by
 * deactivating the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class SleepHelpWindow : MonoBehaviour {

    public GameObject progressBarGo;
    public Image progressBar;
    public Text windowText;

    public EnergyController EnergyController;
    public GameObject arrow;

    /// <summary>
    /// Counts seconds while the window is active. Update hides the window once this reaches
    /// secondsBeforeDisable, and EnableAndInit resets it.
    /// </summary>
    float timerForDisable = 0.0f;
    float secondsBeforeDisable = 10.0f;

    float openTime = 0.35f;
    public float openTimeToMiddle = 0.1f;

    void Update()
    {
        timerForDisable += Time.deltaTime;
        if (timerForDisable >= secondsBeforeDisable)
        {
            Hide();
            arrow.SetActive(false);
            timerForDisable = 0.0f;
        }
    }

    private void OnDisable()
    {
        arrow.SetActive(false);
    }

    public void EnableAndInit()
    {
        timerForDisable = 0;
        // Nothing is shown while the house is sleeping, when a video can be offered, or when the
        // window is already open. The timer is reset in every case.
        if (Singleton<SleepController>.Instance.IsSleepingHouse)
            return;
        if (Singleton<SleepController>.Instance.CanShowVideo())
            return;
        if (gameObject.activeSelf)
            return;

        windowText.text = "Твой пес устал, дай ему отдохнуть.";

        Update();
        Show();
        arrow.SetActive(true);
    }

    public void UpdateTimer(float sec)
    {
        // Rounds any fraction up to the next whole second; for example, 75.3 becomes 76, which
        // splits into 1 minute and 16 seconds.
        if (sec % 1 != 0)
            sec = sec - (sec % 1) + 1;

        int minutes = (int)sec / 60;
        if (minutes != 0)
            sec = sec % 60;
        int hour = minutes / 60;
        if (hour != 0)
            minutes = minutes % 60;

        string secText = sec.ToString();
        string minText = minutes.ToString();

        if (secText.Length < 2)
            secText = "0" + secText;
        if (minText.Length < 2)
            minText = "0" + minutes;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        
        StopAllCoroutines();
        StartCoroutine(OpenHideEnumerator(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 1.0f, 1.0f), new Vector3(1.1f, 1.1f, 1.1f), openTime - openTimeToMiddle));
    }

    public void Hide()
    {
        if (!gameObject.activeSelf)
            return;
        StopAllCoroutines();

        StartCoroutine(OpenHideEnumerator(new Vector3(1.0f, 1.0f, 1.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.1f, 1.1f, 1.1f), openTimeToMiddle));
    }

    IEnumerator OpenHideEnumerator(Vector3 from, Vector3 to, Vector3 middleVal, float timeToMiddle)
    {
        float time = 0f;

        // Both phases share one clock, so the second Lerp starts at timeToMiddle/openTime. For
        // Show that is 0.25/0.35 of the way from 1.1 to 1.
        while (time <= timeToMiddle)
        {
            Vector3 scale = Vector3.Lerp(from, middleVal, time / timeToMiddle);
            transform.localScale = scale;
            arrow.transform.localScale = scale;

            time += Time.deltaTime;
            yield return null;
        }

        while (time <= openTime)
        {
            Vector3 scale = Vector3.Lerp(middleVal, to, time / openTime);
            transform.localScale = scale;
            arrow.transform.localScale = scale;

            time += Time.deltaTime;
            yield return null;
        }

        // Only a hide ends at scale zero, so only a hide deactivates the window; OnDisable then
        // hides the arrow.
        if (to.x == 0)
        {
            gameObject.SetActive(false);
        }
    }
}
