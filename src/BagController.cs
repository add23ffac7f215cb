/*
 * Keeps the list of items the player carries and shows how full it is (item count divided by
 * Total) on a circular bar. Items enter through PlaceToBag: from a pickup, from a GUID, or from
 * saved GUIDs during Load. They leave in three ways: sold one at a time by a coroutine, dropped
 * all at once by SpawnAllBag, or dropped one at a time when a buff lowers capacity. A shared save
 * flag marks unsaved changes, and Save writes the GUID list for the current level only when that
 * flag or fullSave is set. On the load event the upgrader is loaded first, then the bag, then
 * Total is taken from the upgrader and handlers are subscribed; OnDisable removes them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BagController : Singleton<BagController>
{
    public CircleBarBehaviour BagBar;
    public UpgradeWindowPanel Upgrader;
    public ItemSellCloudBehaviour cloud;
    /// <summary>
    /// Order matters: selling takes from index 0, while capacity trimming removes the last entry.
    /// </summary>
    public List<ItemBehaviour> _itemsInBag = new List<ItemBehaviour>();

    /// <summary>
    /// Base capacity from the upgrade level; read capacity through Total, which adds the buff
    /// modifier.
    /// </summary>
    public int _Total;
    private DBParametrData bagData;
    private DBBagData deserializedBagData;
    /// <summary>
    /// Dirty flag set by almost every change, including every SetBag call; only Save clears it.
    /// </summary>
    private bool save;
    /// <summary>
    /// True from RemoveAllFromBag until StopRemoveAll; the sell loop runs only while it is set, and
    /// dog movement cancels a sale only while it is set.
    /// </summary>
    private bool _isRemoving;
    private const int BAG_U_KEY_ID = 1;

    public BagController()
    {
        Singleton<BagController>.Instance = this;
    }

    /// <summary>
    /// Every remaining item is respawned at the player's position as a free world item with its own
    /// count. The finally block empties the list even if a spawn throws. Afterwards null entries
    /// are purged from ItemsController.Items and the bar is set to empty at once.
    /// </summary>
    public void SpawnAllBag()
    {
        Vector3 placePoint = Singleton<PlayerController>.Instance.transform.position;

        try
        {
            while (_itemsInBag.Any())
            {
                ItemBehaviour behaviour = _itemsInBag.FirstOrDefault();

                // Destroyed Unity objects compare equal to null, so such entries are dropped
                // without spawning anything.
                if (behaviour == null)
                {
                    _itemsInBag.RemoveAt(0);
                    continue;
                }

                _itemsInBag.RemoveAt(0);

                Rigidbody2D rigidbody = Singleton<ItemsController>.Instance.SpawnFreeItem(behaviour.ItemGUIDString, placePoint, behaviour.GetCount()).GetComponent<Rigidbody2D>();
                // Horizontal speed is random between -3.5 and 3 and upward speed between 2.5 and
                // 4, so the items scatter upward.
                rigidbody.velocity = new Vector2(UnityEngine.Random.Range(-3.5f, 3f), UnityEngine.Random.Range(2.5f, 4f));
                save = true;
            }
        }
        finally
        {
            _itemsInBag.Clear();    
        }
        
        Singleton<ItemsController>.Instance.Items.RemoveAll(behaviour => behaviour == null);
        SetBag(0, true);
    }

    /// <summary>
    /// Drops only the newest item, which is used when capacity shrinks below the current count.
    /// </summary>
    private void SpawnLastItemInBag()
    {
        ItemBehaviour behaviour = _itemsInBag.LastOrDefault();

        if (behaviour == null)
        {
            return;
        }

        Rigidbody2D rigidbody = Singleton<ItemsController>.Instance.SpawnFreeItem(behaviour.ItemGUIDString, Singleton<PlayerController>.Instance.transform.position, behaviour.GetCount()).GetComponent<Rigidbody2D>();
        rigidbody.velocity = new Vector2(UnityEngine.Random.Range(-3.5f, 3f), UnityEngine.Random.Range(2.5f, 4f));
        _itemsInBag.Remove(behaviour);
        save = true;
    }

    public bool HaveItems()
    {
        return _itemsInBag.Any();
    }

    /// <summary>
    /// Example: _Total 10 and a buff modifier of 2 give 12, so IsEnoughSpace stays true up to 11
    /// items.
    /// </summary>
    public int Total {get
        {
            return _Total + Singleton<BuffController>.Instance.GetBagMaxMofidy();
        } set { _Total = value; }}

    public bool IsEnoughSpace()
    {
        return (_itemsInBag.Count < Total);
    }

    /// <summary>
    /// Fails at startup if the bar or upgrader is unassigned, because nearly every method
    /// dereferences them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (BagBar == null)
        {
            throw new NullReferenceException("BagBar");
        }

        if (Upgrader == null)
        {
            throw new NullReferenceException("Upgrader");
        }
    }

    [ExEvent.ExEventHandler(typeof(ApplicationEvents.OnLoad), false)]
    public void OnLoad(ApplicationEvents.OnLoad e)
    {
        Upgrader.Load(BAG_U_KEY_ID);
        Load();
        Total = (int) Upgrader.GetMaxValue();
        SetBag((float) _itemsInBag.Count/(float) Total, true);
        Upgrader.OnUpgrade += OnUpgradeBag;
        BuffController.onChangeBuff += OnChangeBuff;
        DogBehaviour.instance.OnStateChange += DogBehaviourOnOnStateChange;
    }

    /// <summary>
    /// Any state other than Stay during a sale sets the static CancelSell, which the sell loop
    /// checks before each item.
    /// </summary>
    private void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        if (movementState == MovementState.Stay)
        {
            return;
        }

        if (_isRemoving)
        {
            CancelSell = true;
        }
    }

    /// <summary>
    /// Only BAG_MAX buffs matter here. One item is dropped per event: with 12 items and Total
    /// falling to 10, 11 remain.
    /// </summary>
    private void OnChangeBuff(BuffType buffType)
    {
        if (buffType != BuffType.BAG_MAX)
        {
            return;
        }

        if (Total < _itemsInBag.Count)
        {
            SpawnLastItemInBag();
        }

        SetBag((float)_itemsInBag.Count / (float)Total);
    }

    private void OnDisable()
    { 
        Upgrader.OnUpgrade -= OnUpgradeBag;
        BuffController.onChangeBuff -= OnChangeBuff;
        DogBehaviour.instance.OnStateChange -= DogBehaviourOnOnStateChange;
    }

    private void OnUpgradeBag()
    {
        Total = (int)Upgrader.GetMaxValue();
        SetBag((float)_itemsInBag.Count / (float)Total, true);
    }

    /// <summary>
    /// Reads the record for the current level; with no record the bar is simply emptied.
    /// </summary>
    public void Load()
    {

        bagData = Singleton<DBController>.Instance.GetParamData(SaveController.BAG_DATA,LevelController.currentLevel);
        if (bagData == null)
        {
            SetBag(0, true);
            return;
        }

        deserializedBagData = bagData.ObjectValue as DBBagData;

        // Iterates backwards while PlaceToBag appends, so the last saved GUID ends up at index 0.
        for (int i = deserializedBagData.ItemsInBag.Length - 1; i >= 0; i--)
        {
            PlaceToBag(deserializedBagData.ItemsInBag[i], true);
        }

        // The bar is first set instantly and then given the same value animated.
        SetBag((float)_itemsInBag.Count / (float)Total, true);
        SetBag((float)_itemsInBag.Count / (float)Total);
    }

    public void Save(bool fullSave = false)
    {
        if (!save && !fullSave)
        {
            return;
        }

        save = false;
        Upgrader.Save();

        if (_itemsInBag == null)
        {
            Debug.LogException(new NullReferenceException("_itemsInBag null"));
            _itemsInBag = new List<ItemBehaviour>();
        }

        List<string> itemsInBag = new List<string>();

        int k = 0;
        // Null entries are skipped, so the saved array can be shorter than the list.
        for (int i = 0; i < _itemsInBag.Count; i++)
        {
            if (_itemsInBag[k] != null)
            {
                itemsInBag.Add(_itemsInBag[k].ItemGUIDString);    
            }
           
            k++;
        }

        // The first save on a level creates a record keyed by the current level.
        if (bagData == null)
        {
            bagData = new DBParametrData(SaveController.BAG_DATA, LevelController.currentLevel);
            deserializedBagData = new DBBagData();
        }

        if (deserializedBagData == null)
        {
            deserializedBagData = new DBBagData();
        }

        deserializedBagData.ItemsInBag = itemsInBag.ToArray();
        bagData.SetObjectContinedObject(deserializedBagData, deserializedBagData.GetType().ToString());
        Singleton<DBController>.Instance.AddObject(bagData);
    }

    /// <summary>
    /// Spawns a fresh item object from the GUID, marks it InBag and adds it without the fly
    /// animation.
    /// </summary>
    public void PlaceToBag(string guid, bool fromLoad)
    {
        if (!fromLoad)
        {
            save = true;
        }

        ItemBehaviour behaviour = Singleton<ItemsController>.Instance.SpawnItem(null, guid);
        behaviour.state = ItemBehaviour.ItemState.InBag;
        PlaceToBag(behaviour, true);
    }

    public void PlaceToBag(Guid guid)
    {
        PlaceToBag(guid.ToString(), false);
    }

    /// <summary>
    /// Reparents the item under the bag transform and appends it. Unless noAnimation is set, it
    /// flies from its spot to the bar, passing the ratio after adding: the 4th item with Total 10
    /// passes 0.4.
    /// </summary>
    public void PlaceToBag(ItemBehaviour item, bool noAnimation = false)
    {
        save = true;
        item.transform.parent = Singleton<ItemsController>.Instance.ItemsInBag;
        _itemsInBag.Add(item);

        if (noAnimation)
        {
            return;
        }

        item.GetComponent<ItemBehaviour>().PickupAsItem(item.transform.position, BagBar.transform.position, this, ((float)_itemsInBag.Count / Total));
    }

    /// <summary>
    /// The bar glows only strictly above 0.9: with 10 slots, 10 items glow and 9 (exactly 0.9) do
    /// not.
    /// </summary>
    public void SetBag(float value, bool instant = false)
    {
        BagBar.SetValue(value, instant);
        BagBar.Glow(BagBar.Value > 0.9f);
        save = true;
    }

    /// <summary>
    /// Recomputes the bar from the real count. At full it shows bag stats and starts the bag
    /// tutorial if it has never run.
    /// </summary>
    public void UpdateBag()
    {
        BagBar.SetValue((float)_itemsInBag.Count / (float)Total);
        if (BagBar.Value >= 1)
        {
            StatsController.instance.ShowBag();
            if (IngameTutorial.GetKey(IngameTutorialTypes.BAG) == IngameTutorialState.NOT_STARTED)
            {
                IngameTutorial.StartTutorial(IngameTutorialTypes.BAG);
            }
        }

        BagBar.Glow(BagBar.Value > 0.9f);
    }

    /// <summary>
    /// Adds a delta to the displayed value instead of recomputing it from the count.
    /// </summary>
    public void AddBag(float value, bool instant = false)
    {
        save = true;
        BagBar.SetValue(BagBar.Value + value, instant);
        BagBar.Glow(BagBar.Value > 0.9f);
        if (BagBar.Value >= 1)
        {
            StatsController.instance.ShowBag();
        }
    }

    /// <summary>
    /// The sell cloud is hidden and CancelSell reset first. If the tutorial asks to wait, nothing
    /// is sold. Otherwise the front item is sold until the list is empty, _isRemoving is cleared or
    /// CancelSell is set.
    /// </summary>
    private IEnumerator RemoveAllFromBagCoroutine()
    {
        if (cloud != null)
        {
            cloud.HideAndDisable();    
        }

        CancelSell = false;

        if (TutorialController.instance != null)
        {
            bool isWaiting = TutorialController.OnSellBag();

            if (isWaiting)
            {
                yield break;
            }
        }

        if (ShopWorkerCharacterController.instance != null)
        {
            ShopWorkerCharacterController.instance.PlayRandomSound();
        }

        while (_isRemoving && _itemsInBag.Count > 0)
        {
            if (CancelSell)
            {
                break;
            }

            VegetableAutoSleepController.instance.RegisterAction(false);

            ItemBehaviour go = _itemsInBag.FirstOrDefault();
            // Waits for the item's gold conversion before removing it, so only one item is sold at
            // a time.
            yield return StartCoroutine(go.ToGoldAsCoroutine());

            // The list may have been emptied while waiting, for example by SpawnAllBag, so
            // RemoveAt is guarded.
            if (_itemsInBag.Any())
            {
                _itemsInBag.RemoveAt(0);
            }

            SetBag((float)_itemsInBag.Count / (float)Total);

            save = true;
        }

        save = true;
        SetBag((float)_itemsInBag.Count / (float)Total);

        // An empty bag resets both trash triggers; a partly sold bag shows the trash button again
        // if it had been used.
        if (!HaveItems())
        {
            TrashTrigger.instance.wasTriggered = false;
            TrashButtonTrigger.instance.wasTriggered = false;   
        }
        else if (TrashButtonTrigger.instance.wasTriggered)
        {
            TrashButtonTrigger.instance.ShowButton();
        }
    }

    /// <summary>
    /// Marks selling as active, hides the trash button and progress bar, and starts the sell
    /// coroutine.
    /// </summary>
    public void RemoveAllFromBag()
    {
        save = true;

        VegetableAutoSleepController.instance.RegisterAction(false);
        _isRemoving = true;
        TrashButtonTrigger.instance.HideButton();
        TrashTrigger.instance.progressBar.SetProgressBarActive(false);
        StartCoroutine(RemoveAllFromBagCoroutine());
    }
    /// <summary>
    /// Static, so it is shared by every instance; each sell run resets it at its start.
    /// </summary>
    public static bool CancelSell = false;

    /// <summary>
    /// The loop stops after the item currently converting to gold finishes.
    /// </summary>
    public void StopRemoveAll()
    {
        _isRemoving = false;
        CancelSell = true;
    }
}
