// Stand-in for the Unbiased Time plugin (a clock the player cannot move by changing the device time).
// Plain stand-in: it reads the system clock.
using System;

public static class UnbiasedTime
{
    /// <summary>Local time now.</summary>
    public static DateTime Now()
    {
        return DateTime.Now;
    }

    /// <summary>UTC time now.</summary>
    public static DateTime UtcNow()
    {
        return DateTime.UtcNow;
    }
}
