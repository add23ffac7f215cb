/*
 * Keeps a list of the beacon objects on the map and ties each to its saved DBDataUseableItem
 * record. On InitByLocation the list is cleared and, outside the tutorial, rebuilt from the
 * current level's BEACON records. CreateBeacon adds a new record and object, RemoveBeacon queues a
 * beacon's record for deletion, and Save passes the call on to each beacon still alive. Touch
 * lookups and box loot read this list and the boxLoots table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using UnityEngine;

/// <summary>
/// Useable items outside the inventory: beacons placed on the map (saved as DBDataUseableItem),
/// boosts used from the inventory panel, and the loot that falls out of an opened box.
/// </summary>
public class UseableItemController : Singleton<UseableItemController>
{
    [Serializable]
    public class BoxLoot
    {
        public BoxTypes type;
        public AbstractItem[] items;
        public int minCount = 1;
        public int maxCount = 1;
    }

    public BoxLoot[] boxLoots;

    /// <summary>
    /// Distance in world units; a touch farther than this from every beacon selects none.
    /// </summary>
    public float beaconTouchRadius = 0.6f;

    /// <summary>
    /// Can hold destroyed beacons until Save prunes them, so readers go through GetBeaconsList,
    /// which skips them.
    /// </summary>
    private List<BeaconBehaviour> beacons = new List<BeaconBehaviour>();

    public UseableItemController()
    {
        Instance = this;
    }

    [ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        Load();
    }

    private void Load()
    {
        // Cleared before the tutorial check, so a tutorial level starts with an empty list.
        beacons.Clear();
        if (LevelController.ISTutorialStarted())
        {
            return;
        }

        foreach (var data in Singleton<DBController>.Instance.GetObjects<DBDataUseableItem>(LevelController.currentLevel))
        {
            if (data.Type != UseableItemsTypes.BEACON)
            {
                continue;
            }

            // A record whose GUID maps to no inventory prefab is skipped but stays in the
            // database.
            GameObject prefab = GetItem(data.Guid);
            if (prefab == null)
            {
                continue;
            }

            SpawnBeacon(prefab, new Vector3(data.PositionX, data.PositionY), data);
        }
    }

    public void Save()
    {
        // Unity's overloaded == treats destroyed objects as null, so those are dropped before
        // their Save is called.
        beacons.RemoveAll(b => b == null);
        foreach (var beacon in beacons)
        {
            beacon.Save();
        }
    }

    public GameObject GetItem(string guid)
    {
        AbstractItem item = Singleton<InventoryItemsController>.Instance.GetItemPrefab(guid);
        return item == null ? null : item.gameObject;
    }

    public void CreateBoost(GameObject prefab)
    {
        // The boost applies itself in its Start and destroys itself.
        GameObject boost = Instantiate(prefab, transform);
        boost.SetActive(true);
    }

    public void CreateBeacon(GameObject prefab, Vector3 position, DBDataUseableItem data)
    {
        // The position goes into the record before it is stored, so a later Load spawns the beacon
        // in the same place.
        data.PositionX = position.x;
        data.PositionY = position.y;
        SpawnBeacon(prefab, position, data);
        Singleton<DBController>.Instance.AddObject<DBDataUseableItem>(data, false);
    }

    private BeaconBehaviour SpawnBeacon(GameObject prefab, Vector3 position, DBDataUseableItem data)
    {
        GameObject go = Instantiate(prefab, position, Quaternion.identity);
        go.transform.SetParent(transform);
        go.SetActive(true);
        BeaconBehaviour beacon = go.GetComponent<BeaconBehaviour>();
        beacon.data = data;
        beacons.Add(beacon);
        return beacon;
    }

    public void RemoveBeacon(BeaconBehaviour beacon)
    {
        beacons.Remove(beacon);
        // Clearing data afterwards means a second call for the same beacon queues its record only
        // once.
        if (beacon.data != null)
        {
            Singleton<DBController>.Instance.AddToDeletableList(beacon.data);
            beacon.data = null;
        }
    }

    public IEnumerable<BeaconBehaviour> GetBeaconsList()
    {
        return beacons.Where(b => b != null);
    }

    public int GetBeaconsOnMap()
    {
        return GetBeaconsList().Count();
    }

    /// <summary>
    /// The beacon whose return sign is shown and which lies nearest the touch within
    /// beaconTouchRadius, or null.
    /// </summary>
    public BeaconBehaviour ChechTouchToBeacon(Vector3 point)
    {
        BeaconBehaviour result = null;
        // Starting at the radius keeps farther beacons out; with <=, a later beacon at an equal
        // distance replaces an earlier one. For beacons at 0.2 and 0.5, the one at 0.2 is
        // returned.
        float best = beaconTouchRadius;
        foreach (var beacon in GetBeaconsList())
        {
            if (beacon.button == null || !beacon.button.gameObject.activeSelf)
            {
                continue;
            }

            float distance = Vector2.Distance(beacon.transform.position, point);
            if (distance <= best)
            {
                best = distance;
                result = beacon;
            }
        }

        return result;
    }

    /// <summary>
    /// GUIDs of the useable items that fall out of a box of the given type: a random number
    /// (minCount..maxCount) of random items from its loot list.
    /// </summary>
    public string[] GetItemsForBoxSpawn(BoxTypes type)
    {
        // The first entry of the matching type is used; no entry, or one with no items, gives an
        // empty array.
        BoxLoot loot = boxLoots == null ? null : boxLoots.FirstOrDefault(l => l.type == type);
        if (loot == null || loot.items == null || loot.items.Length == 0)
        {
            return new string[0];
        }

        // The int overload of Random.Range excludes its upper bound, hence +1: minCount 1 and
        // maxCount 3 give 1, 2 or 3.
        int count = UnityEngine.Random.Range(loot.minCount, loot.maxCount + 1);
        string[] result = new string[count];
        for (int i = 0; i < count; i++)
        {
            // Each draw is independent, so the same GUID can appear more than once.
            result[i] = loot.items[UnityEngine.Random.Range(0, loot.items.Length)].ItemGUID.ToString();
        }

        return result;
    }
}
