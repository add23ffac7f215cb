// Stand-in for the Unbiased Time plugin (a clock the player cannot move by changing the device time).
// Plain stand-in: the system clock when the run began, going on with the frames the host runs, so the
// waits the game measures with it pass with the game's own time.
using System;
using UnityEngine;

public static class UnbiasedTime
{
    /// <summary>Local time now.</summary>
    public static DateTime Now()
    {
        return UtcNow().ToLocalTime();
    }

    /// <summary>UTC time now.</summary>
    public static DateTime UtcNow()
    {
        return Time.startedUtc.AddSeconds(Time.realtimeSinceStartup);
    }
}
