/*
 * Keeps the owned and worn state of every wearable, keyed by the item GUID string, and saves it as
 * one serialized list in the database. Start indexes the prefab array by GUID first and then loads
 * the saved states. Loading goes through SetWearState, the one place that changes state: it takes
 * off whatever else is worn in the same RealSlot and raises OnWearChange. That event marks the
 * data dirty for Save and drives listeners such as the buff totals, so the buffs of worn items are
 * rebuilt on every load. Query helpers treat GUIDs they have never seen as NotSold.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using Spine.Unity;
using Spine;


public class WearController : Singleton<WearController>
{
    public WearBehaviour[] wearsPrefabsArray;
    public SkeletonAnimation skeleton;
    /// <summary>
    /// Set by every state change and cleared by Save; Save writes nothing while it is false.
    /// </summary>
    private bool durtySave;
    [SerializeField]
    private Dictionary<string, WearStateEntry> wearsState = new Dictionary<string, WearStateEntry>();
    /// <summary>
    /// Filled by LoadPrefabs; the first prefab with a given GUID wins and later duplicates are
    /// ignored.
    /// </summary>
    private Dictionary<string, WearBehaviour> wearsPrefabs = new Dictionary<string, WearBehaviour>();

    /// <summary>
    /// Registers the instance and subscribes a handler that flags unsaved changes on every wear
    /// change, including the changes raised during Load.
    /// </summary>
    public WearController()
    {
        Singleton<WearController>.Instance = this;
        OnWearChange += (s, state, arg3) =>
        {
            durtySave = true;
        };
    }

    public event Action<string, WearState, WearState> OnWearChange;

    private void OnDestroy(){
        OnWearChange = null;
    }

    /// <summary>
    /// Among worn items whose slot name is empty, returns the one put on earliest, or null when
    /// none is worn. Example: accessories set at 10:00 and 10:05 give a minimum of 10:00, and the
    /// first index holding that time is returned; dates and accessuares share indices, which lets
    /// the loop map back.
    /// </summary>
    public WearBehaviour GetCurrentWearOfAccessuareSlot()
    {
        var accessuares = GetUsedWears().Where(behaviour => string.IsNullOrEmpty(behaviour.slot.slot)).ToList();
        if(!accessuares.Any())
            return null;
        List<WearStateEntry> dates = new List<WearStateEntry>();
        foreach (var accessuar in accessuares)
        {
            dates.Add(wearsState[accessuar.ItemGUID.ToString()]);
        }
        var time = dates.Min(entry => entry.dateOfSet);
        for (int i = 0; i < dates.Count; i++)
            if (dates[i].dateOfSet == time)
                return accessuares[i];
        return accessuares.FirstOrDefault();
    }

    public List<WearBehaviour> GetUsedWears()
    {
        var wears = new List<WearBehaviour>();
        var usedWearsEntry = wearsState.Where(pair => pair.Value.state == WearState.Used).ToList();
        foreach (var entry in usedWearsEntry)
        {
            wears.Add(GetWearBehaviour(entry.Key));
        }

        return wears;
    }

    /// <summary>
    /// Prefabs must be indexed before Load, because SetWearState looks up each GUID in
    /// wearsPrefabs.
    /// </summary>
    public void Start()
    {
        LoadPrefabs();
        Load();
    }

    private void LoadPrefabs()
    {
        if (wearsPrefabsArray == null || wearsPrefabs == null)
        {
            Debug.LogWarning("NULL array! " + (wearsPrefabsArray == null) + " " + (wearsPrefabs == null));
            return;
        }
        wearsPrefabsArray.ToList().ForEach((behaviour =>
        {
            if (behaviour == null || behaviour.GuidForObject == null)
                Debug.LogWarning("something is null " + (behaviour == null ? "behaviour null " : "" + (behaviour.GuidForObject == null)));
            else if (!wearsPrefabs.ContainsKey(behaviour.ItemGUID.ToString()))
                wearsPrefabs.Add(behaviour.ItemGUID.ToString(), behaviour);
        }));
    }

    public WearState GetStateOfWear(WearBehaviour wear)
    {
        return GetStateOfWear(wear.ItemGUID.ToString());
    }

    public WearState GetStateOfWear(string guid)
    {

        if (wearsState.ContainsKey(guid))
        {
            return wearsState[guid].state;
        }

        return WearState.NotSold;
    }

    DBParametrData data;
    /// <summary>
    /// Writes only when a change is pending and full is false. It serializes each entry's GUID,
    /// state and set time into the parameter record, using the cached record or creating one with
    /// the key pair that Load reads.
    /// </summary>
    public void Save(bool full = false)
    {
        if(!durtySave || full)
            return;
        durtySave = false;
        if(data == null)
            data = Singleton<DBController>.Instance.GetParamData(SaveController.WEAR_CONTROLLER_WEAR_STATES1, 0);
        if (data == null)
            data = new DBParametrData(SaveController.WEAR_CONTROLLER_WEAR_STATES1, 0);
        var saveData = new List<WearSaveData>();
        foreach (var state in wearsState)
        {
            saveData.Add(new WearSaveData
                {
                    guid = state.Key,
                    state = state.Value.state,
                    time = state.Value.dateOfSet
                });
        }
        data.StringValue = DBController.SerializeObject(saveData);
        Singleton<DBController>.Instance.AddObject(data, false);
    }

    /// <summary>
    /// Replays each saved GUID through SetWearState with events on, so listeners see items being
    /// bought and put on; Dictionary.Add throws if the saved list holds a GUID twice.
    /// </summary>
    public void Load()
    {
        data = Singleton<DBController>.Instance.GetParamData(SaveController.WEAR_CONTROLLER_WEAR_STATES1, 0);
        if (data != null)
        {
            var wears = new Dictionary<string, WearState>();
            var wearsSaveData = (List<WearSaveData>)DBController.DeserializeObject<List<WearSaveData>>(data.StringValue);
            wearsSaveData.ForEach(saveData => wears.Add(saveData.guid, saveData.state));
            foreach (var wear in wears)
            {

                SetWearState(wear.Key, wear.Value, true);
            }
            wearsSaveData.ForEach(saveData => wearsState[saveData.guid].dateOfSet = saveData.time);
        }
    }

    public void SetWearAsBought(string wear)
    {
        durtySave = true;
        SetWearState(wear, WearState.Sold);
    }

    public void SetWearAsBought(WearBehaviour wear)
    {
        durtySave = true;
        SetWearAsBought(wear.ItemGUID.ToString()) ;
    }

    /// <summary>
    /// Putting an item on also takes off any worn item in the same RealSlot.
    /// </summary>
    public void SetWearAsBoughtAndPutOn(string wear)
    {
        durtySave = true;
        SetWearState(wear, WearState.Used);
    }

    public void SetWearAsBoughtAndPutOn(WearBehaviour wear)
    {
        durtySave = true;
        SetWearAsBoughtAndPutOn(wear.ItemGUID.ToString());
    }

    /// <summary>
    /// Any known state other than NotSold counts as owned, so worn items count as bought.
    /// </summary>
    public bool IsWearBought(string guid)
    {
        if (!wearsState.ContainsKey(guid))
        {
            return false;
            
        }

        return wearsState[guid].state != WearState.NotSold;
    }

    /// <summary>
    /// Holds the state for one GUID; dateOfSet is renewed each time the item is put on and decides
    /// the order in GetCurrentWearOfAccessuareSlot.
    /// </summary>
    public class WearStateEntry
    {
        public WearState state;
        public DateTime dateOfSet; 
    }

    /// <summary>
    /// Throws KeyNotFoundException for a GUID missing from wearsPrefabs. Putting an item on first
    /// sets every worn item in its RealSlot to Sold, each with its own event.
    /// </summary>
    public void SetWearState(string guid, WearState state, bool invokeEvent = true)
    {
        durtySave = true;
        var wear = wearsPrefabs[guid];
        if (state == WearState.Used)
        {
            // This also matches the target itself when it is already worn, so putting it on again
            // raises Used to Sold and then Sold to Used, and buff listeners take away its value
            // and add it back.
            var shouldSell = wearsState.Where(pair => pair.Value.state == WearState.Used &&wearsPrefabs[pair.Key].RealSlot == wear.RealSlot);
            shouldSell.ToList().ForEach(pair =>
            {
                wearsState[pair.Key].state = WearState.Sold;
                if (invokeEvent && OnWearChange != null)
                    OnWearChange(pair.Key, WearState.Used, WearState.Sold);
            });
        }
        WearState prev = WearState.NotSold;
        if (wearsState.ContainsKey(guid))
        {
            prev = wearsState[guid].state;
            wearsState[guid].state = state;
            if (state == WearState.Used)
            {
                wearsState[guid].dateOfSet = UnbiasedTime.UtcNow();
            }
        }
        else
        {
            wearsState.Add(guid, new WearStateEntry(){ state = state , dateOfSet = UnbiasedTime.UtcNow()});
            // A new entry has no real previous state: a new Used item reports Sold, so listeners
            // see a put-on transition, and a new Sold item reports NotSold.
            prev = state == WearState.Used ? WearState.Sold : WearState.NotSold;
        }

        if (invokeEvent && OnWearChange != null)
            OnWearChange(guid, prev, state);
        // Reports the number of worn items as achievement progress on every call, even when
        // invokeEvent is false.
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.PUT_ON_WEAR,wearsState.Values.Count(entry => entry.state == WearState.Used));
    }

    public List<WearBehaviour> GetWearsBySlot(WearSlot slot)
    {
        var wears = new List<WearBehaviour>();
        wearsPrefabs.Where(pair => pair.Value.slot == slot).ToList().ForEach(pair => wears.Add(pair.Value));
        return wears;
    }

    public WearBehaviour GetWearBehaviour(string guid)
    {
        if (wearsPrefabs.ContainsKey(guid))
            return wearsPrefabs[guid];
        return null;
    }

    /// <summary>
    /// Gives and puts on the first prefab flagged isShareItem, only while it is unowned, then
    /// refreshes the shop view if it is visible.
    /// </summary>
    public void GetShareAwardItem()
    {
        if (GetStateOfWear(wearsPrefabs.FirstOrDefault(pair => pair.Value.isShareItem).Value) == WearState.NotSold)
        {
            SetWearAsBoughtAndPutOn(wearsPrefabs.FirstOrDefault(pair => pair.Value.isShareItem).Value);
            if (Singleton<WearShopController>.Instance != null  && Singleton<WearShopController>.Instance.gameObject.activeInHierarchy)
            {
                Singleton<WearShopController>.Instance.RefreshCurrentItemInit();
            }
        }
    }

    public bool IsShareWearSolded()
    {
        if (GetStateOfWear(wearsPrefabs.FirstOrDefault(pair => pair.Value.isShareItem).Value) == WearState.NotSold)
        {
            return false;
        }
        return true;
    }

    public bool IsWearUsed(string guid)
    {
        if (!wearsState.ContainsKey(guid))
        {
            return false;
        }
        return wearsState[guid].state == WearState.Used;
    }

    /// <summary>
    /// Picks a random unowned wear that is not the share item, or returns null when all are owned;
    /// the int overload of Random.Range excludes its upper bound, so indices run from 0 to Count -
    /// 1.
    /// </summary>
    public WearBehaviour GetWearForAction()
    {
        var wears = new List<WearBehaviour>();
        foreach (var behaviour in wearsPrefabs.Values)
        {
            if (!behaviour.isShareItem && GetStateOfWear(behaviour) == WearState.NotSold)
                wears.Add(behaviour);
        }
        if (wears == null || !wears.Any())
            return null;
        return wears[UnityEngine.Random.Range(0, wears.Count())];
    }

    [Serializable]
    public class WearSaveData
    {

        public string guid;
        public WearState state;
        public DateTime time;
    }

    /// <summary>
    /// Returns a random unowned wear with the given buff type, or null if no wear has that type or
    /// all such wears are owned.
    /// </summary>
    public AbstractItem GetNotSoldItemByBuff(BuffType wearBuff)
    {
        var wear = wearsPrefabs.Where(pair => pair.Value.buff.buff == wearBuff);
        if (!wear.Any())
            return null;
        var notSoldWear = wear.Where(pair => GetStateOfWear(pair.Value) == WearState.NotSold).ToList();
        if(!notSoldWear.Any())
            return null;
        return notSoldWear[UnityEngine.Random.Range(0, notSoldWear.Count)].Value;

    }
}
