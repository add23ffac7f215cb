/*
 * Shop or roll reward that gives the player balls through the roll controller instead of putting
 * itself in the inventory. A purchase that hits a full bag drops a ball item at the dog's
 * position. A roll reward calls OnGetBall once per unit and plays the find sound once.
 */
using System;
using UnityEngine;

public class BallAsGood : AbstractItem, IBuyAble
{
	public Sprite sprite;

	public override Sprite GetIcon()
	{
		return sprite;
	}

	public override bool ClickFromPanel()
	{
		return false;
	}

	public System.Guid ItemGUID
	{
		get { return GuidForObject.ItemGUID; }
	}

	public string ItemGUIDString
	{
		get;
		private set;
	}

    public void OnBuy(bool b)
    {
        try
        {
            RollController.instance.OnGetBall();
        }
        catch (NotEnoughEmptySlotsException)
        {
            Vector3 v = DogBehaviour.instance.rigidbody2D.position;
            Singleton<ItemsController>.Instance.SpawnFreeUseableItems(ItemGUID.ToString(), v.x, v.y);
        }
    }

    /// <summary>
    /// Unlike OnBuy, this loop does not catch a full-bag exception, so it reaches the caller and
    /// stops the remaining units.
    /// </summary>
    public override void OnGetByRoll(int count, bool sound, Vector2? notNeedParam)
    {
        for (int i = 0; i < count; i++ )
            RollController.instance.OnGetBall();

        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
    }

    public override void FinishBuy(bool withEvent)
    {
        RollController.instance.OnGetBall();
    }
}
