/*
 * Developer panel that collects the log: each distinct message becomes a parameter (its count, the
 * first line of its stack trace and its log type), kept by message in `parameters`. Categories (log
 * types) can be switched off, and ignoreDefLog hides plain Debug.Log messages. DebugPanelViewport
 * shows the parameters as rows; PauseWindowController shows and hides the panel by its scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugPanel : MonoBehaviour
{
    public class Parameter
    {
        public string name;
        public string value;
        public string trace;
        public LogType category;
        public int count;
    }

    public static DebugPanel main;

    public static DebugPanel Instance
    {
        get { return main; }
    }

    public Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
    public Dictionary<LogType, bool> categories = new Dictionary<LogType, bool>();
    public bool ignoreDefLog;

    void Awake()
    {
        main = this;
        foreach (LogType type in System.Enum.GetValues(typeof(LogType)))
            categories[type] = true;
        Application.logMessageReceived += OnLog;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= OnLog;
        if (main == this)
            main = null;
    }

    /// <summary>
    /// Plain Debug.Log messages, as opposed to warnings, errors and exceptions.
    /// </summary>
    public static bool IsDeflog(LogType category)
    {
        return category == LogType.Log;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        string key = FirstLine(condition);
        if (string.IsNullOrEmpty(key))
            return;
        Parameter parameter;
        if (!parameters.TryGetValue(key, out parameter))
        {
            parameter = new Parameter { name = type.ToString(), category = type };
            parameters[key] = parameter;
        }
        parameter.count++;
        parameter.value = "x" + parameter.count;
        parameter.trace = FirstLine(stackTrace);
    }

    private static string FirstLine(string text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        int end = text.IndexOf('\n');
        return end < 0 ? text : text.Substring(0, end);
    }
}
