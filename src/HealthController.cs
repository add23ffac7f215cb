/*
 * Tracks the dog's health as a fraction on a circular bar scaled by the upgrader's maximum, and
 * restores it in Awake. A coroutine started in Awake heals a percentage of the maximum each tick
 * while the dog is alive, at a rate chosen by where the dog is. AddHealth applies changes: it
 * ignores damage while sleeping, in sleeping mode or behind open windows, quarters damage during
 * the tutorial, and calls DeathContoller.Die once health reaches zero. Fall damage and fear-dig
 * damage come from tables indexed by depth.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HealthController : Singleton<HealthController>, Healthable
{
    /// <summary>
    /// Assigns the singleton at construction, so Instance is available before Awake.
    /// </summary>
    public HealthController()
    {
        Singleton<HealthController>.Instance = this;
    }

    public CircleBarBehaviour Bar;
    public UpgradeWindowPanel Upgrader;

    private const int HEALTH_U_KEY_ID = 4;

    /// <summary>
    /// The last entry doubles as the damage for a boost flight that is stopped.
    /// </summary>
    public int[] FallDamageForCells;
    public DamageAnimation damageAnimation; 

    /// <summary>
    /// One value for each 10 units of depth; deeper values use the last entry.
    /// </summary>
    public static float[] DAMAGE_FOR_FEARDIG = new float[]
    { 
        0, 9, 10, 13, 15, 19, 23, 28, 35
    };

    DBParametrData data;
    public float healthDecreaseFromSmallExplode = 100;
    public float healthDecreaseFromBigExplode = 200;
    public float healthDecreaseIfHungrey = 1;
    /// <summary>
    /// Percentages of maximum health per second; HealthTimer divides them by frequency to get
    /// per-tick amounts.
    /// </summary>
    public float hpPlusOnGround = 4,
        hpPlusUnderGround = 1,
        hpPlusInHouse = 8,
        frequency = 2; //Раз в сколько убавляем 

    public float _Value
    {
        get { return Bar.Value * Upgrader.GetMaxValue(); }
    }

    void Awake()
    {
        if (Bar == null)
            throw new NullReferenceException("Bar");
        if (Upgrader == null)
            throw new NullReferenceException("Upgrader");

        SaveController saveController = Singleton<SaveController>.Instance;
        // Must load before SetHealth, which divides by the upgrader's maximum.
        Upgrader.Load(HEALTH_U_KEY_ID);

        DBParametrData saveData = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_PLAYER_HP);
        if (saveData == null)
        {
            SetHealth(Upgrader.GetMaxValue(), true);
        }
        else
        {
            SetHealth(saveData.FloatValue, true);
        }

        StartCoroutine(HealthTimer());
    }

    /// <summary>
    /// The wait and the rates are computed once when the coroutine starts, so later changes to
    /// these fields or to frequency do not reach the running loop. With frequency 2 it waits 0.5 s
    /// and, on the surface, adds 2% of the maximum each tick. The house takes priority, then height
    /// above 0.8, then underground.
    /// </summary>
    IEnumerator HealthTimer()
    {
        float waitTime = 1 / frequency;
        var hpPlusOnGround = this.hpPlusOnGround / frequency;
        var hpPlusUnderGround = this.hpPlusUnderGround / frequency;
        var hpPlusInHouse = this.hpPlusInHouse / frequency;
        while (true)
        {
            yield return new WaitForSeconds(waitTime);
            if (DeathContoller.Instance.IsAlive)
            {
                if (Singleton<SleepController>.Instance.IsSleepingHouse)
                {
                    AddHealthPercent(hpPlusInHouse);
                }
                else if (PlayerController.Instance.transform.position.y > 0.8f)
                {
                    AddHealthPercent(hpPlusOnGround);
                }
                else
                {
                    AddHealthPercent(hpPlusUnderGround);
                }
            }
        }
    }

    /// <summary>
    /// Stores only the absolute amount, with no timestamp.
    /// </summary>
    public void Save()
    {
        if (data == null)
        {
            data = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_PLAYER_HP);
        }
        if (data == null)
        {
            data = new DBParametrData(DBController.PARAMKEY_PLAYER_HP);
            data.FloatValue = _Value;
            Singleton<DBController>.Instance.AddObject(data);
        }
        else
        {
            data.FloatValue = _Value;
            Singleton<DBController>.Instance.AddObject(data);
        }
        Upgrader.Save();
    }

    public void SetHealth(float value, bool instant)
    {
        Bar.SetValue(value / Upgrader.GetMaxValue(), instant);
        Bar.Glow(Bar.Value < 0.1f);
    }

    /// <summary>
    /// Converts a percentage of the maximum; for example, a maximum of 200 and a value of 2 adds 4.
    /// </summary>
    public void AddHealthPercent(float value)
    {
        AddHealth(Upgrader.GetMaxValue() / 100 * value);
    }

    /// <summary>
    /// Returns false only when damage is blocked; every applied change, including a fatal one,
    /// returns true.
    /// </summary>
    public bool AddHealth(float value, bool withAnim = true)
    {
        //Если спим и получаем поврежедния.
        if (value < 0
            && (
                Singleton<SleepController>.Instance.IsSleeping
                || EnergyController.Instance.IsSleepingMode()
                || InterfaceController.instance.IsAnyWindowsOpened())

            )
            return false;

        // Tutorial damage is quartered; for example, -20 becomes -5.
        if (LevelController.ISTutorialStarted() && value < 0)
        {
            value *= 0.25f;
        }

        float v = _Value;
        v += value;

        float max = Upgrader.GetMaxValue();

        var fraction = v / max;
        // autoSave is passed when the result stays above zero but falls below 10%.
        bool autoSave = (fraction < 0.1f) && (v > 0);

        // Any call that leaves health at zero or less sets the bar to zero and calls Die.
        if (v <= 0)
        {
            Bar.SetValue(0, false, autoSave);
            DeathContoller.Instance.Die();
        }
        else
        {
            Bar.SetValue(Mathf.Min(1f, v / max), false, autoSave);
        }

        Bar.Glow(Bar.Value < 0.1f);

        if (value < 0)
        {
            if ((Singleton<SleepController>.Instance != null && Singleton<SleepController>.Instance.IsSleeping)
                || (InterfaceController.instance != null && InterfaceController.instance.IsAnyWindowsOpened()))
                return true;
            // Damage shows the stat animation unless withAnim is false.
            if (withAnim)
                StatsController.instance.ShowDamageStatAnim();
        }

        if (SlowDogController.instance != null)
        {
            SlowDogController.instance.Check();
        }

        return true;
    }

    void OnUpgradeHealth()
    {
        SetHealth(Upgrader.GetMaxValue(), true);
    }

    void OnEnable()
    {
        Upgrader.OnUpgrade += OnUpgradeHealth;
    }

    void OnDisable()
    {
        Upgrader.OnUpgrade -= OnUpgradeHealth;
    }

    public void NewSave()
    {
        Save();
    }

    public void Load()
    {
    }

    public bool IsUnderBoundaryValue()
    {
        return Bar.Value <= 0.1f;
    }

    /// <summary>
    /// A flight at full boost hits the ceiling: it hurts as the highest fall does, unless a buff spares the dog.
    /// </summary>
    public void DamageForBoostFlyStop()
    {
        // The length check keeps an empty table from being indexed.
        if (FallDamageForCells.Length > 0 && Singleton<BuffController>.Instance.CanDamageByStopFly())
            AddHealth(-FallDamageForCells[FallDamageForCells.Length - 1]);
    }

    /// <summary>
    /// Uses the absolute depth divided by 10 and capped at the last index; for example, -35 gives
    /// index 3, which is 13, and 100 gives index 8, which is 35.
    /// </summary>
    public static float GetDamageForFearDig(int depth)
    {
        depth = Mathf.Abs(depth);
        return DAMAGE_FOR_FEARDIG[Mathf.Min(depth / 10, DAMAGE_FOR_FEARDIG.Length - 1)];
    }

    /// <summary>
    /// A call with a single argument resolves to this overload, because C# prefers a method that
    /// needs no default arguments; it forwards with the animation on.
    /// </summary>
    public void AddHealth(float value)
    {
        AddHealth(value, true);
    }
}
