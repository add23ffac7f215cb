/*
 * Store item for a scroll that grants crystals, energy days, wear or a pair of these, together
 * with a buff and an icon. Buying it passes storeID to the billing controller instead of granting
 * anything directly, and ClickFromPanel reports false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ActionScrollBehaviour : AbstractItem, IBuyAble
{

    #region VARS

	public ActionScrollTypes type;

    [SerializeField]
    private int crystalsCountMin;

    [SerializeField]
    private int crystalsCountMax;

    [SerializeField]
    private int crystalsCount;

    /// <summary>
    /// A nonzero crystalsCount is returned unchanged. At zero, each read draws a fresh random
    /// amount, so two reads can differ. Unity's int Random.Range excludes its upper bound: with min
    /// 50 and max 200, a coin flip picks either 50..100 or 105..199, so 101..104 never appear.
    /// Otherwise the draw is min..max-1.
    /// </summary>
    public int crystalsCountSize
    {
        get
        {
            if (crystalsCount == 0)
            {
                if(crystalsCountMin < 100 && crystalsCountMax > 104)
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                        return UnityEngine.Random.Range(crystalsCountMin, 101);
                    else                   
                        return UnityEngine.Random.Range(105, crystalsCountMax);
                }
                else                
                    return UnityEngine.Random.Range(crystalsCountMin, crystalsCountMax);                
            }
            else
                return crystalsCount;
        }
    }

    public int energyDays;
    public int layer;

    public BuffType buff;

    public Sprite icon;

    #endregion

    #region PUBLIC_FUNCTIONS

    public override Sprite GetIcon()
	{
		return icon;
	}

	public override bool ClickFromPanel()
	{
		return false;
	}

    public void OnBuy(bool b = true)
    {
        BillingController.instance.BuyItem(storeID);
    }

    #endregion

    /// <summary>
    /// Values combine by bitwise OR; the three combined members are the pairs of the single flags.
    /// </summary>
    [Flags]
    public enum ActionScrollTypes : int
    {
        CRYSTALS = 1,
        ENERGY = 2,
        WEAR = 4,
        CRYSTALS_ENERGY = CRYSTALS | ENERGY,
        CRYSTALS_WEAR = CRYSTALS | WEAR,
        ENERGY_WEAR = ENERGY | WEAR
    }
}
