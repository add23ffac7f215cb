/*
 * Keeps the live item objects of a level in two lists and creates them from saved records, from
 * location item data or from prefabs looked up by GUID. LoadIfPossible runs as a coroutine over
 * the current level's saved records. It places each one inside a filled block (Underground) or
 * loose at a position (Free), then sets the loaded flag that OnFinishLoad checks before it
 * respawns location items that are neither collected nor already present. Every spawn path parents
 * the object under ItemsInField, sets its containment and state, and adds it to Items or
 * useableItemsBehaviour, which the save, count and sorting-layer methods walk. The
 * GetSpawnAbleBlocks family picks random digable, empty blocks in a row range for new items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using UnityEngine;
using Random = UnityEngine.Random;

public class ItemsController : Singleton<ItemsController>
{
    /// <summary>
    /// Holds collectibles, crystals, roll balls and everything made by SpawnFreeItem, including
    /// useable goods redirected there; entries can be destroyed objects, so most loops test them
    /// before use.
    /// </summary>
    public List<ItemBehaviour> Items = new List<ItemBehaviour>();
    /// <summary>
    /// Filled only by SpawnFreeUseableItems and SpawnUseableItemsInBlock; both save methods save
    /// every entry here before walking Items.
    /// </summary>
    public List<ItemBehaviour> useableItemsBehaviour = new List<ItemBehaviour>();
    public Transform ItemsInField;
    public Transform ItemsInBag;
    /// <summary>
    /// Filled by InitByLocation with AddRange, so a repeated init appends the same data again;
    /// OnFinishLoad collapses such duplicates through its dictionary keys.
    /// </summary>
    public List<LocationItemData> items; //OBJ Masiv

    [Header("Контейнеры")] public GameObject specialCollection;
    public GameObject specialQuest;
    public GameObject specialTeleport;

    public GameObject specialCollectionTop;
    public GameObject specialQuestTop;
    public GameObject specialTeleportTop;

    public GameObject specialCollectionTopText;
    public GameObject specialQuestTopText;
    public GameObject specialTeleportTopText;

    public ItemBehaviour UseableItemBehaviour;

    public AnimationClip showByLightAnim;
    public AnimationClip hideByLightAnim;

    public ItemBehaviour UniversalItem;
    public ItemBehaviour AchievementUniversalItem;

    /// <summary>
    /// Used as a string.Format pattern whose placeholder receives LevelController.currentMainLevel,
    /// giving the Resources path of the location's item data.
    /// </summary>
    public string ResourcesFolder;
    /// <summary>
    /// Becomes true only when LoadIfPossible reaches its end; until then OnFinishLoad returns at
    /// once, so items are never respawned before the saved ones exist.
    /// </summary>
    private bool loaded;

    /// <summary>
    /// Assigning Instance in the constructor makes the singleton available as soon as the component
    /// object is created.
    /// </summary>
    public ItemsController()
    {
        Instance = this;
    }

    public List<ItemBehaviour> GetItemsList()
    {
        return Items;
    }

    // At OnLoad, so the bag, loaded then, finds its items by GUID.
    [ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void InitByLocation(ApplicationEvents.OnLoad e)
    {
        items.AddRange(Resources.LoadAll<LocationItemData>(string.Format(ResourcesFolder, LevelController.currentMainLevel)));
    }

    [ExEventHandler(typeof(ApplicationEvents.OnFinishLoad))]
    public void OnFinishLoad(ApplicationEvents.OnFinishLoad e)
    {
        if (!loaded)
            return;
        if (LevelController.ISTutorialStarted() || LevelController.currentLevelData.IsAdditiveLocation)
            return;
        // Maps each location item to whether it is already accounted for; starts every distinct
        // item at false.
        var accounted = new Dictionary<LocationItemData, bool>();
        foreach (var xItem in items)
            if (!accounted.ContainsKey(xItem))
                accounted.Add(xItem, false);
        var collections = Singleton<CollectionController>.Instance.GetCollections();
        foreach (var collection in collections)
        foreach (var item in collection.Value)
            accounted[item] = accounted[item] || Singleton<CollectionController>.Instance.IsItemCollected(item.GuidForObject.ItemGUIDString);
        foreach (var aitem in Items)
            if (aitem.iteminside != null)
                accounted[aitem.iteminside] = true;
        // Example: items A, B, C where A is collected, B is inside an Items entry and C is neither
        // and not a task item; only C is spawned, loose at positionInKennel with count 1.
        foreach (var keyValuePair in accounted)
            if (!keyValuePair.Value && !keyValuePair.Key.isTaskItem)
                SpawnFreeItem(keyValuePair.Key.GuidForObject.ItemGUIDString, LevelController.currentLevelData.positionInKennel, 1);
    }

    private ItemBehaviour SpawnItemLikeThis(LocationItemData item)
    {
        // Items that belong to a collection use the achievement prefab, all others the universal
        // one; Init then fills the clone from the data.
        var clone = Instantiate((item.collection != null ? AchievementUniversalItem : UniversalItem).gameObject);
        var behaviour = clone.GetComponent<ItemBehaviour>();
        behaviour.Init(item);
        return behaviour;
    }

    /// <summary>
    /// Clones the prefab without calling Init, so the caller must initialise the behaviour.
    /// </summary>
    private ItemBehaviour SpawnItemLikeThis(ItemBehaviour prefab)
    {
        var clone = Instantiate(prefab.gameObject);
        var behaviour = clone.GetComponent<ItemBehaviour>();
        return behaviour;
    }

    public ItemBehaviour crystalPrefab;
    public ItemBehaviour rollBallPrefab;

    private ItemBehaviour SpawnItemLikeThis()
    {
        var clone = Instantiate(crystalPrefab.gameObject);
        var behaviour = clone.GetComponent<ItemBehaviour>();
        return behaviour;
    }

    public IEnumerator LoadIfPossible()
    {
        int siBlockCount = 0, siFreeCount = 0;
        int acFreeCount = 0, acBlockCount = 0;
        var records = Singleton<DBController>.Instance.GetObjects<DBDateItem>(LevelController.currentLevel);
        // With no saved records, loaded stays false and OnFinishLoad will not respawn anything.
        if (records == null)
            yield break;
        DBDateItem item = null;

        var recordCount = 0;
        foreach ( var savedItem in records )
        {
        // Unity waits one frame whenever the coroutine yields, so loading pauses after every tenth
        // saved record to spread the work.
        recordCount++; item = savedItem; if ( recordCount % 10 == 0 ) yield return 92;
            if (item == null)
                continue;
            switch (item.ItemType)
            {
                case ItemsTypes.SIMPLE:
                    switch (item.State)
                    {
                        case ItemBehaviour.ItemState.Underground:
                            // The record's coordinates select the block. If that block is not a
                            // FilledBlockController, the record is skipped and not counted.
                            var bc = MapController.getBC(new Vector2(item.PositionX, item.PositionY));
                            var c = bc.Cast<FilledBlockController>();
                            if (c)
                            {
                                var sp = SpawnItem(c, item.Guid);
                                // SpawnItem returns null when the GUID matches no prefab; DbData
                                // links the object to its record so later saves and RemoveFromList
                                // use the same record.
                                if (sp != null)
                                    sp.DbData = item;
                                siBlockCount++;
                            }

                            break;
                        case ItemBehaviour.ItemState.Free:
                            try
                            {
                                var si = SpawnFreeItem(item.Guid, new Vector2(item.PositionX, item.PositionY), item.Count);
                                si.DbData = item;
                            }
                            catch (System.Exception)
                            {
                            }

                            siFreeCount++;
                            break;
                    }

                    break;
                case ItemsTypes.ACHIEVEMENT:
                    switch (item.State)
                    {
                        case ItemBehaviour.ItemState.Underground:
                            var bc = MapController.getBC(new Vector2(item.PositionX, item.PositionY));
                            var c = bc.Cast<FilledBlockController>();
                            if (c)
                            {
                                var sp = SpawnItem(c, item.Guid);
                                if (sp != null)
                                    sp.DbData = item;
                                acBlockCount++;
                            }

                            break;
                        case ItemBehaviour.ItemState.Free:
                            var si = SpawnFreeItem(item.Guid, new Vector2(item.PositionX, item.PositionY), item.Count);
                            if (si != null)
                                si.DbData = item;
                            acFreeCount++;
                            break;
                    }

                    break;
                case ItemsTypes.USEABLE_FREE:
                    // Free useable records always spawn loose at their saved coordinates.
                    if (item.State == ItemBehaviour.ItemState.Free)
                    {
                        var spawned = SpawnFreeUseableItems(item.Guid, item.PositionX, item.PositionY);
                        if (spawned != null)
                            spawned.DbData = item;
                    }
                    else
                    {
                        var bc = MapController.getBC(new Vector2(item.PositionX, item.PositionY));
                        // A non-free record goes back into its block only if the block exists, is
                        // not empty and is digable; otherwise it spawns loose at the same
                        // coordinates, so a dug-out block does not lose the item.
                        if (bc == null || bc.IsEmpty || !bc.IsDigable)
                        {
                            var spawned = SpawnFreeUseableItems(item.Guid, item.PositionX, item.PositionY);
                            if (spawned != null)
                                spawned.DbData = item;
                        }
                        else
                        {
                            var spawned = SpawnUseableItemsInBlock(item.Guid, bc as FilledBlockController);
                            if (spawned != null)
                                spawned.DbData = item;
                        }
                    }

                    acFreeCount++;
                    break;
            }
        }

        loaded = true;
    }

    public void CheckScrolls()
    {
        // Runs on each level load through the OnEnable subscription; only when
        // DBController.PRE_VERSION is below 1400 does it ask MapController to spawn scrolls, and
        // only if no useable item is an ActionScrollBehaviour.
        if (DBController.PRE_VERSION < 1400)
        {
            var hasScrolls = useableItemsBehaviour.Any(behaviour => behaviour.useableItem is ActionScrollBehaviour);
            if (hasScrolls == false)
                MapController.Instance.SpawnScrolls();
        }
    }

    /// <summary>
    /// Saves all useable items, then only Items entries that are Free after the next step;
    /// Underground and InBag entries are not saved here.
    /// </summary>
    public void Save(bool onExit = false)
    {
        var count = useableItemsBehaviour.Count;
        for (var i = 0; i < count; i++)
            useableItemsBehaviour[i].Save();
        ItemBehaviour item = null;
        count = Items.Count;
        for (var i = 0; i < count; i++)
        {
            item = Items[i];
            if (item == null)
                continue;
            // Disappeared items are switched to Free first, so they pass the Free check below and
            // get saved as free items.
            if (item.state == ItemBehaviour.ItemState.Disappeared)
                item.state = ItemBehaviour.ItemState.Free;
            if (item.state != ItemBehaviour.ItemState.Free)
                continue;
            // Unity's bool conversion on the object is false for a destroyed object even though
            // the reference is not null.
            if (!item)
                Debug.LogWarning("Failed to save collectable item!");
            else if (item.IsSimple || item.IsUseableItem)
                item.Save();
            else
                ((item as AchivementItemBehaviour)).Save();
        }
    }

    /// <summary>
    /// Unlike Save, this saves every live item except those in the bag, including Underground ones,
    /// and skips destroyed objects.
    /// </summary>
    public void SaveFull()
    {
        foreach (var item in useableItemsBehaviour)
            item.Save();

        foreach (var item in Items)
        {
            if (!item)
                continue;
            if (item.state == ItemBehaviour.ItemState.InBag)
                continue;
            if (item.IsSimple || item.IsUseableItem)
                item.Save();
            else
                (item as AchivementItemBehaviour).Save();
        }
    }

    public void RemoveFromList(ItemBehaviour b)
    {
        // The saved record is queued for deletion before the object leaves the list, so removal
        // from the field also removes it from storage.
        Singleton<DBController>.Instance.AddToDeletableList(b.DbData);
        if (Items.Contains(b))
            Items.Remove(b);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps CheckScrolls attached only while the
    /// controller is enabled.
    /// </summary>
    private void OnEnable()
    {
        LoadingScreen.OnLevelLoad += CheckScrolls;
    }

    private void OnDisable()
    {
        LoadingScreen.OnLevelLoad -= CheckScrolls;
    }

    /// <summary>
    /// Places a crystal in the given block. With no block it stays inactive at its spawn position.
    /// Its state is Underground either way, and it is drawn on the Items layer only while
    /// BuffController allows crystals to be shown.
    /// </summary>
    public void SpawnCrystal(FilledBlockController block)
    {
        var c = Instantiate(crystalPrefab.gameObject);
        // Random.Range with ints excludes the upper bound, so the tilt is between -30 and 29
        // degrees.
        c.transform.Rotate(0, 0, Random.Range(-30, 30));
        c.transform.parent = ItemsInField;
        var ib = c.GetComponent<ItemBehaviour>();
        ib.SetIsContainedTrue(block);
        Items.Add(ib);
        if (block != null)
        {
            // The name joins the sprite name and block coordinates, e.g. a sprite named gem in
            // block (4, -7) gives gem_x4_y-7.
            c.name = ib.SpriteRenderer.sprite.name + "_x" + block.Position.x + "_y" + block.Position.y;
            c.transform.position = block.Position;
            block.ContainObject = c;
            block.ContainType = ContainObjectType.Item;
        }
        else
        {
            c.SetActive(false);
        }

        ib.SetState(ItemBehaviour.ItemState.Underground);
        if (Singleton<BuffController>.Instance.CanShowCrystals())
            ib.SpriteRenderer.sortingLayerName = "Items";
    }

    /// <summary>
    /// Same as SpawnCrystal, but the Underground state is set only when a block is given.
    /// </summary>
    public void SpawnRollBall(FilledBlockController block)
    {
        var c = Instantiate(rollBallPrefab.gameObject);
        c.transform.Rotate(0, 0, Random.Range(-30, 30));
        c.transform.parent = ItemsInField;
        var ib = c.GetComponent<ItemBehaviour>();
        ib.SetIsContainedTrue(block);
        Items.Add(ib);
        if (block != null)
        {
            c.name = ib.SpriteRenderer.sprite.name + "_x" + block.Position.x + "_y" + block.Position.y;
            c.transform.position = block.Position;
            block.ContainObject = c;
            block.ContainType = ContainObjectType.Item;
            ib.SetState(ItemBehaviour.ItemState.Underground);
        }
        else
        {
            c.SetActive(false);
            ib.SetState(ItemBehaviour.ItemState.Free);
        }

        if (Singleton<BuffController>.Instance.CanShowBalls())
            ib.SpriteRenderer.sortingLayerName = "Items";
    }

    /// <summary>
    /// Crystal and gold goods are handed to SpawnFreeItem and so land in Items, not
    /// useableItemsBehaviour. An unknown GUID returns null before anything is instantiated.
    /// </summary>
    public ItemBehaviour SpawnFreeUseableItems(string guid, float x, float y)
    {
        if (guid == Singleton<InventoryItemsController>.Instance.crystalAsGood.useableItem.ItemGUID.ToString())
            return SpawnFreeItem(Singleton<InventoryItemsController>.Instance.crystalAsGood.ItemGUIDString, new Vector2(x, y), 1);
        if (guid == Singleton<InventoryItemsController>.Instance.GoldAsGood.useableItem.ItemGUID.ToString())
            return SpawnFreeItem(Singleton<InventoryItemsController>.Instance.GoldAsGood.ItemGUIDString, new Vector2(x, y), 1);
        if (guid == rollBallPrefab.useableItem.ItemGUID.ToString())
            return SpawnFreeItem(rollBallPrefab.ItemGUIDString, new Vector2(x, y), 1);
        var item = Singleton<UseableItemController>.Instance.GetItem(guid);
        if (item == null)
            return null;
        var instItem = Instantiate(UseableItemBehaviour.gameObject).GetComponent<ItemBehaviour>();
        instItem.transform.parent = ItemsInField;
        instItem.transform.position = new Vector3(x, y);
        instItem.SetIsContainedFalse(true, false);
        instItem.SetState(ItemBehaviour.ItemState.Free);
        useableItemsBehaviour.Add(instItem);
        instItem.gameObject.SetActive(true);
        // Initialisation from the GUID happens after the object is activated and registered.
        instItem.InitAsUseable(guid);
        return instItem;
    }

    /// <summary>
    /// Takes the item itself instead of a GUID, so there is no lookup and the result is never null.
    /// </summary>
    public GameObject SpawnFreeUseableItems(AbstractItem Aitem, float x, float y)
    {
        var behaviour = SpawnItemLikeThis(UseableItemBehaviour);
        behaviour.transform.position = new Vector3(x, y);
        behaviour.transform.parent = ItemsInField;
        behaviour.SetIsContainedFalse(true, false);
        behaviour.SetState(ItemBehaviour.ItemState.Free);
        useableItemsBehaviour.Add(behaviour);
        behaviour.gameObject.SetActive(true);
        behaviour.InitAsUseable(Aitem);
        return behaviour.gameObject;
    }

    /// <summary>
    /// Block must be given: its position places the object, and the block is marked as containing
    /// an item.
    /// </summary>
    public GameObject SpawnUseableItemsInBlock(AbstractItem Aitem, FilledBlockController block)
    {
        var behaviour = SpawnItemLikeThis(UseableItemBehaviour);
        behaviour.transform.parent = ItemsInField;
        behaviour.transform.Rotate(0, 0, Random.Range(-30, 30));
        behaviour.transform.position = block.Position;
        block.ContainObject = behaviour.gameObject;
        block.ContainType = ContainObjectType.Item;
        behaviour.SetIsContainedTrue(block);
        behaviour.SetState(ItemBehaviour.ItemState.Underground);
        useableItemsBehaviour.Add(behaviour);
        behaviour.gameObject.SetActive(true);
        behaviour.InitAsUseable(Aitem);
        return behaviour.gameObject;
    }

    /// <summary>
    /// Crystal and gold goods are spawned loose at the block's position through SpawnFreeItem
    /// rather than inside the block.
    /// </summary>
    public ItemBehaviour SpawnUseableItemsInBlock(string guid, FilledBlockController block)
    {
        if (guid == Singleton<InventoryItemsController>.Instance.crystalAsGood.useableItem.ItemGUID.ToString())
            return SpawnFreeItem(Singleton<InventoryItemsController>.Instance.crystalAsGood.ItemGUIDString, block.Position, 1);
        if (guid == Singleton<InventoryItemsController>.Instance.GoldAsGood.useableItem.ItemGUID.ToString())
            return SpawnFreeItem(Singleton<InventoryItemsController>.Instance.GoldAsGood.ItemGUIDString, block.Position, 1);
        var behaviour = SpawnItemLikeThis(UseableItemBehaviour);
        var item = Singleton<UseableItemController>.Instance.GetItem(guid);
        if (item == null)
            return null;
        behaviour.transform.parent = ItemsInField;
        behaviour.transform.Rotate(0, 0, Random.Range(-30, 30));
        behaviour.transform.position = block.Position;
        block.ContainObject = behaviour.gameObject;
        block.ContainType = ContainObjectType.Item;
        behaviour.SetIsContainedTrue(block);
        behaviour.SetState(ItemBehaviour.ItemState.Underground);
        useableItemsBehaviour.Add(behaviour);
        behaviour.gameObject.SetActive(true);
        behaviour.InitAsUseable(guid);
        // Names the object after its useable item, which is known only after InitAsUseable.
        behaviour.name = behaviour.useableItem.name;
        return behaviour;
    }

    /// <summary>
    /// Percentage strictly between 0 and 1 is a fraction of the cells in the row range. For
    /// example, width 10, rows 0 to 8 and 0.25 give (int)(10*8*0.25) = 20 blocks. A value above 1
    /// is a count, 7.9 giving 7. Exactly 1, 0 or negative means no limit.
    /// </summary>
    public List<FilledBlockController> GetSpawnAbleBlocks(int startY, int endY, float percentage)
    {
        int neededCount;
        if (percentage < 1 && percentage > 0)
        {
            var delta = endY - startY;
            neededCount = (int)(MapController.MAP_WIDTH * delta * percentage);
        }
        else if (percentage > 1)
        {
            neededCount = (int)percentage;
        }
        else
        {
            neededCount = int.MaxValue;
        }

        // Rows are passed to GetBlocks negated; only digable blocks with nothing inside qualify.
        var blocks = Map.Instance.GetBlocks(0, MapController.MAP_WIDTH, -startY, -endY, new List<int>(), b => b.IsDigable && b.ContainObject == null);
        // After Shake, at most neededCount entries are taken from the front, so the result never
        // exceeds the count or the number of candidates.
        blocks.Shake(neededCount);
        var result = new List<FilledBlockController>();
        for (int i = 0; i < neededCount && i < blocks.Count; ++i)
            result.Add(blocks[i]);
        return result;
    }

    /// <summary>
    /// Same count rule as GetSpawnAbleBlocks. A candidate is kept only if the filled block directly
    /// below it is also digable and empty.
    /// </summary>
    public List<FilledBlockController> GetSpawnAbleBlocksWithAdminOnBottom(int startY, int endY, float percentage)
    {
        int neededCount;
        if (percentage < 1 && percentage > 0)
        {
            var delta = endY - startY;
            neededCount = (int)(MapController.MAP_WIDTH * delta * percentage);
        }
        else if (percentage > 1)
        {
            neededCount = (int)percentage;
        }
        else
        {
            neededCount = int.MaxValue;
        }

        var freeStones = Map.Instance.GetBlocks(0, MapController.MAP_WIDTH, -startY, -endY, new List<int>(), b => b.IsDigable && b.ContainObject == null);

        var candidates = new List<FilledBlockController>();
        var blocksBelow = new List<FilledBlockController>();
        foreach (var fb in freeStones)
        {
            var bottomBlock = Map.Instance.GetBlockController((int)fb.Position.x, -(int)(fb.Position.y - 1)) as FilledBlockController;
            // Each block below may pair with only one candidate, and a block already chosen as a
            // candidate cannot serve as the block below another.
            if (bottomBlock != null && bottomBlock.IsDigable && bottomBlock.ContainObject == null && !blocksBelow.Contains(bottomBlock) && !candidates.Contains(bottomBlock))
            {
                blocksBelow.Add(bottomBlock);
                candidates.Add(fb);
            }
        }

        // At most neededCount entries are taken from the front after Shake.
        candidates.Shake(neededCount);
        return candidates.Take(neededCount).ToList();
    }

    /// <summary>
    /// Same count rule as GetSpawnAbleBlocks; candidates are digable blocks without an item.
    /// </summary>
    public List<FilledBlockController> GetSpawnAbleBlocksWithoutAdminOnBottom(int startY, int endY, float percentage)
    {
        int neededCount;
        if (percentage < 1 && percentage > 0)
        {
            var delta = endY - startY;
            neededCount = (int)(MapController.MAP_WIDTH * delta * percentage);
        }
        else if (percentage > 1)
        {
            neededCount = (int)percentage;
        }
        else
        {
            neededCount = int.MaxValue;
        }

        var freeBlocks = Map.Instance.GetBlocks(0, MapController.MAP_WIDTH, -startY, -endY, new List<int>(), b => b.IsDigable && !b.IsContainItem);
        // Collects non-digable, non-empty blocks, then keeps those holding an UndigableStone or
        // AdminStone object.
        var stoneBlocks = Map.Instance.GetBlocks(0, MapController.MAP_WIDTH, -startY, -endY, new List<int>(), b => !b.IsDigable && !b.IsEmpty);
        stoneBlocks = stoneBlocks.Where(controller => controller.ContainObject != null && (controller.ContainType == ContainObjectType.UndigableStone || controller.ContainType == ContainObjectType.AdminStone)).ToList();

        // Drops every candidate whose block one unit lower in y is such a stone block; each
        // candidate scans the whole stone list.
        var candidates = freeBlocks.Where(controller => !stoneBlocks.Any(blockController => blockController.Position.x == controller.Position.x && blockController.Position.y == controller.Position.y - 1)).ToList();
        candidates.Shake(neededCount);
        return candidates.Take(neededCount).ToList();
    }

    /// <summary>
    /// Looks in the location item data first, then matches the roll-ball and crystal prefabs;
    /// returns null if nothing matches.
    /// </summary>
    public GameObject SearchByGUID(string guid)
    {
        var g = PrefabSearcher.Search(items, guid);
        if (g == null)
        {
            if(rollBallPrefab.ItemGUIDString == guid) return rollBallPrefab.gameObject;
            if(crystalPrefab.ItemGUIDString == guid) return crystalPrefab.gameObject;
            var part = LevelController.currentLevelData.partsPrefabs.FirstOrDefault(p => p != null && p.ItemGUIDString == guid);
            if (part != null) return part.gameObject;
        }
        return g;
    }

    /// <summary>
    /// Looks in the location item data first, then in the chest controller's key prefabs; returns
    /// null if neither matches.
    /// </summary>
    public GameObject SearchByGUID(System.Guid guid)
    {
        Debug.LogError(guid);
        var g = PrefabSearcher.Search(items, guid);
        if (g)
            return g;

        var k = Singleton<ChestController>.Instance.KeysPrefabs.FirstOrDefault(behaviour => behaviour.ItemGUID == guid);
        if (k)
            return k.gameObject;
        return null;
    }

    /// <summary>
    /// A GUID with no prefab returns null without spawning.
    /// </summary>
    public ItemBehaviour SpawnItem(FilledBlockController block, string guid)
    {
        var prefab = SearchByGUID(guid);
        if (prefab == null)
            return null;
        return SpawnItem(block, prefab);
    }

    public ItemBehaviour SpawnItem(FilledBlockController block, GameObject prefab)
    {
        ItemBehaviour main_go = null;
        // A prefab carrying LocationItemData is not cloned directly; the matching universal prefab
        // is cloned and initialised from the data instead.
        var lid = prefab.GetComponent<LocationItemData>();
        if (lid == null)
        {
            main_go = Instantiate(prefab).GetComponent<ItemBehaviour>();
        }
        else
        {
            main_go = SpawnItemLikeThis(lid);
        }

        var spawned = main_go.GetComponent<ItemBehaviour>();
        spawned.transform.Rotate(0, 0, Random.Range(-30, 30));
        spawned.transform.parent = ItemsInField;
        spawned.SetIsContainedTrue(block);
        Items.Add(spawned);
        // Only items flagged setItemLayerWhenDig are switched to Underground; the others keep the
        // state their prefab gives them.
        if (spawned.setItemLayerWhenDig)
            spawned.SetState(ItemBehaviour.ItemState.Underground);

        if (block != null)
        {
            spawned.transform.position = block.Position;
            block.ContainObject = spawned.gameObject;
            block.ContainType = ContainObjectType.Item;
        }
        else
        {
            // With no block the item is registered but hidden.
            spawned.gameObject.SetActive(false);
        }

        // Roll balls and crystals go on the Items layer only while the matching buff allows them
        // to be shown.
        if (spawned.isRollBallItem && Singleton<BuffController>.Instance.CanShowBalls())
            spawned.SpriteRenderer.sortingLayerName = "Items";

        if (spawned.isCrystalItem && Singleton<BuffController>.Instance.CanShowCrystals())
            spawned.SpriteRenderer.sortingLayerName = "Items";

        return spawned;
    }

    public ItemBehaviour SpawnFreeItem(string guid, Vector2 position, int count)
    {
        return SpawnFreeItem(SearchByGUID(guid), position, count);
    }

    /// <summary>
    /// Returns null for a missing prefab. A prefab with an ItemBehaviour is cloned as is. Otherwise
    /// the template is UseableItemBehaviour without data, AchievementUniversalItem for data with a
    /// collection, and UniversalItem for other data.
    /// </summary>
    public ItemBehaviour SpawnFreeItem(GameObject prefab, Vector2 position, int Count)
    {
        if (prefab == null)
        {
            Debug.LogWarning("Prefab not found.");
            return null;
        }

        var main_go = prefab.GetComponent<ItemBehaviour>();
        var lid = prefab.GetComponent<LocationItemData>();
        if (main_go != null)
        {
            main_go = SpawnItemLikeThis(main_go);
        }
        else
        {
            main_go = SpawnItemLikeThis(lid == null ? UseableItemBehaviour : lid.collection != null ? AchievementUniversalItem : UniversalItem);
        }

        // Init runs whenever the prefab has location data, even when the prefab's own
        // ItemBehaviour was cloned.
        if (lid != null)
            main_go.Init(lid);

        main_go.transform.position = position;
        main_go.transform.parent = ItemsInField;
        main_go.SetIsContainedFalse(true, false);
        // Stores the stack count and shows its label before the item is registered and set Free.
        main_go.SetCount(Count);
        main_go.EnableText();
        Items.Add(main_go);
        main_go.gameObject.SetActive(true);
        main_go.SetState(ItemBehaviour.ItemState.Free);

        return main_go;
    }


    /// <summary>
    /// Distance is measured in x and y only, and an item exactly at the given distance counts as
    /// near.
    /// </summary>
    public bool hasNearestItem(Vector3 pos, float distance)
    {
        foreach (var aitem in Items)
            if (aitem != null && Vector2.Distance(aitem.transform.position, pos) <= distance)
                return true;
        return false;
    }

    public ItemEntry[] GetItemsForQuests(int yStart, int yEnd, int maxCount)
    {
        var items = new ItemEntry[2];

        var all = Items.Where((behaviour, i) => behaviour != null && !behaviour.IsKey && behaviour.transform.position.y < yStart && behaviour.transform.position.y > yEnd && behaviour.IsContainded).ToList();
        return null;
    }

    /// <summary>
    /// Counts bag items whose GUID string equals s exactly.
    /// </summary>
    public int GetItemsCountInBag(string s)
    {
        return Items.Where(behaviour => behaviour.state == ItemBehaviour.ItemState.InBag).Count(behaviour => behaviour.ItemGUIDString.Equals(s));
    }

    public GameObject hintPrefab;

    /// <summary>
    /// Because the parent is set before localPosition, pos is relative to the parent.
    /// </summary>
    public GameObject SpawnBoxHit(Vector3 pos, Transform parent)
    {
        var go = Instantiate(hintPrefab);
        go.transform.SetParent(parent);
        go.transform.localPosition = pos;
        go.SetActive(true);
        return go;
    }

    public bool HaveItemsAfterLayer(float layer)
    {
        // The layer is made negative and raised by half a row, so 5 and -5 both become -4.5;
        // Underground items above that y are counted.
        layer = -Mathf.Abs(layer);
        layer += 0.5f;
        return Items.Any(behaviour => behaviour.transform.position.y > layer && behaviour.state == ItemBehaviour.ItemState.Underground);
    }

    public int CountOfItemsAfterLayer(float layer)
    {
        layer = -Mathf.Abs(layer);
        layer += 0.5f;
        return Items.Count(behaviour => behaviour.transform.position.y > layer && behaviour.state == ItemBehaviour.ItemState.Underground);
    }

    /// <summary>
    /// True puts roll balls on the Items sorting layer; false moves them to Map.
    /// </summary>
    public void SetBallsActive(bool b)
    {
        for (var i = 0; i < Items.Count; ++i)
            if (Items[i].isRollBallItem)
                Items[i].SpriteRenderer.sortingLayerName = b ? "Items" : "Map";
    }
    /// <summary>
    /// True puts crystals on the Items sorting layer; false moves them to Map.
    /// </summary>
    public void SetCrystalsActive(bool b)
    {
        for (var i = 0; i < Items.Count; ++i)
            if (Items[i].isCrystalItem)
                Items[i].SpriteRenderer.sortingLayerName = b ? "Items" : "Map";
    }
}
