/*
 * The scrolling list of the debug panel: adds a DebugPanelField row (named by its parameter) under
 * `content` for each shown parameter of DebugPanel.main; a row that has nothing left to show asks
 * RemoveField to take it away.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugPanelViewport : MonoBehaviour
{
    public static Font arial;

    private static DebugPanelViewport current;

    public Font font;
    public Transform content;

    private readonly Dictionary<string, DebugPanelField> fields = new Dictionary<string, DebugPanelField>();

    void Awake()
    {
        current = this;
        if (font != null)
            arial = font;
        if (content == null)
            content = transform;
    }

    void OnDestroy()
    {
        if (current == this)
            current = null;
    }

    void Update()
    {
        DebugPanel panel = DebugPanel.main;
        if (panel == null)
            return;
        foreach (KeyValuePair<string, DebugPanel.Parameter> pair in panel.parameters)
        {
            if (fields.ContainsKey(pair.Key))
                continue;
            if (panel.ignoreDefLog && DebugPanel.IsDeflog(pair.Value.category))
                continue;
            bool enabled;
            if (panel.categories.TryGetValue(pair.Value.category, out enabled) && !enabled)
                continue;
            GameObject row = new GameObject(pair.Key);
            row.transform.SetParent(content, false);
            fields[pair.Key] = row.AddComponent<DebugPanelField>();
        }
    }

    public static void RemoveField(string name)
    {
        if (current == null)
            return;
        DebugPanelField field;
        if (!current.fields.TryGetValue(name, out field))
            return;
        current.fields.Remove(name);
        if (field != null)
            Destroy(field.gameObject);
    }
}
