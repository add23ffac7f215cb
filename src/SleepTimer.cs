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

        if (sec % 1 != 0)
            sec = sec - (sec % 1) + 1;

        int minutes = (int)sec / 60;
        if (minutes != 0)
            sec = sec % 60;
        int hour = minutes / 60;
        if (hour != 0)
            minutes = minutes % 60;

        string sec1 = sec.ToString();
        string min1 = minutes.ToString();

        if (sec1.Length < 2)
            sec1 = "0" + sec1;
        if (min1.Length < 2)
            min1 = "0" + minutes;

        timer.text = (hour != 0 ? hour + ":" : string.Empty) + (minutes != 0 ? min1 + ":" : string.Empty) + sec1;
    }
}
