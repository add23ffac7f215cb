/*
 * Keeps a UI panel on a point of another object: each frame (and when called after a layout
 * change) the panel's position is set to the anchor's.
 */
using UnityEngine;

public class PanelAnchorer : MonoBehaviour
{
    public RectTransform panel;
    public Transform anchor;

    public void Update()
    {
        if (panel == null || anchor == null)
            return;
        panel.position = anchor.position;
    }
}
