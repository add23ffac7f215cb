// The scenes, built as the editor would have built them: objects, the project's own components, the
// inspector values and references. Shared by the start (Program.cs) and the tests.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Registers every scene and loads the first one, as the player does at launch.</summary>
    public static void Start()
    {
        Host.RegisterScene("Boot", Boot);
        Host.RegisterScene("_Begin", Begin);
        SceneManager.LoadScene("Boot");
        Host.Frame();
    }

    // Build index 0: the loader that brings in "_Begin".
    private static void Boot()
    {
        new GameObject("FirstSceneGameLoader").AddComponent<FirstSceneGameLoader>();
    }

    // The splash, the main menu and the controllers that live across scenes.
    private static void Begin()
    {
        new GameObject("MainMenu");
    }

    /// <summary>What a player would see: each active UI element that shows something, and each active window.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (var root in Host.RootObjects) Describe(root.transform, root.name, sb);
        return sb.ToString();
    }

    private static void Describe(Transform t, string path, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var text = t.GetComponent<Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) sb.AppendLine(path + ": \"" + text.text + "\"");
        var image = t.GetComponent<Image>();
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null && toggle.enabled) sb.AppendLine(path + ": " + (toggle.isOn ? "on" : "off"));
        var button = t.GetComponent<Button>();
        if (button != null && button.enabled && button.interactable) sb.AppendLine(path + ": [button]");
        if (t.GetComponents<MonoBehaviour>().Any(IsWindow)) sb.AppendLine(path + ": [window]");
        foreach (Transform child in t) Describe(child, path + "/" + child.name, sb);
    }

    private static bool IsWindow(MonoBehaviour b)
    {
        for (var type = b.GetType(); type != null; type = type.BaseType)
            if (type.Name.EndsWith("Window") || type.Name.StartsWith("AbstractWindow")) return true;
        return false;
    }
}
