/*
 * Extends ScrollRect so that the end of a drag calls CenterToItem, and adds an overload that jumps
 * the vertical scroll to a given child.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CenterOnChild : ScrollRect
{
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        CenterToItem();
    }

    public void CenterToItem()
    {
    }

    private int GetIndex()
    {
        // Treats each item as 320 units wide, clamped to valid child indices, so an x of 700 gives
        // index 2; with no children it returns -1.
        int index = (int)content.anchoredPosition.x / 320;

        if (index < 0)
        {
            index = 0;
        }

        if (index >= content.transform.childCount)
        {
            index = content.transform.childCount - 1;
        }

        return index;
    }

    /// <summary>
    /// Stops the inertia, then converts the item's offset to a normalized position. With
    /// anchorMin.y 0, item y -400 and sibling 2 of 4: (400 + 0.5) / 1000 = 0.4005, so the result is
    /// 0.5995.
    /// </summary>
    public void CenterToItem(RectTransform item)
    {
        velocity = new Vector2(0f, 0f);
        float position = GetComponent<RectTransform>().anchorMin.y - item.anchoredPosition.y;
        position += (float)item.transform.GetSiblingIndex() / content.transform.childCount;
        position /= 1000f;
        position = Mathf.Clamp01(1f - position);
        verticalNormalizedPosition = position;
    }
}
