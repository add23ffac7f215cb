/*
 * Keeps a running total, per buff type, of the values of all worn items, and updates it from
 * WearController's OnWearChange while the component is enabled. A change into Used adds the item's
 * BuffEntry value, a change out of Used subtracts it, and each change is announced through
 * onChangeBuff. Getters turn the totals into percentage multipliers, flags or raw amounts.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BuffController : Singleton<BuffController>
{
    public static BuffController instance { get { return Instance; } }
    public static Action<BuffType> onChangeBuff;
    /// <summary>
    /// A type stays in the map after its items come off and holds 0 there, which the getters treat
    /// the same as an absent type.
    /// </summary>
    private Dictionary<BuffType, float> wearBuffs = new Dictionary<BuffType, float>();

    void Awake()
    {
        Singleton<BuffController>.Instance = this;
    }

    /// <summary>
    /// WearController must already exist here, and loaded worn items add their buffs only if this
    /// subscription is in place when WearController.Load runs.
    /// </summary>
    void OnEnable()
    {
        Singleton<WearController>.Instance.OnWearChange += InstanceOnOnWearChange;
    }

    /// <summary>
    /// Only changes that cross Used matter; a change such as Sold to NotSold leaves the totals
    /// alone.
    /// </summary>
    private void InstanceOnOnWearChange(string guid, WearState oldState, WearState newState)
    {
        if (oldState != WearState.Used && newState == WearState.Used)
        {
            OnPutonWear(guid);
        }
        else if (oldState == WearState.Used && newState != WearState.Used)
        {
            OnPutoffWear(guid);
        }
    }

    private void OnPutonWear(string guid)
    {
        var wear = Singleton<WearController>.Instance.GetWearBehaviour(guid );
        var buff = wear.buff;
        if (buff.buff == BuffType.NONE)
        {
            return;
        }
        if (!wearBuffs.ContainsKey(buff.buff))
        {
            wearBuffs.Add(buff.buff, 0);
        }
        wearBuffs[buff.buff] += buff.value;
        if (onChangeBuff != null)
        {
            onChangeBuff(buff.buff);
        }
        // Scanning turns on only when the total reaches exactly 1.
        if (buff.buff == BuffType.SCAN_BALLS && wearBuffs[buff.buff] == 1)
            Singleton<ItemsController>.Instance.SetBallsActive(true);
        if (buff.buff == BuffType.SCAN_CRYSTALS && wearBuffs[buff.buff] == 1)
            Singleton<ItemsController>.Instance.SetCrystalsActive(true);
    }

    public  bool CanShowBalls()
    {
        if (!wearBuffs.ContainsKey(BuffType.SCAN_BALLS))
        {
            return false;
        }
        return wearBuffs[BuffType.SCAN_BALLS] >= 1;
    }
    public  bool CanShowCrystals()
    {
        if (!wearBuffs.ContainsKey(BuffType.SCAN_CRYSTALS))
        {
            return false;
        }
        return wearBuffs[BuffType.SCAN_CRYSTALS] >= 1;
    }

    private void OnPutoffWear(string guid)
    {
        var wear = Singleton<WearController>.Instance.GetWearBehaviour(guid);
        var buff = wear.buff;
        if (buff.buff == BuffType.NONE)
            return;
        // A type that was never added has nothing to subtract, so the method stops before raising
        // onChangeBuff.
        if (!wearBuffs.ContainsKey(buff.buff))
        {
            return;
        }
        if (!wearBuffs.ContainsKey(buff.buff)) {
            wearBuffs.Add(buff.buff, 0);
        }
        wearBuffs[buff.buff] -= buff.value;
        if (onChangeBuff != null)
            onChangeBuff(buff.buff);
        // Scanning turns off when the total drops back to 0.
        if (buff.buff == BuffType.SCAN_BALLS && wearBuffs[buff.buff] == 0)
            Singleton<ItemsController>.Instance.SetBallsActive(false);
        if (buff.buff == BuffType.SCAN_CRYSTALS && wearBuffs[buff.buff] == 0)
            Singleton<ItemsController>.Instance.SetCrystalsActive(false);
    }

    void OnDisable()
    {
        Singleton<WearController>.Instance.OnWearChange -= InstanceOnOnWearChange;
    }


    /// <summary>
    /// Percentage bonus as a multiplier: a LIGHT total of 20 gives (100 + 20) * 0.01 = 1.2, and
    /// with no light buff the result is 1.
    /// </summary>
    public float GetDogLightModify()
    {
        if (!wearBuffs.ContainsKey(BuffType.LIGHT))
        {
            return 1;
        }
        return (100 + wearBuffs[BuffType.LIGHT])*0.01f;
    }

    public float GetDogFoodDegrees()
    {
        if (!wearBuffs.ContainsKey(BuffType.FOOD_DEG))
        {
            return 1;
        }
        // Reducing buffs subtract: a FOOD_DEG total of 25 gives (100 - 25) * 0.01 = 0.75.
        return (100 - wearBuffs[BuffType.FOOD_DEG]) * 0.01f;
    }

    public float GetDogSpeed()
    {
        if (!wearBuffs.ContainsKey(BuffType.RUN_SPEED))
        {
            return 1;
        }
        return (100 + wearBuffs[BuffType.RUN_SPEED])*0.01f;
    }

    /// <summary>
    /// Damage stays possible until the immunity total is above 0.
    /// </summary>
    public bool CanDamageByStopFly()
    {
        if (!wearBuffs.ContainsKey(BuffType.FLY_IMMORTALITY))
        {
            return true;
        }
        return wearBuffs[BuffType.FLY_IMMORTALITY] <= 0;
    }
	public bool CanDamageByStoneAndTnt()
    {
        if (!wearBuffs.ContainsKey(BuffType.TNT_AND_STONE_IMMORTALITY))
        {
            return true;
        }
        return wearBuffs[BuffType.TNT_AND_STONE_IMMORTALITY] <= 0;
    }

    public float GetSellItemGoldModify()
    {
        if (!wearBuffs.ContainsKey(BuffType.MORE_GOLD_FOR_ITEM_CELL))
        {
            return 1;
        }
        return (100 + wearBuffs[BuffType.MORE_GOLD_FOR_ITEM_CELL])*0.01f;
    }

    public bool CanFrightenBlueEnemy()
    {
        return wearBuffs.ContainsKey(BuffType.SCARE_ENEMY) && wearBuffs[BuffType.SCARE_ENEMY] > 0;
    }
    /// <summary>
    /// Flat extra capacity, truncated by the int cast: a total of 2.7 gives 2.
    /// </summary>
    public int GetBagMaxMofidy()
    {
        if (!wearBuffs.ContainsKey(BuffType.BAG_MAX))
        {
            return 0;
        }
        return (int)wearBuffs[BuffType.BAG_MAX];
    }

    public float GetTNTPriceModify()
    {
        if (!wearBuffs.ContainsKey(BuffType.TNT_PRICE))
        {
            return 1;
        }
        return (100 - wearBuffs[BuffType.TNT_PRICE])*0.01f;
    }

    public bool CanPlayOn5MinuteMore()
    {
        return wearBuffs.ContainsKey(BuffType.ENERGY_DEG) && wearBuffs[BuffType.ENERGY_DEG] > 0;
    }

    /// <summary>
    /// Returns the raw total rather than a multiplier, and 0 when the type is absent.
    /// </summary>
    public float GetEnergyDegreeModify()
    {
        if (!wearBuffs.ContainsKey(BuffType.ENERGY_DEG))
        {
            return 0;
        }
        return wearBuffs[BuffType.ENERGY_DEG];
    }
}
