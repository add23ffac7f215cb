/*
 * An item that a template can place in a location. Spawn truncates the given coordinates to ints,
 * fetches the block there through MapController.getBC, and asks ItemsController to spawn the item
 * named by this object's GUID string.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationItemData : ICanBeInTemplate
{
    public Sprite icon;
    public int price;
    public Collection collection;
    GuidForObject guidForObject;
    public bool isTaskItem;
    public GuidForObject GuidForObject
    {
        get
        {
            // The GuidForObject component is looked up on first use and cached, so later reads
            // reuse it.
            if (guidForObject == null)
            {
                guidForObject = GetComponent<GuidForObject>();
            }
            return guidForObject;
        }
    }
    public override void Spawn(float i, float j, List<KeyValuePairSer> spawnParam = null)
    {
        // item spawn
        Singleton<ItemsController>.Instance.SpawnItem(
            MapController.getBC((int)i, (int)j, false) as
            FilledBlockController,
            GuidForObject.ItemGUIDString);         
    }
}
