/*
 * Food item that applies itself when its object starts. It chains three random eating sounds, adds
 * HealthRegen through the food controller and resets the food tutorial. It then shows the stat
 * animation and destroys itself. Buying stores it in the bag, or drops it under the dog when no
 * slot is free.
 */
using System;
using UnityEngine;

public class FoodBehaviour : AbstractItem, IGuidObject, IBuyAble
{
    public float HealthRegen;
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
        AudioTypes one = SoundsController.instance.GetRandomSoundType(AudioTypes.EATING_1, AudioTypes.EATING_2, AudioTypes.EATING_3);
        float time = SoundsController.instance.GetSoundLength(one);
        SoundsController.instance.PlaySoundUI(one, 0f);

        AudioTypes two = SoundsController.instance.GetRandomSoundType(AudioTypes.EATING_1, AudioTypes.EATING_2, AudioTypes.EATING_3);
        // Each next sound starts 0.4 s before the previous one ends. With lengths 1.2 and 1.0, the
        // second starts at 0.8 and the third at 1.8.
        SoundsController.instance.PlaySoundUI(two, time - 0.4f);
        time += SoundsController.instance.GetSoundLength(two);

        AudioTypes three = SoundsController.instance.GetRandomSoundType(AudioTypes.EATING_1, AudioTypes.EATING_2, AudioTypes.EATING_3);
        SoundsController.instance.PlaySoundUI(three, time - 0.4f);

        // Both flags are passed as true; this call is the item's only effect on stats.
        Singleton<FoodController>.Instance.AddFood(HealthRegen, true, true);

        if(IngameTutorial.instance != null)
			IngameTutorial.ResetTutorial(IngameTutorialTypes.FOOD);

        StatsController.instance.ShowFoodAnim(true);
		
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
