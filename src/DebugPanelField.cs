/*
 * One debug panel row. Start adds a horizontal layout holding a bold title with the object's name
 * and a value text. Update refreshes the value each frame from DebugPanel.main.parameters, keyed
 * by that name. When the parameter is gone, its category is switched off, or it is a filtered
 * default-log entry, the row asks DebugPanelViewport to remove it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelField : MonoBehaviour
{


    Text valueT;
	Text titleT;

    Color mColor = Color.white;
    /// <summary>
    /// Setting color before Start only stores it; Start applies the stored color when it creates
    /// the texts.
    /// </summary>
    public Color color { get { return mColor; } set { mColor = value; if( valueT != null) valueT.color = mColor; if( titleT != null) titleT.color = mColor;} }

    void Start ()
    {
		HorizontalLayoutGroup group = gameObject.AddComponent<HorizontalLayoutGroup>();
		group.padding = new RectOffset(5,5, 0, 0);
		group.childForceExpandHeight = false;
		group.childForceExpandWidth = false;
		group.transform.localScale = new Vector3(1,1,1);

        titleT = new GameObject().AddComponent<Text>();
		titleT.transform.SetParent(transform);
		titleT.name = "Title";
		titleT.color = color;
		titleT.font = DebugPanelViewport.arial;
		titleT.text = name;
		titleT.fontStyle = FontStyle.Bold;
		titleT.fontSize = 14;
		titleT.transform.localScale = new Vector3(1,1,1);
		LayoutElement le = titleT.gameObject.AddComponent<LayoutElement>();
		le.minWidth = 100;

        valueT = new GameObject().AddComponent<Text>();
		valueT.transform.SetParent(transform);
		valueT.name = "Value";
		valueT.color = color;
		valueT.fontSize = 14;
		valueT.font = DebugPanelViewport.arial;
		valueT.transform.localScale = new Vector3(1,1,1);
    }

    void Update()
    {
        // There is nothing to refresh until Start has built the texts.
        if (!valueT)
            return;

        // The value text shows value, trace and name joined by spaces.
        if (DebugPanel.main.parameters.ContainsKey(name) &&
            (!DebugPanel.main.ignoreDefLog || !DebugPanel.IsDeflog(DebugPanel.main.parameters[name].category)) && 
            DebugPanel.main.categories[DebugPanel.main.parameters[name].category])
            valueT.text = DebugPanel.main.parameters[name].value
                + " " + DebugPanel.main.parameters[name].trace + " " + DebugPanel.main.parameters[name].name;
        else
            DebugPanelViewport.RemoveField(name);
    }

}
