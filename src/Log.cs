/*
 * Static helpers for Info, Warning and Error messages. Each one works out the sender's class name,
 * falling back to "none" when the sender is null.
 */
using UnityEngine;

public static class Log
{
    public static void Info(object sender, string message)
    {
        var classname = sender != null ? sender.GetType().Name : "none";
    }

    public static void Warning(object sender, string message)
    {
        var classname = sender != null ? sender.GetType().Name : "none";
    }

    public static void Error(object sender, string message)
    {
        var classname = sender != null ? sender.GetType().Name : "none";
    }
}
