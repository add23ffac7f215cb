/*
 * One panel showing a collection's items. SetPanel clones ItemSample once per item, parents each
 * clone into the horizontal layout, registers it by GUID, and takes the collection for the title
 * and the crystal reward from the items. UpdateItemsState marks each slot by whether its GUID is
 * in the given set. PassCollection resets every slot to uncollected and grants the collection's
 * reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CollectionPanelBehaviour : MonoBehaviour
{
    public CollectionPanelTitleBerhaviour Title;
    public CollectionItemBehaviour ItemSample;
    public HorizontalLayoutGroup HLG;
    public RewardPanel  rewardPanel;

    public Collection collection;

    /// <summary>
    /// Sorted by Guid, so iteration follows GUID order rather than the order items were added. A
    /// duplicate GUID makes Add throw.
    /// </summary>
    private SortedDictionary<Guid, CollectionItemBehaviour> items;

    public CollectionPanelBehaviour()
    {
        items = new SortedDictionary<Guid, CollectionItemBehaviour>();
    }

    public void SetPanel(IEnumerable<AchivementItemBehaviour> items)
    {
        if (items == null)
        {
            DisablePanel();
            return;
        }

        int count = 0;
        collection = null;
        foreach (AchivementItemBehaviour achivementItemBehaviour in items)
        {
            count++;
            GameObject itemObject = Instantiate(ItemSample.gameObject);
            CollectionItemBehaviour collectionItemBehaviour = itemObject.GetComponent<CollectionItemBehaviour>();
            collectionItemBehaviour.SetItem(achivementItemBehaviour.SpriteRenderer.sprite, achivementItemBehaviour.ItemGUID);
            // Overwritten for each item, so the last item's group decides the title and the
            // reward.
            collection = achivementItemBehaviour.AchievmentGroup;
            itemObject.SetActive(true);

            collectionItemBehaviour.transform.SetParent(HLG.transform, false);
            this.items.Add(collectionItemBehaviour.Guid, collectionItemBehaviour);
        }

        // An empty sequence is treated like null: the title is hidden.
        if (count == 0)
        {
            DisablePanel();
        }

        // Unity object truth test: false when the reference is null or destroyed.
        if (collection)
        {
            rewardPanel.Init(collection.crystalReward);
            Title.SetTile(collection.Name);
        }
    }

    public void UpdateItemsState(ICollection<Guid> guids)
    {
        foreach (KeyValuePair<Guid, CollectionItemBehaviour> pair in this.items)
        {
            // Every slot is set on each call, so GUIDs missing from the set turn slots back to
            // uncollected.
            pair.Value.Collected = guids.Contains(pair.Key);
        }
    }

    private void CheckHasAllItems()
    {
        List<CollectionItemBehaviour> values = items.Values.ToList();
        // All over no slots returns true, so an empty panel would show its reward panel.
        bool haveAll = values.All(i => i.Collected);

        rewardPanel.gameObject.SetActive(haveAll);

        if (haveAll)
            values.ForEach(i => i.Light.SetActive(true));
    }

    private void DisablePanel()
    {
        Title.Disable();
    }

    /// <summary>
    /// Depends on SetPanel having assigned collection.
    /// </summary>
    public void PassCollection()
    {
        items.Values.ToList().ForEach(c => c.Collected = false);

        collection.TakeReward();
    }
}
