using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Local notifications. There is no device notification service here, so a scheduled notification
/// is kept in a list (kind and time it is due); coming back to the app cancels them, as the player
/// no longer needs them. SetPushEnabled stores the player's consent to notifications
/// ("PushRemoteEnabled", read by SocialWindowsController) and raises OnStartWaitPushes when given.
/// </summary>
public class PushNotifyController : MonoBehaviour
{
    public static PushNotifyController instance;
    public static event Action OnStartWaitPushes;

    private const string PUSH_ENABLED_KEY = "PushRemoteEnabled";
    private const string DEATH_PUSH = "Death";

    private struct ScheduledPush
    {
        public string kind;
        public DateTime due;
    }

    private readonly List<ScheduledPush> scheduled = new List<ScheduledPush>();

    public PushNotifyController()
    {
        instance = this;
    }

    public void SetPushEnabled(bool enabled)
    {
        if (enabled)
        {
            PlayerPrefs.SetString(PUSH_ENABLED_KEY, enabled.ToString());
            PlayerPrefs.Save();
            if (OnStartWaitPushes != null)
                OnStartWaitPushes();
        }
        else
        {
            PlayerPrefs.DeleteKey(PUSH_ENABLED_KEY);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Tells the player when the dog is alive again: seconds from now.
    /// </summary>
    public void SendDeathPush(long seconds)
    {
        if (seconds <= 0)
            return;
        scheduled.RemoveAll(p => p.kind == DEATH_PUSH);
        scheduled.Add(new ScheduledPush { kind = DEATH_PUSH, due = UnbiasedTime.UtcNow().AddSeconds(seconds) });
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
            scheduled.Clear();
    }
}
