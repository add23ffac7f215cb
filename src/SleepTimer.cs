/*
 * Shows the remaining sleep time as text. It reads the seconds from the energy controller each
 * time it is enabled and hides itself when no time is left.
 */
using UnityEngine;
using UnityEngine.UI;

public class SleepTimer : MonoBehaviour {

    public SleepController controller;
    public Text timer;

    void Start()
    {
        controller = Singleton<SleepController>.Instance;
    }

    private void OnEnable()
    {
        UpdateTimer(Singleton<EnergyController>.Instance.GetSecondsForTimer());
    }

    public void UpdateTimer(float sec)
    {
        if(sec > 0.0f && !gameObject.activeSelf)
            gameObject.SetActive(true);

        if (sec <= 0.0f && gameObject.activeSelf)
            gameObject.SetActive(false);

        // Fractions round up; for example, 3725.2 becomes 3726, which is 1 hour, 2 minutes and 6
        // seconds and shows as "1:02:06". Under a minute, only the seconds show.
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

        timer.text = (hour != 0 ? hour + ":" : string.Empty) + (minutes != 0 ? minText + ":" : string.Empty) + secText;
    }
}
