/*
 * Crystal pack sold in the shop or won on a roll. A pack not priced in real currency, or with no
 * storeID, adds its crystals at once. A real-money pack starts a payment through the billing SDK
 * instead. FinishBuy credits the crystals, shows the award screen and reports a purchase event
 * with the amount.
 */
using System;
using System.Collections;
using UnityEngine;
using com.dataeye.apptutti.supersdk;

public class CrystalsAsGoods : AbstractItem, IBuyAble
{

	public int money;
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
		LogOutputHandler.instance.HandleLog("buy crystals as goods ", string.Empty, LogType.Error);
		if (GetBuyAbleParams().Currency != BuyAbleItem.CurrencyType.Real || string.IsNullOrEmpty(storeID))
		{
			Singleton<CrystalController>.Instance.AddCrystals(money);
		}
		else
		{
			try
			{
				// A failure from the payment call is only logged, and no crystals are added.
				Singleton<TuttiApi>.Instance.PayBilling(storeID);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}
	}

    public override void OnGetByRoll(int count, bool sound, Vector2? notNeedParam)
    {
        // On a roll, count itself is the crystal amount, not a number of packs.
        Singleton<CrystalController>.Instance.AddCrystals(count);

        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
    }

    public override void FinishBuy(bool withEvent)
    {
		Hashtable eventdata=new Hashtable();
		eventdata.Add("Crystals",money);
		Singleton<CrystalController>.Instance.AddCrystals(money);
		InterfaceController.instance.awardScreen.Show(Singleton<DonatPopup>.Instance.crystalSprite,money);
		GameCenterController.ReportEvent("BUY_CRYSTALS",eventdata);
    }
}
