/*
 * Healing item that acts once when its object starts: it plays the cure sound, adds HPRegen to
 * health, shows the HP animation and destroys itself. Panel clicks hand it to the useable item
 * controller as a boost. Buying stores it in the bag, or drops it under the dog when the bag is
 * full.
 */
using System;
using UnityEngine;

public class HPBehaviour : AbstractItem, IGuidObject, IBuyAble
{
	public float HPRegen;
	public Sprite GUIIcon;

    private void Awake()
    {
        // Fills the cached guid early, so ItemGUID is ready for the full-bag fallback in OnBuy.
        guid = GetComponent<GuidForObject>();
        
        if (guid == null)
        {
            throw new NullReferenceException("GuidForObject is not attached.");
        }
    }

	private void Start()
    {
        SoundsController.instance.PlaySoundUI(AudioTypes.CURE, 0f);
        Singleton<HealthController>.Instance.AddHealth(HPRegen);
        StatsController.instance.ShowHPAnim(true);
		Destroy(gameObject);
	}

	public override Sprite GetIcon()
	{
		return GUIIcon;
	}

	public string ItemGUIDString
	{
		get { return GetComponent<GuidForObject> ().ItemGUIDString; }
	}


    public GameObject Object
    {
        get { return gameObject; }
    }

	public Sprite IconForPanel
	{
		get { return GUIIcon; }
	}

	public override bool ClickFromPanel()
	{
		Singleton<UseableItemController>.Instance.CreateBoost(gameObject);
		return true;
	}

    public void OnBuy(bool  b)
    {
        try
        {
            Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, b, -1);
        }
        catch (NotEnoughEmptySlotsException)
        {
            Vector3 v = DogBehaviour.instance.rigidbody2D.position;
            Singleton<ItemsController>.Instance.SpawnFreeUseableItems(ItemGUID.ToString(), v.x, v.y);
        }
    }
}
