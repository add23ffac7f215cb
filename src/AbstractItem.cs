/*
 * Base component for the game's items. It holds the inventory record, display fields and store
 * IDs, and looks up its sibling BuyAbleItem and GuidForObject components on first use. It also
 * gives default behaviour for roll rewards, throwing, purchase completion and click rules, which
 * subclasses override. A roll reward goes through the subclass's IBuyAble.OnBuy and falls back to
 * a free item spawned in the world when the bag has no room.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class AbstractItem : MonoBehaviour
{
	private DBDataUseableItem _data;

	public DBDataUseableItem data
	{
		get { return _data; }
		set { _data = value; }
	}
    
    public string Name;

    public int level;

    public int sortingOrder;

    public bool IsConsumable;

    public string storeIDIos;
    public string storeIDAndroid;
	public string storeIDTutti;
	public string storeIDAmazon;

	/// <summary>
	/// The getter returns storeIDTutti, so every purchase made through storeID uses that field.
	/// </summary>
	public string storeID
	{
		get { return storeIDTutti; }
	}

	private BuyAbleItem buyAbleItem;
	/// <summary>
	/// Stays true until the first lookup. IsBuyable and GetBuyAbleParams share this flag, so
	/// GetComponent runs once even when no BuyAbleItem is attached.
	/// </summary>
	private bool buyableInit=true;
	
	public bool IsBuyable()
	{
		if(buyableInit)
		{
			buyableInit=false;
			buyAbleItem=buyAbleItem = GetComponent<BuyAbleItem>();
		}
		// UnityEngine.Object converts to bool, so this is true only when a BuyAbleItem was found
		// and has not been destroyed.
		return buyAbleItem;
	}

	public BuyAbleItem GetBuyAbleParams()
	{
		if(buyableInit)
		{
			buyableInit=false;
			buyAbleItem=buyAbleItem = GetComponent<BuyAbleItem>();
		}
		return buyAbleItem;
	}

	public System.Guid ItemGUID
	{
		get
		{
			return GuidForObject.ItemGUID;
		}
	}

    public bool countableItem;
    public string title;

    public Vector3 scaleInChest = new Vector3(90f, 90f);
    public abstract Sprite GetIcon();
    public abstract bool ClickFromPanel();

	protected GuidForObject guid;

    public bool canUseOnGround;

    public GuidForObject GuidForObject
    {
        get
        {
            // Subclass Awake methods may fill guid directly; otherwise the first read looks up the
            // sibling component and caches it.
            if(guid==null)
            {
				guid=GetComponent<GuidForObject>();
            }
			return guid;
        }
    }

	public virtual void OnGetByRoll(int count, bool sound = true, Vector2? overridePos = null)
    {
		SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG, 0f);

		// Each of the count units goes through OnBuy; an item that is not IBuyAble gets only the
		// sound. When the bag is full, the unit is spawned in the world instead, at the roll spawn
		// place unless overridePos is given.
		for (int i = 0; i < count; i++)
		{
			try
			{
				if(this is IBuyAble)
					(this as IBuyAble).OnBuy(true);
			}
			catch (NotEnoughEmptySlotsException)
			{
                if (!overridePos.HasValue)
                {
                    Singleton<ItemsController>.Instance.SpawnFreeUseableItems(ItemGUID.ToString(), RollController.itemsSpawnPlace.x, RollController.itemsSpawnPlace.y);
                }
                else
                {
                    Singleton<ItemsController>.Instance.SpawnFreeUseableItems(ItemGUID.ToString(), overridePos.Value.x, overridePos.Value.y);
                }
            }
        }
    }

    public virtual ItemBehaviour InstanteAndThrowItem(Vector2 pos, Vector2 force)
    {
        var go = Singleton<ItemsController>.Instance.SpawnFreeUseableItems(ItemGUID.ToString(), pos.x, pos.y);
        // The spawned item needs a Rigidbody2D for the push to apply.
        go.GetComponent<Rigidbody2D>().AddForce(force);

        return go;
    }

    public virtual void FinishBuy(bool withEvent)
    {
    }

    public bool CanClick()
    {
        // A positive player y blocks the click unless canUseOnGround is set. While the player
        // sleeps, only EnergyBehaviour items pass, and using one wakes the player.
        if (Singleton<PlayerController>.Instance.transform.position.y > 0 && !canUseOnGround)
        {
            return false;
        }

        if (Singleton<SleepController>.Instance.IsSleeping && (this as EnergyBehaviour) == null)
        {
            return false;
        }

        return true;
    }
}
