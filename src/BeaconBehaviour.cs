/*
 * Beacon that can sit in the inventory or stand on the map with a UI flag. Placing it from the
 * panel asks the useable item controller to create one at the player's cell with a fresh database
 * record. A nearby trigger shows a button that returns it to the bag. Awake throws unless a
 * GuidForObject with a non-empty GUID is attached.
 */
using System;
using UnityEngine;

public class BeaconBehaviour : AbstractItem, IGuidObject, IBuyAble, IReturableToBag
{
    public ReturnToBagButtonBehaviour button;
    public ReturnButtonTrigger trigger;

	
	public GameObject flag;	
    public Sprite UIIcon;
	
    public string ItemGUIDString
    {
		get{ return GetComponent<GuidForObject> ().ItemGUIDString; }
    }

    private void OnEnable()
    {
        flag.SetActive(true);
    }

    private void OnDisable()
    {
        // ReturnToBag destroys the flag before the beacon, so by the time this runs the flag may
        // be gone; Unity's overloaded null check catches that.
        if ((flag != null) && (flag.gameObject != null))
            flag.SetActive(false);
    }

	private void Awake()
    {
		guid = GetComponent<GuidForObject>();
		
		if(guid==null)
        {
			throw new NullReferenceException("GuidForObject");
		}
		if(String.IsNullOrEmpty(ItemGUIDString))
        {
			throw new Exception("Generate GUID for prefab!");
		}
	}
	

	public void Save()
    {
		// Exact float compare: any movement, however small, causes a database write, and an
		// unchanged position skips it.
		if((data.PositionX==transform.position.x)&&(data.PositionY==transform.position.y))
        {
			return;
		}
		data.PositionX = transform.position.x;
		data.PositionY = transform.position.y;
        
        Singleton<DBController>.Instance.AddObject<DBDataUseableItem>(data, false);
	}

	public GameObject Object
    {
		get { return gameObject; }
	}

	public Sprite IconForPanel
	{
		get { return UIIcon; }
	}

	public override bool ClickFromPanel()
    {
        // Builds the placed beacon from this object at the player's current cell, closes the item
        // panel, then reports how many beacons are on the map for the achievement.
        Singleton<UseableItemController>.Instance.CreateBeacon(gameObject, Singleton<PlayerController>.Instance.GetPosOfCell(), new DBDataUseableItem(LevelController.currentLevel) { Guid = ItemGUIDString, Type = UseableItemsTypes.BEACON });
		
        Singleton<InventoryItemsController>.Instance.itemPanelController.Close(true);
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.BEACONS_AT_THE_SAME_TIME, Singleton<UseableItemController>.Instance.GetBeaconsOnMap());
        return true;
    }

    public override Sprite GetIcon()
    {
        return UIIcon;
    }

    [Serializable]
	public class SerializedBeaconBehaviour
	{
		[SerializeField]
		public float X;
		[SerializeField]
		public float Y;
		[SerializeField]
		public string Guid;
	}

	public void OnBuy(bool  b)
    {
        try
        {
            // A full bag makes the beacon fall back to a free item spawned under the dog.
            Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, b, -1);
        }
        catch (NotEnoughEmptySlotsException)
        {
            Vector3 v = DogBehaviour.instance.rigidbody2D.position;
            Singleton<ItemsController>.Instance.SpawnFreeUseableItems(ItemGUID.ToString(), v.x, v.y);
        }
    }

	public void ReturnToBag()
    {
        try
        {
            // The bag is filled from the prefab first. If that throws, the catch swallows it
            // silently, nothing is removed or destroyed, and the beacon stays on the map.
            Singleton<InventoryItemsController>.Instance.SetItemToSlot(Singleton<InventoryItemsController>.Instance.GetItemPrefab(guid.ItemGUIDString), true, 1);
            SoundsController.instance.PlaySound(AudioTypes.RADIO_GET, false);
            Singleton<UseableItemController>.Instance.RemoveBeacon(this);
            GameObject.Destroy(flag);
            GameObject.Destroy(gameObject);
            // The return trigger lives on its own object and has to be destroyed separately.
            GameObject.Destroy(trigger.gameObject);
        }
        catch(Exception)
        {
        }
	}

	public void OnTriggerOn()
	{
		button.Show ();
	}

	public void OnTriggerOff()
	{
		button.Hide ();
	}


}
