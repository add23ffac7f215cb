/*
 * Tracks collectible items for the current main level. On load it groups every LocationItemData
 * found in the level's Resources folder by its Collection and gives each collection a NotCompleted
 * shelf keyed by its GUID string; then Load reads saved progress from the database. ItemCollect
 * records collected GUIDs, tells CollectionsWindow, and sets the collectionChanged flag, which
 * Save checks so that unchanged data is not written again. Shelf states set through SetShelftState
 * drive the sticker and the completion queries. Collection grants a single reward when its shelf
 * is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using UnityEngine;

public class ItemEntry
{
    public Guid guid;
    public int count;
}

/// <summary>
/// A collection object that items point to. Its GuidForObject component supplies the string that
/// keys shelf states.
/// </summary>
public class Collection : MonoBehaviour
{
    public string Name;
    public WearBehaviour wear;
    public int crystalReward;
    public int moneyReward;

    public int indexInWindow;

    /// <summary>
    /// Grants exactly one reward, in priority order: the wearable if its shop state is Free (bought
    /// and put on), else crystals if positive, else money if positive. For example, with a wearable
    /// that is not Free and crystalReward 5, the player gets 5 crystals and no money.
    /// </summary>
    public void TakeReward()
    {
        if (wear!=null && Singleton<WearController>.Instance.GetStateOfWear(wear) == WearButtonController.WearShopState.Free)
        {
            Singleton<WearController>.Instance.SetWearAsBoughtAndPutOn(wear);
        }
        else if (crystalReward>0)
        {
            Singleton<CrystalController>.Instance.AddCrystals(crystalReward);
        }
        else if (moneyReward > 0)
        {
            Singleton<MoneyController>.Instance.AddMoney(moneyReward);
        }
    }

    public GuidForObject GetGuid()
    {
        return GetComponent<GuidForObject>();
    }
}

public class CollectionController : Singleton<CollectionController>
{
    /// <summary>
    /// Each collection mapped to its items, in the order Resources returned them.
    /// </summary>
    private Dictionary<Collection, List<LocationItemData>> collections;
    /// <summary>
    /// Holds GUIDs in Guid.ToString form, which is the form ItemCollect uses.
    /// </summary>
    private HashSet<string> collectedGuids;
    public Dictionary<string, ShelfStates> ShelfStateses;
    public CollectionAwardWindow awardWindow;

    public string ResourcesFolder;

    public GameObject sticker;

    private DBParametrData dataCollection;
    private DBDataSQLiteCollection deserializedDataCollcetion;

    /// <summary>
    /// newItems gets a GUID only when it is collected with newItem set and is in neither list. Both
    /// lists are saved and loaded as arrays.
    /// </summary>
    public List<string> newItems = new List<string>();
    public List<string> oldItems = new List<string>();

    /// <summary>
    /// Dirty flag. ItemCollect and SetShelftState set it, and Save clears it after writing.
    /// </summary>
    public bool collectionChanged;

    /// <summary>
    /// When another component assigns this, the next Update collects its GUID and clears the field,
    /// so it is handled once.
    /// </summary>
    public AchivementItemBehaviour itemToComplete;

    public Collection[] debugCollections;

    public CollectionController()
    {
        Singleton<CollectionController>.Instance = this;
    }

    // The loader raises OnLoad before InitByLocation: the shelves are built at the first, the saved progress read at the second.
    [ExEventHandler(typeof (ApplicationEvents.InitByLocation))]
    public void OnLoad(ApplicationEvents.InitByLocation e)
    {
        Load();
    }

    [ExEventHandler(typeof (ApplicationEvents.OnLoad))]
    public void InitByLocation(ApplicationEvents.OnLoad e)
    {
        // All three containers are rebuilt here. Load adds to collectedGuids, so it needs this
        // handler to have run first.
        collections = new Dictionary<Collection, List<LocationItemData>>();
        collectedGuids = new HashSet<string>();
        ShelfStateses = new Dictionary<string, ShelfStates>();
        // ResourcesFolder is a format string whose {0} is replaced by the current main level.
        // Items with no collection are ignored.
        foreach (LocationItemData behaviour in Resources.LoadAll<LocationItemData>(string.Format(ResourcesFolder, LevelController.currentMainLevel))
            .Where(behaviour => behaviour.collection!=null))
        {
            Collection collection = behaviour.collection;
            // The first item of a collection creates its list and a NotCompleted shelf; later
            // items only append. If two collections had the same GUID string, Add would throw.
            if (!collections.ContainsKey(collection))
            {
                collections.Add(collection, new List<LocationItemData>());
                // ReSharper disable once PossibleNullReferenceException
                ShelfStateses.Add(collection.GetGuid().ItemGUIDString, ShelfStates.NotCompleted);
            }
            collections[collection].Add(behaviour);
        }

        // ReSharper disable once PossibleNullReferenceException
        Singleton<CollectionsWindow>.Instance.Init();
    }

    protected override void Awake()
    {
        Singleton<CollectionController>.Instance = this;

        base.Awake();
    }

    /// <summary>
    /// Writes only when something changed or when full is true. The collected GUIDs, shelf states
    /// and both item lists are copied into the saved record, which is then handed to DBController.
    /// </summary>
    public void Save(bool full = false)
    {
        if (!collectionChanged && !full)
        {
            return;
        }
        string[] collected = new string[collectedGuids.Count];
        int i = 0;
        foreach (string guid in collectedGuids)
        {
            collected[i++] = guid;
        }

        // Still null when Load found no saved record (or returned early for an additive location),
        // so the record is created on the first save.
        if (dataCollection == null)
        {
            dataCollection = new DBParametrData(SaveController.COLLECTIONS_DATA, LevelController.currentMainLevel);
            deserializedDataCollcetion = new DBDataSQLiteCollection();
        }
        deserializedDataCollcetion.CollectionCollected = collected;
        deserializedDataCollcetion.CollectionsShelftStates = ConvertShelfStates(ShelfStateses);
        deserializedDataCollcetion.NewItems = newItems.ToArray();
        deserializedDataCollcetion.oldItems = oldItems.ToArray();
        dataCollection.SetObjectContinedObject(deserializedDataCollcetion,typeof(DBDataSQLiteCollection).ToString());
        Singleton<DBController>.Instance.AddObject<DBParametrData>(dataCollection);
        collectionChanged = false;
    }

    /// <summary>
    /// Flattens the dictionary into one entry per shelf, in dictionary enumeration order.
    /// </summary>
    public static DBDataSQLiteCollectionEntry[] ConvertShelfStates(Dictionary<string, ShelfStates> dict)
    {
        DBDataSQLiteCollectionEntry[] entries = new DBDataSQLiteCollectionEntry[dict.Count];
        int i = 0;
        foreach (var pair in dict)
        {
            entries[i] = new DBDataSQLiteCollectionEntry();
            entries[i].Guid = pair.Key;
            entries[i].state = pair.Value;
            i++;
        }

        return entries;
    }

    /// <summary>
    /// Rebuilds the dictionary from saved entries. A GUID repeated in the entries would make Add
    /// throw.
    /// </summary>
    public static Dictionary<string, ShelfStates> ConvertShelfStatesBack(
        DBDataSQLiteCollectionEntry[] entries)
    {
        var dict = new Dictionary<string, ShelfStates>();
        for (int i = 0; i < entries.Length; i++)
        {
            dict.Add(entries[i].Guid, entries[i].state);
        }
        return dict;
    }

    public void NewSave(bool full)
    {
        Save(full);
    }

    /// <summary>
    /// Additive locations skip loading entirely. With no saved record, the state built in
    /// InitByLocation stays as it is.
    /// </summary>
    public void Load()
    {
        if (LevelController.currentLevelData.IsAdditiveLocation)
        {
            return;
        }
        dataCollection = Singleton<DBController>.Instance.GetParamData(SaveController.COLLECTIONS_DATA, LevelController.currentMainLevel);
        if (dataCollection == null)
        {
            return;
        }
        
        deserializedDataCollcetion = dataCollection.ObjectValue as DBDataSQLiteCollection;
        newItems = deserializedDataCollcetion.NewItems.ToList();
        oldItems = deserializedDataCollcetion.oldItems.ToList();
        for (int i = 0; i < deserializedDataCollcetion.CollectionCollected.Length; i++)
        {
            collectedGuids.Add(deserializedDataCollcetion.CollectionCollected[i]);
            if (!LevelController.currentLevelData.IsAdditiveLocation)
            {
                Singleton<CollectionsWindow>.Instance.OnCollectionUpdate(deserializedDataCollcetion.CollectionCollected[i], false, true);
            }
        }

        // Replaces the shelf dictionary from InitByLocation as a whole, so afterwards only shelves
        // present in the save are tracked.
        ShelfStateses = ConvertShelfStatesBack(deserializedDataCollcetion.CollectionsShelftStates);

        Singleton<CollectionsWindow>.Instance.SetLoadedShelfs();
    }

    /// <summary>
    /// The two steps are independent. An item already collected can still be added to newItems if
    /// it appears in neither list, and the window is only notified the first time a GUID is
    /// collected.
    /// </summary>
    public void ItemCollect(Guid guid, bool newItem = false)
    {
        if (newItem && !oldItems.Contains(guid.ToString()) && !newItems.Contains(guid.ToString()))
        {
            newItems.Add(guid.ToString());
            collectionChanged = true;
        }
        if (!collectedGuids.Contains(guid.ToString()))
        {
            collectedGuids.Add(guid.ToString());
            Singleton<CollectionsWindow>.Instance.OnCollectionUpdate(guid.ToString());
            collectionChanged = true;
        }
    }

    /// <summary>
    /// The sticker shows while any shelf is Completed and not yet Awarded. Sample applies its
    /// animation's first frame as soon as it appears.
    /// </summary>
    public void CheckAndEnableStickerIfItNeed()
    {
        if(ShelfStateses.ContainsValue(ShelfStates.Completed))
        {
            if (!sticker.gameObject.activeInHierarchy)
            {
                sticker.SetActive(true);
				sticker.GetComponent<Animation>().Sample();
            }
        }
        else if (sticker.gameObject.activeInHierarchy)
        {
            sticker.SetActive(false);
        }
    }

    /// <summary>
    /// Returns a new list of the collection keys, not a number.
    /// </summary>
    public List<Collection> GetCollectionsCount()
    {
        return collections.Keys.ToList<Collection>();
    }

    /// <summary>
    /// Throws KeyNotFoundException for a collection that was not grouped in InitByLocation.
    /// </summary>
    public List<LocationItemData> GetCollectionItems(Collection collection)
    {
        return collections[collection];
    }

    public bool IsItemCollected(string guid)
    {
        return collectedGuids.Contains(guid);
    }

    /// <summary>
    /// Any state change marks the data dirty. Only Awarded tells the in-game tutorial, and only if
    /// that tutorial exists.
    /// </summary>
    public void SetShelftState(string guid, ShelfStates state)
    {
        collectionChanged = true;
        ShelfStateses[guid] = state;
        if (state == ShelfStates.Awarded)
        {
            if (IngameTutorial.instance != null)
            {
                IngameTutorial.instance.OnAwardCollcetionGet();
            }
        }
    }

    void Update()
    {
        if (itemToComplete == null)
        {
            return;
        }
        ItemCollect(itemToComplete.ItemGUID);
        itemToComplete = null;
    }

    /// <summary>
    /// A null collection, or one with no shelf entry, counts as NotCompleted.
    /// </summary>
    public ShelfStates GetCollectionState(Collection collection)
    {
        if (collection == null)
        {
            return ShelfStates.NotCompleted;
        }
        if (ShelfStateses.ContainsKey(collection.GetGuid().ItemGUIDString))
        {
            return ShelfStateses[collection.GetGuid().ItemGUIDString];
        }
        return ShelfStates.NotCompleted;
    }

    /// <summary>
    /// Marks every known item collected and flags each as new.
    /// </summary>
    public void DebugCollectionGet()
    {
        foreach (Collection collection in collections.Keys)
        {
            GetCollectionItems(collection).ForEach(behaviour => ItemCollect(behaviour.GuidForObject.ItemGUID, true));
        }
    }

    public bool HaveCollectionsCompleted()
    {
        return ShelfStateses.Any(pair => pair.Value == ShelfStates.Completed);
    }

    /// <summary>
    /// All over an empty dictionary returns true, so a level with no shelves counts as fully
    /// completed.
    /// </summary>
    public bool HaveAllCollectionsCompleted()
    {
        if (ShelfStateses.All(pair => pair.Value == ShelfStates.Completed || pair.Value == ShelfStates.Awarded))
        {
            return true;
        }
        return false;
    }

    public Dictionary<Collection, List<LocationItemData>> GetCollections()
    {
        return collections;
    }

    /// <summary>
    /// Counts only NotCompleted shelves. Completed but unawarded shelves are not included.
    /// </summary>
    public int GetNotCollectedCollections()
    {
        return ShelfStateses.Count(pair => pair.Value == ShelfStates.NotCompleted);
    }
}
