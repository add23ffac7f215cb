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
        int num = (int)base.content.anchoredPosition.x / 320;

        if (num < 0)
        {
            num = 0;
        }

        if (num >= base.content.transform.childCount)
        {
            num = base.content.transform.childCount - 1;
        }

        return num;
    }

    public void CenterToItem(RectTransform obj)
    {
        base.velocity = new Vector2(0f, 0f);
        float num = GetComponent<RectTransform>().anchorMin.y - obj.anchoredPosition.y;
        num += (float)obj.transform.GetSiblingIndex() / (float)base.content.transform.childCount;
        num /= 1000f;
        num = Mathf.Clamp01(1f - num);
        base.verticalNormalizedPosition = num;
    }
}
