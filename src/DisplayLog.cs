/*
 * Copies every Unity log message into a UI Text with the newest first, subscribing in Start and
 * unsubscribing when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;


public class DisplayLog : MonoBehaviour
{
	public Text dataText;

    void Start()
    {
        Application.logMessageReceived += LogCallback;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= LogCallback;
    }

    void LogCallback(string condition, string stackTrace, LogType type)
    {
        dataText.text = condition + '\n' + dataText.text;
    }
}
