/*
 * Routes log text through one scene instance. Awake stores this component as the static instance
 * and subscribes it to Application.logMessageReceived.
 */
using UnityEngine;

public class LogOutputHandler : MonoBehaviour {
    public static LogOutputHandler instance;
    bool canLog = true;
    static string message = string.Empty;
    string level = string.Empty;

    private void Awake() {
        instance = this;
        Application.logMessageReceived += HandleLog;
    }

    public void HandleLog(string logString, string stackTrace, LogType type)
    {
    }

    /// <summary>
    /// Debug.Log itself raises logMessageReceived, so when an instance exists the instance handler
    /// also receives this text a second time as a Log entry.
    /// </summary>
    public static void HandleLog(string logString, LogType type = LogType.Exception)
    {
        Debug.Log(logString);
        if (instance != null)
        {
            instance.HandleLog(logString, string.Empty, type);
        }
    }

    public static void SendMessage()
    {
        if (instance != null)
        {
            message = string.Empty;
        }
    }

    public static void AddToNextMessage(string logstring)
    {
    }
}
public class D
{
    
}
