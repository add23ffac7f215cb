using UnityEngine;

/// <summary>
/// The vibration setting (kept in PlayerPrefs, on by default) and the vibration itself.
/// </summary>
public static class VibroController
{
    private const string VIBRO_KEY = "VibroActive";

    public static bool GetActive()
    {
        if (!PlayerPrefs.HasKey(VIBRO_KEY))
            return true;
        return PlayerPrefs.GetString(VIBRO_KEY).Equals(true.ToString());
    }

    public static void SetActive(bool active)
    {
        PlayerPrefs.SetString(VIBRO_KEY, active.ToString());
        PlayerPrefs.Save();
    }

    public static void Vibro()
    {
        if (!GetActive())
            return;
        Handheld.Vibrate();
    }
}
