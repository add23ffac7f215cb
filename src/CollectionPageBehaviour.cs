/*
 * A page of up to three collection panels. SetPage fills the panels in order from the given item
 * groups, clears the unused ones, and activates the page picture whose object name equals the page
 * number. UpdatePage passes the set of collected GUIDs to all three panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollectionPageBehaviour : MonoBehaviour
{
    public CollectionPanelBehaviour Panel1;
    public CollectionPanelBehaviour Panel2;
    public CollectionPanelBehaviour Panel3;

    public Transform pictures;

    public void SetPage(int page, params IEnumerable<AchivementItemBehaviour>[] items)
    {
        // More than three groups throws before any panel is touched.
        if (items.Length > 3)
        {
            throw new IndexOutOfRangeException();
        }

        int i = 0;
        foreach (IEnumerable<AchivementItemBehaviour> panelItems in items)
        {
            GetPanel(i++).SetPanel(panelItems);
        }

        // Unused panels get null, which makes SetPanel hide their titles. For example, two groups
        // leave Panel3 with null.
        while (i < 3)
        {
            GetPanel(i++).SetPanel(null);
        }

        // Only pictures whose name matches are switched on; others are not switched off here.
        foreach (Transform picture in pictures)
        {
            GameObject go = picture.gameObject;
            if (go.name.Equals(page.ToString()))
            {
                go.SetActive(true);
            }
        }

    }

    public void UpdatePage(ICollection<Guid> guids)
    {
        Panel1.UpdateItemsState(guids);
        Panel2.UpdateItemsState(guids);
        Panel3.UpdateItemsState(guids);
    }

    /// <summary>
    /// Any index other than 0, 1 or 2 returns null.
    /// </summary>
    private CollectionPanelBehaviour GetPanel(int index)
    {
        switch (index)
        {
            case 0:
                return Panel1;
            case 1:
                return Panel2;
            case 2:
                return Panel3;
        }
        return null;
    }
}
