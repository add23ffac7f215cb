/*
 * Gold pack: buying it, finishing a purchase or rolling it adds gold through the money controller,
 * and GetIcon(int) picks a sprite by amount.
 */
using System;
using UnityEngine;

public class GoldAsGoods : AbstractItem, IBuyAble
{
    public int money;
	public Sprite sprite;

    public Sprite spriteUnder600;
    public Sprite spriteAfter700;
    public Sprite spriteAfter1000;

	public override Sprite GetIcon()
	{
		return sprite;
	}

    /// <summary>
    /// Three tiers: below 600, above 1000, and 600 to 1000 inclusive, which uses spriteAfter700.
    /// </summary>
    public Sprite GetIcon(int count)
    {
        if(count< 600)
        {
            return spriteUnder600;
        }
        if (count > 1000)
        {
            return spriteAfter1000;
        }
        return spriteAfter700;
    }

	public override bool ClickFromPanel()
	{
		return false;
	}

	public System.Guid ItemGUID
	{
		get;
		private set;
	}

	public string ItemGUIDString
	{
		get;
		private set;
	}

    public void OnBuy(bool b)
    {
        Singleton<MoneyController>.Instance.AddMoney(money);
    }

    public override void OnGetByRoll(int count, bool sound, Vector2? noNeedParam)
    {
        // On a roll, count is the gold amount itself.
        Singleton<MoneyController>.Instance.AddMoney(count);
    }

    public override void FinishBuy(bool withEvent)
    {
        Singleton<MoneyController>.Instance.AddMoney(money);
    }
}
