/*
 * Energy potion that is kept in the inventory and takes effect as soon as its object starts. Start
 * plays a random energy sound and restores a share of the maximum energy. It then shows the stat
 * animation, resets the sleep tutorial, wakes a sleeping player and destroys itself. Buying puts
 * it in a bag slot, or drops it under the dog when the bag is full.
 */
using System;
using UnityEngine;

public class EnergyBehaviour : AbstractItem, IGuidObject, IBuyAble
{
	[Range(0, 1)]
	public float EnergyRegenPercent;
	public Sprite GUIIcon;

    private void Awake()
    {
        guid = GetComponent<GuidForObject>();
        
        if (guid == null)
        {
            throw new NullReferenceException("GuidForObject is not attached.");
        }
    }


	private void Start()
    {
        SoundsController.instance.PlaySoundUI(SoundsController.instance.GetRandomSoundType(AudioTypes.ENERGY_1, AudioTypes.ENERGY_2, AudioTypes.ENERGY_3), 0f);
		// EnergyRegenPercent is a 0..1 fraction of the upgraded maximum: with a maximum of 200 and
		// 0.25, the player gains 50.
		Singleton<EnergyController>.Instance.AddEnergy(Singleton<EnergyController>.Instance.Upgrader.GetMaxValue() * EnergyRegenPercent, false);

        StatsController.instance.ShowEnergyAnim();

		if(IngameTutorial.instance != null)
			IngameTutorial.ResetTutorial(IngameTutorialTypes.SLEEP);

		// AbstractItem.CanClick lets energy items through while sleeping, so using one here ends
		// the sleep.
		if(Singleton<SleepController>.Instance.IsSleeping)
			Singleton<SleepController>.Instance.WakeUp();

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

    public void OnBuy(bool b)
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
