/*
 * Keeps the player's items in a six-slot bag and a fifteen-slot chest, plus a set of collected
 * keys, all in memory. Each slot map uses slot numbers as keys. Buying, placing, swapping and
 * clearing edit these maps, set a per-section dirty flag and raise a change event for the affected
 * slot. Save writes only the dirty sections, or all of them when asked, to DBController records.
 * Load rebuilds the maps from those records, or on a first run fills them from the current level's
 * default items. The GUID-keyed prefab registry built in Awake turns saved GUID strings back into
 * prefabs, so it has to be filled before Load runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Класс, отвечающий за хранение предметов в инвентаре и сундуке
/// Инвентарь: разблокированные ячейки, которые содержат предметы. Ключи:слоты
/// Блоки работают только с инвентарем
/// 
/// Сундук: список ячеек. Ключи:слоты
/// </summary>
public class InventoryItemsController : Singleton<InventoryItemsController>
{
    /// <summary>
    /// Caps used by the slot search loops; the two per-slot caps of 1 mean a slot that already
    /// holds an item is never picked again for stacking.
    /// </summary>
    public const int MAX_ITEMS_IN_INVENTORY = 6;
    public const int MAX_ITEMS_IN_CHEST = 15;
    public const int MAX_ITEM_IN_INVENTORY_SLOT = 1;
    public const int MAX_ITEM_IN_CHEST_SLOT = 1;
    /// <summary>
    /// Crystals charged by UnBlockInventorySlot to unlock one bag slot.
    /// </summary>
    public const int UNBLOCK_ITEM_PRICE = 10;
    /// <summary>
    /// Folder under Resources that RegisterAllItemsAssets scans for item prefabs during Awake.
    /// </summary>
    public string resourcePath;

    public ItemBehaviour GoldAsGood;

    public ItemPanelController itemPanelController;
    /// <summary>
    /// Bag contents keyed by slot 0..MAX_ITEMS_IN_INVENTORY-1; an empty slot has no entry rather
    /// than a null value, and the swap methods keep that rule.
    /// </summary>
    public Dictionary<int, ItemData> inventoryItems;
    /// <summary>
    /// Chest contents keyed by slot 0..MAX_ITEMS_IN_CHEST-1, with the same no-entry-for-empty rule
    /// as the bag.
    /// </summary>
    public Dictionary<int, ItemData> chestItems;
    /// <summary>
    /// Collected keys, keyed by the key's GUID string; AddKeyInBag always stores a count of 1 and
    /// skips a GUID already present.
    /// </summary>
    public Dictionary<string, int> keyItems = new Dictionary<string, int>();

    /// <summary>
    /// Set by GetSlotForBuy (true) or GetSlotForBuyInChest (false); SetItemToSlot reads it right
    /// after its own GetSlotForBuy call to learn which container the returned slot belongs to.
    /// </summary>
    private bool changeInventory;
    /// <summary>
    /// When a chest default item during first-run Load is this asset, one of
    /// RandomReplaceDefaultItems is picked at random in its place.
    /// </summary>
    public AbstractItem RandomDefaultItem;
    public AbstractItem[] RandomReplaceDefaultItems;



    /// <summary>
    /// Assigns the singleton as soon as the object is built; Awake assigns it again after the base
    /// setup.
    /// </summary>
    public InventoryItemsController()
    {
        Singleton<InventoryItemsController>.Instance = this;
    }

    /// <summary>
    /// True only while the item panel is open and its static flag says it was opened on the right
    /// side.
    /// </summary>
    public static bool IsOpenedOnRightSideNow()
    {
        return Singleton<InventoryItemsController>.Instance.itemPanelController.IsOpened()
               && ItemPanelController.openedOnRightSide;
    }

    /// <summary>
    /// The registry dictionary is created before RegisterAllItemsAssets fills it, and both happen
    /// before OnLoad can call Load, which looks up prefabs by GUID.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        items = new Dictionary<string, AbstractItem>();
        Singleton<InventoryItemsController>.Instance = this;
        RegisterAllItemsAssets(resourcePath);
    }
    /// <summary>
    /// Runs on the application load event: rebuilds all containers from storage, refreshes the
    /// panel, then subscribes the pickup-refresh handler.
    /// </summary>
    [ExEvent.ExEventHandler(typeof(ApplicationEvents.OnLoad), false)]
    public virtual void OnLoad(ApplicationEvents.OnLoad e)
    {
        Load();
        if (itemPanelController != null)
        {
            itemPanelController.UpdatePanel();
        }
        OnInventoryItemsChange += OnOnInventoryItemsChange;
    }


    /// <summary>
    /// Asks pickup triggers to re-check only when a bag slot became empty (null data, zero or
    /// negative count, or no item), since that frees room for a pickup.
    /// </summary>
    private void OnOnInventoryItemsChange(int i, ItemData itemData)
    {
        if (ItemPickupTrigger.refreshTriggeredItems != null)
        {
            if (itemData == null || itemData.count <= 0 || itemData.item == null)
                ItemPickupTrigger.refreshTriggeredItems();
        }
    }



    /// <summary>
    /// Logs every bag and chest change event to the console.
    /// </summary>
    private void StartTest()
    {
        OnInventoryItemsChange += (i, data) =>
        {
            Debug.Log("OnInventoryItemsChange " + i + " " + data);
        };

        OnChestItemsChange += (i, data) =>
        {
            Debug.Log("OnInventoryItemsChange " + i + " " + data);
        };
    }


    #region Events

    /// <summary>
    /// Raised with the slot number and its new data, or null when the slot is now empty.
    /// </summary>
    public event Action<int, ItemData> OnInventoryItemsChange;
    public event Action<int, ItemData> OnChestItemsChange;
    /// <summary>
    /// Raised with the slot number and its new locked state; UnBlockInventorySlot raises it with
    /// false.
    /// </summary>
    public event Action<int, bool> OnChangeBlockOfInventorySlot;

    #endregion Events

    #region InventoryProperties

    /// <summary>
    /// Dirty flags that Save checks to decide which sections to rewrite; Save clears them all at
    /// its end.
    /// </summary>
    public bool inventoryChanged;
    public bool chestChanged;
    

    #endregion InventoryProperties

    #region Items

    /// <summary>
    /// Lazily created storage records for the bag, chest and key sections; Save reuses them so each
    /// section is written back under the same record.
    /// </summary>
    private DBParametrData _inventoryItems;

    private DBParametrData _chestItems;

    private DBParametrData _keys;

    //invdata
    private List<SaveItemData> chestData;
    private List<SaveItemData> invData;
    private List<SaveItemData> keysData;
    /// <summary>
    /// Prefab registry keyed by the item's GUID string, filled by RegisterPrefab and read by
    /// GetItemPrefab, Load and the shop queries.
    /// </summary>
    public Dictionary<string, AbstractItem> items;


    /// <summary>
    /// Filled on the first call to GetListofGoldasGoods and returned as-is afterwards.
    /// </summary>
    private List<GoldAsGoods> cachedGoldGoods;

    /// <summary>
    /// Buys an item with gold or crystals; real-money items go straight to their own OnBuy, and
    /// items without buy parameters or with an unmatched currency return without charging.
    /// </summary>
    public void BuyItem(AbstractItem item)
    {
        BuyAbleItem buyableParams = item.GetBuyAbleParams();
        if (buyableParams == null)
        {
            return;
        }

        ICurrencyController currencyController = null;
        switch (buyableParams.Currency)
        {
            case BuyAbleItem.CurrencyType.Gold:
                currencyController = MoneyController.Instance;
                break;
            case BuyAbleItem.CurrencyType.Crystal:
                currencyController = CrystalController.Instance;
                break;
            case BuyAbleItem.CurrencyType.Real:
                (item as IBuyAble).OnBuy();
                return;
        }

        // float multiply кастует в int c заваливанием на 0.999995
        int cost = buyableParams.Cost;
        // TNT price is scaled by the current buff and rounded up, e.g. cost 10 with modifier 0.85
        // gives 8.5, charged as 9.
        if (item is TNTBehaviour)
        {
            cost = Mathf.CeilToInt(cost*BuffController.Instance.GetTNTPriceModify());
        }


        if (currencyController == null)
        {
            return;
        }

        // Called only to check for room: if the bag has no usable slot it throws
        // NotEnoughEmptySlotsException before any currency is spent. The returned slot is not used
        // here.
        if (buyableParams.puttingInSlot)
        {
            GetSlotForBuy(item.ItemGUID);
        }
        // The exception carries the unmodified base cost from the buy parameters.
        if (!currencyController.CanBuy(cost))
        {
            throw new NotEnoughMoneyException()
            {
                currency = buyableParams.Currency,
                price = buyableParams.Cost
            };
        }

        currencyController.Buy(cost);
        inventoryChanged = true;

        // Past this point the currency is already spent, so the achievement, OnBuy and the
        // analytics report follow a successful payment.
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.BUY_ITEM_SHOP, 1);

        if (item is IBuyAble)
        {
            ((IBuyAble) item).OnBuy();
        }
        ////statistics////Analytics/////
        string eventName = ("BUY_ITEM");
        // Analytics payload: the prefab's GameObject name, a fixed Shop type, and the base price
        // and currency.
        Hashtable eventData = new Hashtable();
        eventData.Add("Name", item.gameObject.name);
        eventData.Add("Type", "Shop");
        eventData.Add("Price", item.GetBuyAbleParams().Cost);
        eventData.Add("Currency", item.GetBuyAbleParams().Currency);
        GameCenterController.ReportEvent(eventName, eventData);
    }


    /// <summary>
    /// Adds count (negative to remove) to an existing slot. source is used only in the log message.
    /// Any exception, such as a missing slot entry, is logged with all four arguments instead of
    /// being thrown.
    /// </summary>
    public void AddToSlot(bool inventory, int slot, int count, int source = -1)
    {
        try
        {
            if (inventory)
            {
                inventoryChanged = true;
                inventoryItems[slot].count += count;
                // When the bag count drops to zero or below, the slot entry is removed and
                // listeners are told with null; e.g. count 1 plus -1 gives 0, so the slot is
                // cleared.
                if (inventoryItems[slot].count <= 0)
                {
                    ClearSlot(true, slot);
                    if (OnInventoryItemsChange != null)
                        OnInventoryItemsChange(slot, null);
                }
                else
                {
                    if (OnInventoryItemsChange != null)
                        OnInventoryItemsChange(slot, inventoryItems[slot]);
                }
            }
            else
            {
                // Chest slots are not cleared at zero here; listeners get the updated entry
                // whatever its count.
                chestChanged = true;
                chestItems[slot].count += count;
                if (OnChestItemsChange != null)
                    OnChestItemsChange(slot, chestItems[slot]);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception(
                String.Format("{0} {1} {2} {3}", inventory, slot, count, source),
                e));
        }
    }

    /// <summary>
    /// Picks a bag slot for an item. A slot that already holds the same GUID below the per-slot cap
    /// wins over the first empty unlocked slot. Locked slots are skipped. Example: slots 0-2
    /// unlocked, slot 0 holds another item and slot 1 is empty, so it returns 1. With no slot found
    /// it throws, or moves on to the chest when onlyInventory is false.
    /// </summary>
    public int GetSlotForBuy(System.Guid guid, bool onlyInventory = true)
    {
        changeInventory = true;
        int slot = -1;
        int itemSlot = -1;
        for (int i = 0; i < MAX_ITEMS_IN_INVENTORY; i++)
        {
            if (IsBlocked(i)) continue;
            if (!inventoryItems.ContainsKey(i))
            {
                if (slot == -1) slot = i;
            }
            else
            {
                if (
                    inventoryItems[i].item.ItemGUID == guid && itemSlot == -1 &&
                    inventoryItems[i].count < MAX_ITEM_IN_INVENTORY_SLOT)
                    itemSlot = i;
                // The early exit only runs while looking at an occupied slot, so the scan ends
                // once both candidates are known.
                if (itemSlot != -1 && slot != -1) break;
            }
        }
        if (itemSlot == -1 && slot == -1)
        {
            if (onlyInventory)
                throw new NotEnoughEmptySlotsException();
            return GetSlotForBuyInChest(guid);
        }


        return itemSlot == -1 ? slot : itemSlot;
    }


    /// <summary>
    /// Same search over all chest slots; chest slots are never locked. It throws
    /// NotEnoughEmptySlotsException when nothing fits, and it marks the chest as the target for
    /// SetItemToSlot.
    /// </summary>
    public int GetSlotForBuyInChest(System.Guid guid)
    {
        int slot = -1;
        int itemSlot = -1;
        changeInventory = false;
        for (int i = 0; i < MAX_ITEMS_IN_CHEST; i++)
        {
            if (!chestItems.ContainsKey(i))
            {
                if (slot == -1) slot = i;
            }
            else
            {
                if (
                    chestItems[i].item.ItemGUID == guid && itemSlot == -1 && chestItems[i].count < MAX_ITEM_IN_CHEST_SLOT)
                    itemSlot = i;
                if (itemSlot != -1 && slot != -1) break;
            }
        }

        if (itemSlot == -1 && slot == -1)
        {
            throw new NotEnoughEmptySlotsException();
        }

        return itemSlot == -1 ? slot : itemSlot;
    }

    /// <summary>
    /// Swaps a bag slot with a chest slot. Either side may be empty: its null is written across and
    /// that key is then removed, so no null values stay in the maps. Both flags are set and both
    /// sides' listeners are told their new contents.
    /// </summary>
    public void ReplaceBagSlotAndChestSlot(int chestSlot, int bagSlot)
    {
        inventoryChanged = true;
        chestChanged = true;
        var tmpBag = inventoryItems.ContainsKey(bagSlot) ? inventoryItems[bagSlot] : null;
        var tmpChest = chestItems.ContainsKey(chestSlot) ? chestItems[chestSlot] : null;
        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG);

        inventoryItems[bagSlot] = tmpChest;
        if (tmpChest == null) inventoryItems.Remove(bagSlot);

        chestItems[chestSlot] = tmpBag;
        if (tmpBag == null) chestItems.Remove(chestSlot);

        if (OnInventoryItemsChange != null)
            OnInventoryItemsChange(bagSlot, tmpChest);
        if (OnChestItemsChange != null)
            OnChestItemsChange(chestSlot, tmpBag);
    }

    /// <summary>
    /// Swaps two chest slots with the same null-then-remove handling. Listeners hear the
    /// destination first, then the source.
    /// </summary>
    public void ReplaceChestSlotAndChestSlot(int chestSlot, int chestSlotTo)
    {
        chestChanged = true;

        var tmpChestTo = chestItems.ContainsKey(chestSlotTo) ? chestItems[chestSlotTo] : null;
        var tmpChest = chestItems.ContainsKey(chestSlot) ? chestItems[chestSlot] : null;
        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG);

        chestItems[chestSlotTo] = tmpChest;
        if (tmpChest == null) chestItems.Remove(chestSlotTo);

        chestItems[chestSlot] = tmpChestTo;
        if (tmpChestTo == null) chestItems.Remove(chestSlot);

        if (OnChestItemsChange != null)
            OnChestItemsChange(chestSlotTo, tmpChest);
        if (OnChestItemsChange != null)
            OnChestItemsChange(chestSlot, tmpChestTo);
    }

    /// <summary>
    /// Swaps two bag slots. The same-slot case returns before any sound or event, though the dirty
    /// flag is already set.
    /// </summary>
    public void ReplaceBagSlotAndBagSlot(int bagSlot, int bagSlotTo)
    {
        inventoryChanged = true;
        if (bagSlot == bagSlotTo)
            return;
        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG);

        var tmpBagTo = inventoryItems.ContainsKey(bagSlotTo) ? inventoryItems[bagSlotTo] : null;
        var tmpBag = inventoryItems.ContainsKey(bagSlot) ? inventoryItems[bagSlot] : null;

        inventoryItems[bagSlotTo] = tmpBag;
        if (tmpBag == null) inventoryItems.Remove(bagSlotTo);
        inventoryItems[bagSlot] = tmpBagTo;
        if (tmpBagTo == null) inventoryItems.Remove(bagSlot);

        if (OnInventoryItemsChange != null)
            OnInventoryItemsChange(bagSlotTo, tmpBag);
        if (OnInventoryItemsChange != null)
            OnInventoryItemsChange(bagSlot, tmpBagTo);
    }


    /// <summary>
    /// Bag count at a slot, 0 when the slot is empty; SetItemToSlot uses it to work out the next
    /// count.
    /// </summary>
    private int GetItemsCount(int slot)
    {
        ItemData id;
        if(inventoryItems.TryGetValue(slot, out id))
        {
            return id.count;
        }
        return 0;
    }

    /// <summary>
    /// Places an item in the slot chosen by GetSlotForBuy, which also decides the container through
    /// changeInventory. With count -1 it adds one to the slot's current count (empty slot 0 becomes
    /// 1, occupied 1 becomes 2); any other count is set as given. A resulting count of 0 or less
    /// removes the slot without raising an event.
    /// </summary>
    public void SetItemToSlot(AbstractItem item, bool onlyInventory, int count = -1)
    {
        int i = GetSlotForBuy(item.ItemGUID, onlyInventory);

        if (changeInventory)
        {
            inventoryChanged = true;
        }
        else
        {
            chestChanged = true;
        }

        int itemsCount = 0;
        if (changeInventory)
        {
            itemsCount = count == -1 ? GetItemsCount(i) + 1 : count;
        }
        else
        {
            itemsCount = count == -1 ? GetItemsCountInChest(i, true) + 1 : count;
        }
        if (changeInventory)
        {
            if (item == null || itemsCount <= 0)
            {
                if (inventoryItems.ContainsKey(i))
                    inventoryItems.Remove(i);

                return;
            }

            if (inventoryItems.ContainsKey(i))
            {
                inventoryItems[i].count = itemsCount;
            }
            else
            {
                // A new entry starts at 1 for the add-one case, which matches itemsCount because
                // an empty slot counts as 0.
                inventoryItems.Add(i, new ItemData(item, count == -1? 1 : count));
            }
            if (OnInventoryItemsChange != null)
                OnInventoryItemsChange(i, inventoryItems[i]);
        }
        else
        {
            if (item == null || itemsCount <= 0)
            {
                if (chestItems.ContainsKey(i))
                    chestItems.Remove(i);
                return;
            }
            if (chestItems.ContainsKey(i))
            {
                chestItems[i].count = itemsCount;
            }
            else
            {
                chestItems.Add(i, new ItemData(item, count == -1 ? 1 : count));
            }
            if (OnChestItemsChange != null)
            {
                Debug.Log(i + " " + inventoryItems.Count);
                OnChestItemsChange(i, chestItems[i]);
            }
        }
    }

    /// <summary>
    /// Puts exactly one of the item into a given chest slot, replacing any count there. A null item
    /// empties the slot with no event.
    /// </summary>
    public void SetItemToChestSlot(AbstractItem item, int slot)
    {
        chestChanged = true;
        if (item == null)
        {
            if (chestItems.ContainsKey(slot))
                chestItems.Remove(slot);
            return;
        }

        if (chestItems.ContainsKey(slot))
        {
            chestItems[slot].count = 1;
        }
        else
        {
            chestItems.Add(slot, new ItemData(item, 1));
        }
        if (OnChestItemsChange != null)
        {
            Debug.Log(slot + " " + inventoryItems.Count);
            OnChestItemsChange(slot, chestItems[slot]);
        }
    }

    /// <summary>
    /// Removes a slot's entry if present and always tells that container's listeners with null,
    /// even when the slot was already empty.
    /// </summary>
    public void ClearSlot(bool inventory, int slot)
    {
        inventoryChanged = true;
        Dictionary<int, ItemData> currentItems;
        if (inventory)
        {
            currentItems = inventoryItems;
        }
        else
        {
            currentItems = chestItems;
            chestChanged = true;
        }
        if (currentItems.ContainsKey(slot))
            currentItems.Remove(slot);

        if (inventory)
        {
            if (OnInventoryItemsChange != null)
            {
                OnInventoryItemsChange(slot, null);
            }
        }
        else
        {
            if (OnChestItemsChange != null)
            {
                OnChestItemsChange(slot, null);
            }
        }
    }

    public int GetItemsCountInInventory(int slot)
    {
        ItemData itemData;
        if (inventoryItems.TryGetValue(slot, out itemData))
        {
            return itemData.count;
        }
        return 0;
    }

    /// <summary>
    /// With checkNull false, an empty slot has no entry and the dictionary lookup throws, so
    /// callers that may hit empty slots pass true.
    /// </summary>
    public int GetItemsCountInChest(int slot, bool checkNull = false)
    {
        if (checkNull)
        {
            if (chestItems.ContainsKey(slot))
                return chestItems[slot].count;
            return 0;
        }
        return chestItems[slot].count;
    }

    private int GetCountOfItemsinDictionary(Dictionary<int, ItemData> dict, System.Guid guid)
    {
        var valuePair = dict.FirstOrDefault(valuePair1 => valuePair1.Value.item.ItemGUID == guid && (valuePair1.Value == null || valuePair1.Value.count < UNBLOCK_ITEM_PRICE));
        if (valuePair.Value == null) return 0;

        return valuePair.Value.count;
    }

    /// <summary>
    /// Looks up a registered prefab by GUID string; a null or unknown GUID gives null.
    /// </summary>
    public AbstractItem GetItemPrefab(string guid)
    {
        if (guid == null)
        {
            return null;
        }

        AbstractItem result = null;
        items.TryGetValue(guid, out result);
        return result;
    }

    /// <summary>
    /// Shop lists: buyable items split by whether the currency is real money; order follows the
    /// registry's enumeration.
    /// </summary>
    public List<AbstractItem> GetBuyableItems()
    {
        return items.Values.Where((i) => i.IsBuyable() && i.GetBuyAbleParams().Currency != BuyAbleItem.CurrencyType.Real).ToList();
    }
    public List<AbstractItem> GetDonatItems()
    {
        return items.Values.Where((i) => i.IsBuyable() && i.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Real).ToList();
    }

    /// <summary>
    /// Writes each dirty section, or every section when full is true, as a serialized list of
    /// SaveItemData (GUID string, count, slot) into its DBController record. The key record is
    /// stored per current main level and also carries the master-key-bought flag in its BoolValue.
    /// </summary>
    public void Save(bool full = false)
    {
        if (inventoryChanged || full)
        {
            invData = new List<SaveItemData>();
            foreach (KeyValuePair<int, ItemData> pair in inventoryItems)
            {
                invData.Add(new SaveItemData(pair.Value.item.ItemGUID.ToString(), pair.Value.count, pair.Key));
            }
            if (_inventoryItems == null)
            {
                _inventoryItems = new DBParametrData(SaveController.INVENTORY_ITEMS_INVENTORY_ITEM);
            }
            _inventoryItems.StringValue = DBController.SerializeObject(invData);
            Singleton<DBController>.Instance.AddObject(_inventoryItems, false);
        }
        if (chestChanged || full)
        {
            chestData = new List<SaveItemData>();
            foreach (KeyValuePair<int, ItemData> pair in chestItems)
            {
                chestData.Add(new SaveItemData(pair.Value.item.ItemGUID.ToString(), pair.Value.count, pair.Key));
            }
            if (_chestItems == null)
            {
                _chestItems = new DBParametrData(SaveController.INVENTORY_ITEMS_CHEST_ITEMS);
            }
            _chestItems.StringValue = DBController.SerializeObject(chestData);
            Singleton<DBController>.Instance.AddObject(_chestItems, false);
        }
        if (keysChanged || full)
        {
            keysData = new List<SaveItemData>();
            foreach (KeyValuePair<string, int> pair in keyItems)
            {
                keysData.Add(new SaveItemData(pair.Key, pair.Value));
            }
            if (_keys == null)
            {
                _keys = new DBParametrData(SaveController.INVENTORY_ITEMS_KEYS, LevelController.currentMainLevel);
            }
            _keys.StringValue = DBController.SerializeObject(keysData);
            _keys.BoolValue = IsMasterKeyWasBought();
            Singleton<DBController>.Instance.AddObject(_keys, false);
        }
        // Lock state is stored as one character per slot, '1' for locked, e.g. locks {F,F,F,T,T,T}
        // give "000111"; Load reads it back by position.
        if (saveBlockData || full)
        {
            string blockSlots = String.Empty;
            for (int i = 0; i < availableSlot.Length; i++)
            {
                blockSlots += availableSlot[i] ? "1" : "0";
            }
            blockData.StringValue = blockSlots;
            Singleton<DBController>.Instance.AddObject(blockData, false);
        }
        // Flags are reset after writing, so a later Save without full skips unchanged sections.
        saveBlockData = false;
        inventoryChanged = false;
        chestChanged = false;
        keysChanged = false;


    }

    /// <summary>
    /// Same as Save; full forces every section to be written.
    /// </summary>
    public void NewSave(bool full)
    {
        Save(full);
    }

    /// <summary>
    /// Rebuilds the bag, chest and keys from storage. When no bag record exists it treats the game
    /// as a first run: it sets up default locks and level default items and returns early, leaving
    /// keys empty.
    /// </summary>
    public void Load()
    {
        inventoryItems = new Dictionary<int, ItemData>();
        keyItems = new Dictionary<string, int>();
        chestItems = new Dictionary<int, ItemData>();

        _inventoryItems = Singleton<DBController>.Instance.GetParamData(SaveController.INVENTORY_ITEMS_INVENTORY_ITEM);
        blockData = Singleton<DBController>.Instance.GetParamData(SaveController.INVENTORY_BLOCK_DATA);


        if (_inventoryItems == null)
        {
            // на первом запуске все активно 
            if (LevelController.ISTutorialStarted())
            {
                // During the tutorial every slot starts unlocked; otherwise the last three of the
                // six start locked.
                availableSlot = new bool[]{ false, false, false, false, false, false};
            }
            else
            {
                availableSlot = new bool[] { false, false, false, true, true, true };
            }
            for (int i = 0; i < availableSlot.Length; ++i)
                itemPanelController.elements[i].SetBlocked(availableSlot[i]);
            // A new lock record is made and flagged so the next Save writes it, since none exists
            // yet.
            saveBlockData = true;
            blockData = new DBParametrData(SaveController.INVENTORY_BLOCK_DATA);
            if (LevelController.currentLevelData.defaultItemsInventory != null && LevelController.currentLevelData.defaultItemsInventory.Any())
            {
                LevelController.currentLevelData.defaultItemsInventory.ToList().ForEach((data) =>
                {
                    for (int i = 0; i < data.count; ++i)
                    {
                        try
                        {
                            // SetItemToSlot runs its own slot search, so this slot value only
                            // serves to throw early when the bag is full. The catch then places
                            // the item through the chest fallback.
                            int slot = Singleton<InventoryItemsController>.Instance.GetSlotForBuy(data.item.ItemGUID);
                            Singleton<InventoryItemsController>.Instance.SetItemToSlot(data.item, true, 1);
                        }
                        catch (Exception)
                        {
                            int slot = Singleton<InventoryItemsController>.Instance.GetSlotForBuy(data.item.ItemGUID, false);
                            Singleton<InventoryItemsController>.Instance.SetItemToSlot(data.item, false, 1);
                        }
                    }
                });
            }

            AbstractItem item = null;
            if (LevelController.currentLevelData.defaultItemsChest != null && LevelController.currentLevelData.defaultItemsChest.Any())
            {
                LevelController.currentLevelData.defaultItemsChest.ToList().ForEach((data) =>
                {
                    for (int i = 0; i < data.count; ++i)
                    {
                        item = data.item;
                        if (item == RandomDefaultItem)
                        {
                            item = RandomReplaceDefaultItems[UnityEngine.Random.Range(0, RandomReplaceDefaultItems.Length)];
                        }
                        // Chest defaults each take the first free chest slot at count 1; if the
                        // chest fills up, GetSlotForBuyInChest throws out of Load.
                        int slot = Singleton<InventoryItemsController>.Instance.GetSlotForBuyInChest(item.ItemGUID);
                        Singleton<InventoryItemsController>.Instance.SetItemToChestSlot(item, slot);
                    }
                });
            }
            return;
        }

        if (blockData == null)
        {
            availableSlot = new[] { false, false, false, false, false, false };
            saveBlockData = true;
            blockData = new DBParametrData(SaveController.INVENTORY_BLOCK_DATA);
        }
        else
        {
            availableSlot = new[] { false, false, false, false, false, false };
            // Reads the first MAX_ITEMS_IN_INVENTORY characters of the saved lock string, '1'
            // meaning locked; a shorter string would throw here.
            for (int i = 0; i < MAX_ITEMS_IN_INVENTORY; i++)
            {
                availableSlot[i] = blockData.StringValue[i] == '1';
            }
        }
        for (int i = 0; i < availableSlot.Length; ++i)
            itemPanelController.elements[i].SetBlocked(availableSlot[i]);

        // Keys are saved per main level; with no record yet the keys section is flagged so the
        // next Save creates it.
        _keys = Singleton<DBController>.Instance.GetParamData(SaveController.INVENTORY_ITEMS_KEYS, LevelController.currentMainLevel);
        if (_keys != null)
            masterKeyBought = _keys.BoolValue;
        else
            keysChanged = true;
        _chestItems = Singleton<DBController>.Instance.GetParamData(SaveController.INVENTORY_ITEMS_CHEST_ITEMS);
        invData = (List<SaveItemData>)DBController.DeserializeObject<List<SaveItemData>>(_inventoryItems.StringValue);
        chestData = _chestItems == null ? new List<SaveItemData>() : (List<SaveItemData>)DBController.DeserializeObject<List<SaveItemData>>(_chestItems.StringValue);
        if (_keys != null)
            keysData = (List<SaveItemData>)DBController.DeserializeObject<List<SaveItemData>>(_keys.StringValue);

        chestItems = new Dictionary<int, ItemData>();
        // Each saved GUID is resolved through the registry; a GUID with no registered prefab makes
        // the indexer throw, so RegisterAllItemsAssets must have run first.
        chestData.ForEach(pair => chestItems.Add(pair.pairKey, new ItemData(items[pair.item.ToString()], pair.count)));

        keyItems = new Dictionary<string, int>();
        if (_keys != null)
            keysData.ToList().ForEach(pair => keyItems.Add(pair.item, pair.count));

        inventoryItems = new Dictionary<int, ItemData>();
        invData.ForEach(pair => inventoryItems.Add(pair.pairKey, new ItemData(items[pair.item.ToString()], pair.count)));


        // The key sticker is filled and shown only if at least one stored key has a positive
        // count; each key prefab is matched by GUID string from ChestController.
        if (keyItems.Any(pair => pair.Value > 0))
        {
            foreach (KeyValuePair<string, int> keyItem in keyItems)
            {
                keySticker.AddKey(Singleton<ChestController>.Instance.KeysPrefabs.FirstOrDefault(behaviour => behaviour.ItemGUIDString.Equals(keyItem.Key)), false);
            }
            keySticker.gameObject.SetActive(true);
        }

        if (itemPanelController != null)
        {
            itemPanelController.UpdatePanel();
        }
    }

    #endregion Items

    #region Key

    public KeyBehaviour GetNextKey()
    {
        return Singleton<ChestController>.Instance.GetNextKey();
    }

    public KeysSticker keySticker;

    public ItemBehaviour crystalAsGood;
    public AbstractItem crystalItem;

    #endregion Key

    #region Methods

    /// <summary>
    /// Loads every asset under the path, registers each GameObject carrying an AbstractItem, then
    /// reinserts the entries in ascending Name order.
    /// </summary>
    private void RegisterAllItemsAssets(string path)
    {
        foreach (var prefab in Resources.LoadAll(path))
        {
            if (prefab is GameObject)
            {
                var item = ((GameObject) prefab).GetComponent<AbstractItem>();
                if (item != null)
                {
                    RegisterPrefab(item);
                }
            }
        }

        var itemsToSort = items;
        items = new Dictionary<string, AbstractItem>();
        foreach (var entry in itemsToSort.OrderBy(entry => entry.Value.Name))
        {
            items.Add(entry.Key, entry.Value);
        }
    }

    /// <summary>
    /// Registers under the GUID string; an item without GuidForObject only logs a warning, and the
    /// first prefab seen for a GUID is kept.
    /// </summary>
    protected void RegisterPrefab(AbstractItem item)
    {
        if (item != null)
        {
            GuidForObject guidObject = item.GuidForObject;
            if (guidObject == null)
            {
                Debug.LogWarning("GUID of " + item.name + " is empty");
                return;
            }
            if (!items.ContainsKey(guidObject.ItemGUID.ToString()))
                items.Add(guidObject.ItemGUID.ToString(), item);
        }
    }

    /// <summary>
    /// Returns the cached list after the first call, so prefabs registered later are not included.
    /// </summary>
    public List<GoldAsGoods> GetListofGoldasGoods()
    {
        if (cachedGoldGoods != null)
        {
            return cachedGoldGoods;
        }

        var tempList = items.Values.Where((i) => i is GoldAsGoods).ToList();
        cachedGoldGoods = new List<GoldAsGoods>();
        tempList.ForEach(item => cachedGoldGoods.Add(item as GoldAsGoods));
        return cachedGoldGoods;
    }

    #endregion Methods

    public event Action<KeyBehaviour> OnAddKey;

    private void OnDestroy()
    {
        OnAddKey = null;
    }

    /// <summary>
    /// Stores the key once per GUID, shows it on the sticker, marks keys dirty and hands its data
    /// to DBController's deletable list, then notifies OnAddKey.
    /// </summary>
    public void AddKeyInBag(KeyBehaviour key)
    {
        if (key == null) return;
        if (keyItems.ContainsKey(key.ItemGUID.ToString()))
            return;
        keyItems.Add(key.ItemGUID.ToString(), 1);
        keySticker.AddKey(key);
        keysChanged = true;
        Singleton<DBController>.Instance.AddToDeletableList(key.data);
        if (!keySticker.gameObject.activeInHierarchy)
        {
            keySticker.gameObject.SetActive(true);
        }
        if (OnAddKey != null)
        {
            OnAddKey(key);
        }
    }

    /// <summary>
    /// Variant that also removes the key from ChestController, adds it to the sticker with the flag
    /// true, and clears key.data after listeners have run.
    /// </summary>
    public void AddKeyInBag(KeyBehaviour key, bool delay)
    {
        if (key == null)
        {
            return;
        }
        if (keyItems.ContainsKey(key.ItemGUID.ToString()))
        {
            Debug.Log("contains");
            return;
        }
        keyItems.Add(key.ItemGUID.ToString(), 1);
        keysChanged = true;

        Singleton<DBController>.Instance.AddToDeletableList(key.data);
        Singleton<ChestController>.Instance.Remove(key);
        keySticker.AddKey(key, true);

        if (!keySticker.gameObject.activeInHierarchy)
        {
            keySticker.gameObject.SetActive(true);
        }
        if (OnAddKey != null)
        {
            OnAddKey(key);
        }
        key.data = null;
    }

    /// <summary>
    /// True when the key's GUID is among the collected keys; false for null.
    /// </summary>
    public bool CheckKey(KeyBehaviour key)
    {
        if (key == null)
        {
            return false;
        }
        return keyItems.ContainsKey(key.ItemGUID.ToString());
    }

    /// <summary>
    /// Returns the bag slot number of the first MasterKey found, skipping null entries and items,
    /// or -1 when there is none.
    /// </summary>
    private int GetIndexOfMasterKey()
    {
        List<KeyValuePair<int, ItemData>> inventory = inventoryItems.ToList();
        for (int i = 0; i < inventory.Count; i++)
        {
            if (inventory[i].Value != null)
            {
                if (inventory[i].Value.item != null)
                {
                    if (inventory[i].Value.item is MasterKey)
                        return inventory[i].Key;
                }
            }
        }
        return -1;
    }

    public bool IsHaveMasterKey()
    {
        return GetIndexOfMasterKey()!=-1;
    }

    public void DeleteMasterKey()
    {
        itemPanelController.RemoveItem(GetIndexOfMasterKey());
    }

    /// <summary>
    /// Removes the key from the sticker and marks keys dirty. If the bag does not hold the GUID,
    /// the deletion is passed to ChestController instead.
    /// </summary>
    public void RemoveKey(KeyBehaviour key)
    {
        Debug.Log("Removekey "+key.ItemGUIDString);
        keySticker.RemoveKey(key);
        keysChanged = true;
        if (keyItems.ContainsKey(key.ItemGUIDString))
        {
            keyItems.Remove(key.ItemGUIDString);
        }
        else
        {
            Singleton<ChestController>.Instance.DeleteKeyByGuid(key.ItemGUIDString);
        }
    }

    public bool keysChanged;

    private bool masterKeyBought;

    /// <summary>
    /// Marks the master key as bought; Save stores this in the key record's BoolValue and Load
    /// restores it from there.
    /// </summary>
    public void SaveBuyInfoMasterKey()
    {
        masterKeyBought = true;
        keysChanged = true;
    }

    public bool IsMasterKeyWasBought()
    {
        return masterKeyBought;
    }

    private bool saveBlockData;
    /// <summary>
    /// Per-slot lock state, true meaning locked, as IsBlocked returns it directly; length matches
    /// MAX_ITEMS_IN_INVENTORY.
    /// </summary>
    private bool[] availableSlot;
    private DBParametrData blockData;


    /// <summary>
    /// Picks uniformly among buyable gold-priced prefabs; Range's upper bound is exclusive, so
    /// every index is valid when at least one such item exists.
    /// </summary>
    public AbstractItem GetRandomItem()
    {
        AbstractItem[] items = Instance.items.Values.Where((item) => item!= null && item.IsBuyable() && item.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Gold).ToArray();
        return items[UnityEngine.Random.Range(0, items.Count())];
    }

    public bool IsBlocked(int i)
    {
        return availableSlot[i];
    }

    /// <summary>
    /// Spends UNBLOCK_ITEM_PRICE crystals to unlock slot i and flags the lock data for the next
    /// Save. If crystals are short, it closes the panel and opens the donation popup instead.
    /// </summary>
    public void UnBlockInventorySlot(int i)
    {
        if (UNBLOCK_ITEM_PRICE <= CrystalController.Instance.Crystals)
        {
            CrystalController.Instance.AddCrystals(-UNBLOCK_ITEM_PRICE);
                        
            availableSlot[i] = false;
            saveBlockData = true;

            itemPanelController.elements[i].SetBlocked(false);
            if (OnChangeBlockOfInventorySlot != null)
                OnChangeBlockOfInventorySlot(i, false);

            SoundsController.instance.PlaySoundUI(AudioTypes.BUY);

        }
        else
        {
            ItemPanelController.blockAnything = false;
            itemPanelController.Close(true);
            DonatPopup.Instance.ForceShow(DonatType.DONAT);
        }
    }

    /// <summary>
    /// Collects beacon prefabs that are neither in the bag nor in UseableItemController's beacon
    /// list, matched by GUID string, and returns one at random, or null when none remain.
    /// </summary>
    public AbstractItem GetNotSoldBeacons()
    {
        List<KeyValuePair<string, AbstractItem>> pairs = items.Where((pair) => (pair.Value is BeaconBehaviour)).ToList();
        List<BeaconBehaviour> canAdded = new List<BeaconBehaviour>();
        for (int i = 0; i < pairs.Count; ++i)
        {
            BeaconBehaviour b = pairs[i].Value as BeaconBehaviour;
            if (Singleton<InventoryItemsController>.Instance.inventoryItems.Any((pair) => pair.Value.item != null && pair.Value.item.GuidForObject.ItemGUIDString.Equals(b.ItemGUIDString)) ||
                Singleton<UseableItemController>.Instance.GetBeaconsList().Any((behaviour) => behaviour.ItemGUIDString.Equals(b.ItemGUIDString)))
            {
                continue;
            }
            canAdded.Add(b);
        }

        if (canAdded.Any())
        {
            if (canAdded.Count == 1)
            {
                return canAdded.FirstOrDefault();
            }
            return canAdded[UnityEngine.Random.Range(0, canAdded.Count)];
        }
        return null;
    }
    /// <summary>
    /// True when the beacon's GUID is in the bag or among UseableItemController's beacons, using
    /// the same test as GetNotSoldBeacons.
    /// </summary>
    public bool HaveBeacon(BeaconBehaviour b)
    {
        if (Singleton<InventoryItemsController>.Instance.inventoryItems.Any((pair) => pair.Value.item != null && pair.Value.item.GuidForObject.ItemGUIDString.Equals(b.ItemGUIDString)) ||
                Singleton<UseableItemController>.Instance.GetBeaconsList().Any((behaviour) => behaviour.ItemGUIDString.Equals(b.ItemGUIDString)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Container shape for the bag, chest and keys, with a name constant; Save and Load in this
    /// class work with SaveItemData lists instead.
    /// </summary>
    [System.Serializable]
    public class SerializedItems
    {
        public const string NAME = "InventoryItemsController";

        [UnityEngine.SerializeField] public Dictionary<int, SaveItemData> inventoryItems;

        [UnityEngine.SerializeField] public Dictionary<int, SaveItemData> chestItems;

        [UnityEngine.SerializeField] public List<SaveItemData> keyItems;
    }
}
