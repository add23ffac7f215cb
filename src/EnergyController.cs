/*
 * Keeps the dog's energy as a fraction on a circular bar, scaled by the upgrader's maximum, and
 * stores it through DBController together with an unlimited-energy entitlement and a one-time
 * bonus flag. Awake restores these records, and LateUpdate works out each frame whether unlimited
 * energy is active, raising OnUnlimEnergyChange only when that changes. AddEnergy applies a change
 * only after a chain of guards that block changes during the tutorial and comics, and block drains
 * while loading, while a window is open or under unlimited energy. Save writes the bonus and
 * unlimited records only when they are flagged, but writes energy on every call.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;


public class EnergyController : Singleton<EnergyController>
{
    /// <summary>
    /// Assigns the singleton as soon as the object is constructed, so Instance already refers to it
    /// before Awake runs.
    /// </summary>
    public EnergyController()
    {
        Singleton<EnergyController>.Instance = this;
    }

    public static Action<bool> OnUnlimEnergyChange;
    private static float FULL_RES_TIME = 60 * 60;
    /// <summary>
    /// Regeneration rate: 15 units over FULL_RES_TIME (3600 s), which is 1/240 of a unit per
    /// second; GetSecondsForTimer uses it while sleeping.
    /// </summary>
    public static float RES_IN_SEC = 15 / FULL_RES_TIME;
    public float lostEnergyPerSecond = 0.01f;
    public float lostEnergyDigPerSecond = 1f;
    public float frequency = 2; //Раз в сколько убавляем 

    /// <summary>
    /// Read only when IsUnderBoundaryValue is called with false; the default path uses the fixed
    /// 0.01 threshold instead.
    /// </summary>
    public float _boundaryValue = 0.1f;
    public CircleBarBehaviour Bar;
    public UpgradeWindowPanel Upgrader;
    public SleepController sleepController;
    public DogBehaviour dogBehaviour;
    public SleepTimer timer;
    public DeathContoller deathController;
    DBParametrData data;
    DBParametrData unlimData;
    DBParametrData bonusData;
    /// <summary>
    /// Awake applies this amount once, capped at the maximum, and then resets it to zero.
    /// </summary>
    public float AddEnergyInNextTimerIteration;

    private const int ENERGY_U_KEY_ID = 2;

    /// <summary>
    /// Compares the bar's fraction from 0 to 1, not the absolute energy.
    /// </summary>
    public bool IsUnderBoundaryValue(bool checkB = true)
    {
        if (checkB)
        {
            return Bar.Value <= 0.01f;
        }
        else
        {
            return Bar.Value <= _boundaryValue;
        }
    }

    public bool IsSleepingMode()
    {
        return IsUnderBoundaryValue(true);
    }

    /// <summary>
    /// Absolute energy is the fraction times the current maximum; for example, a bar at 0.4 with a
    /// maximum of 50 gives 20.
    /// </summary>
    public float Value
    {
        get { return Bar.Value * Upgrader.GetMaxValue(); }
    }

    public float testEnergymodify = 1;

    void Awake()
    {
        if (Bar == null)
            throw new NullReferenceException("Bar");
        if (Upgrader == null)
            throw new NullReferenceException("Upgrader");

        // The upgrader must be loaded before SetEnergy runs, because every conversion between
        // absolute energy and bar fraction divides by its maximum.
        Upgrader.Load(ENERGY_U_KEY_ID);
        data = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_ENERGY_HP);
        bonusData = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_BONUS_IG);
        // A missing bonus record means the bonus is still available, so a new record marked
        // available is created and flagged so that the next Save writes it.
        if (bonusData == null)
        {
            bonusData = new DBParametrData(DBController.PARAMKEY_BONUS_IG);
            bonusData.BoolValue = true;
            bonusSave = true;
        }

        unlimData = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_UNLIM_ENERGY);
        // Copies the stored entitlement into the in-memory entry that LateUpdate reads.
        if (unlimData != null)
        {
            UnlimEnergyDataEntry.finishDate = unlimData.DateTimeValue;
            UnlimEnergyDataEntry.isMaxUnlimNow = unlimData.BoolValue;
        }
        // When no energy has been saved, the dog starts at full energy.
        if (data == null)
        {
            SetEnergy(Upgrader.GetMaxValue(), true);
            loaded = true;
            return;
        }

        var pasttime = UnbiasedTime.UtcNow() - data.DateTimeValue;
        float energy = data.FloatValue;
        SetEnergy(energy, true);

        if(AddEnergyInNextTimerIteration != 0)
        {
            AddEnergy(AddEnergyInNextTimerIteration, false);
            AddEnergyInNextTimerIteration = 0;
        }

        loaded = true;
    }

    /// <summary>
    /// Adds 100 times the maximum; since moreThenLimit is false, AddEnergy caps it, so the bar
    /// fills unless a guard blocks it. It then marks the bonus as used and wakes the dog.
    /// </summary>
    public void OnClicBonusButton()
    {
        AddEnergy(Upgrader.GetMaxValue() * 100f, false);
        OnAddBonus();
        Singleton<SleepController>.Instance.WakeUp();
    }

    /// <summary>
    /// Picks a per-tick change for the current state: RES_IN_SEC regeneration while sleeping, the
    /// dig drain, or the normal drain cut to 60% when energy, food or health is low. It returns the
    /// missing energy divided by the per-second change; for example, 5 missing units at 1/240 per
    /// second gives 1200 s. While draining, the sign of the result is negative.
    /// </summary>
    public float GetSecondsForTimer()
    {
        var lossPerTick = lostEnergyPerSecond / frequency;
        var changePerTick = sleepController.IsSleeping ?
            sleepController.IsSleepingHouse ?
                RES_IN_SEC / frequency :
                PlayerController.Instance.transform.position.y > 0.8f ?
                    RES_IN_SEC / frequency :
                    RES_IN_SEC / frequency :
            this.dogBehaviour.state == MovementState.Dig ? -lostEnergyDigPerSecond / frequency
            : EnergyController.Instance.IsUnderBoundaryValue(true)
                || FoodController.Instance.IsUnderBoundaryValue(true)
                || HealthController.Instance.IsUnderBoundaryValue()
                    ? -lossPerTick * 0.6f : -lossPerTick;

        return (Upgrader.GetMaxValue() - Value) / (changePerTick * frequency);
    }

    public bool loaded = false;

    /// <summary>
    /// Looks up records that may not be cached yet; if no unlimited record exists, it creates one
    /// and forces it to be written.
    /// </summary>
    public void Save()
    {
        if (data == null)
        {
            data = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_ENERGY_HP);
        }

        if (unlimData == null)
        {
            unlimData = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_UNLIM_ENERGY);
        }

        if (unlimData == null)
        {
            unlimData = new DBParametrData(DBController.PARAMKEY_UNLIM_ENERGY);
            UnlimEnergyDataEntry.needSave = true;
        }

        // Set by Awake when a new bonus record was created, or by OnAddBonus.
        if (bonusSave)
        {
            bonusSave = false;
            Singleton<DBController>.Instance.AddObject(bonusData);
        }

        if (UnlimEnergyDataEntry.needSave)
        {
            UnlimEnergyDataEntry.needSave = false;

            unlimData.BoolValue = UnlimEnergyDataEntry.isMaxUnlimNow;
            unlimData.DateTimeValue = UnlimEnergyDataEntry.finishDate;
            Singleton<DBController>.Instance.AddObject(unlimData);
        }

        // Energy is stored as an absolute amount with the current unbiased UTC time, so Load can
        // measure the time that has passed since.
        if (data == null)
        {
            data = new DBParametrData(DBController.PARAMKEY_ENERGY_HP);
            data.FloatValue = Value;
            data.DateTimeValue = UnbiasedTime.UtcNow();
            Singleton<DBController>.Instance.AddObject(data);
        }
        else
        {
            data.FloatValue = Value;
            data.DateTimeValue = UnbiasedTime.UtcNow();
            Singleton<DBController>.Instance.AddObject(data);
        }
        Upgrader.Save();
    }

    /// <summary>
    /// Takes absolute energy and converts it to a fraction; the bar glows while it is below 10%.
    /// </summary>
    public void SetEnergy(float value, bool instant)
    {
        this.Bar.SetValue(value / Upgrader.GetMaxValue(), instant);
        this.Bar.Glow(this.Bar.Value < 0.1f);
    }

    public static bool IsUnlimEnergyEnabled { get; private set; } = false;

    private bool unlimEnergyPreValue = false;

    void LateUpdate()
    {
        // Active while the MAX entitlement is held or the finish date is still in the future;
        // checking this every frame catches expiry without needing a save.
        IsUnlimEnergyEnabled = UnlimEnergyDataEntry.isMaxUnlimNow || UnlimEnergyDataEntry.finishDate > UnbiasedTime.UtcNow();

        // Fires only on a change; since unlimEnergyPreValue starts false, an entitlement that is
        // active at startup fires the event once.
        if (IsUnlimEnergyEnabled != unlimEnergyPreValue)
        {
            if (OnUnlimEnergyChange != null)
            {
                OnUnlimEnergyChange(IsUnlimEnergyEnabled);
            }
            unlimEnergyPreValue = IsUnlimEnergyEnabled;
        }
    }

    UnlimEnergyDataEntry UnlimEnergyDataEntry = new UnlimEnergyDataEntry();

    /// <summary>
    /// The guards run in order: the tutorial and active comics block every change, while unlimited
    /// energy, loading and open windows block only drains.
    /// </summary>
    public void AddEnergy(float value, bool moreThenLimit)
    {
        if (LevelController.ISTutorialStarted())
            return;

        if (value < 0 && IsUnlimEnergyEnabled)
            return;

        if (ComicsController.instance != null && ComicsController.IsComicsActive())
            return;

        if (LoadingScreen.IS_LOADING_NOW && value < 0)
            return;

        if (value < 0 && InterfaceController.instance.IsAnyWindowsOpened())
            return;

        float v = Value;
        float oldValue = v;
        float max = Upgrader.GetMaxValue();
        // Caps gains at the maximum unless moreThenLimit is set; for example, with v 45, max 50
        // and value 10, the value becomes 5.
        if (!moreThenLimit && v + value > Upgrader.GetMaxValue() && value > 0)
        {
            value = max - v;
        }

        v += value;

        // Starts the sleep tutorial when the result drops below 15% and the tutorial's key is
        // still 0.
        if ((v / Upgrader.GetMaxValue()) < 0.15f && (int)IngameTutorial.GetKey(IngameTutorialTypes.SLEEP) == 0)
        {
            IngameTutorial.StartTutorial(IngameTutorialTypes.SLEEP);
        }

        float fraction = v / max;
        // autoSave is passed to the bar when a drain leaves energy above zero but below 10%.
        bool autoSave = (fraction < 0.1f) && (v > 0) && (value < 0); //Значит это отнимание энергии во сне
        Bar.Glow(fraction < 0.1f && v > 0 && value < 0);

        // A result of zero or less pins the bar to zero at once, so negative energy is never
        // stored.
        if (v <= 0)
        {
            Bar.SetValue(0, true);
        }
        else
        {
            Bar.SetValue(v / max, false, autoSave);
        }

        // Value is read again from the updated bar; a blocked sleep starts only when energy is
        // empty, the screen is not being pressed and AutoEatController allows it.
        if (Value <= 0
            && !TouchBehaviour.Instance.IsPressed
            && Singleton<AutoEatController>.Instance.CanSlowSleep())
        {
            sleepController.StartBlockedSleep();
        }
        SlowDogController.instance.Check();
    }


    /// <summary>
    /// Ignores the state argument and always clears sleeping and hides the timer.
    /// </summary>
    public void OnStateChange(MovementState state)
    {
        sleepController.IsSleeping = false;
        timer.gameObject.SetActive(false);
    }

    void OnUpgradeEnergy()
    {
        SetEnergy(Upgrader.GetMaxValue(), true);
    }

    void OnEnable()
    {
        Upgrader.OnUpgrade += OnUpgradeEnergy;
    }

    /// <summary>
    /// Stops this object's coroutines and removes the upgrade handler that OnEnable added.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
        Upgrader.OnUpgrade -= OnUpgradeEnergy;
    }

    /// <summary>
    /// Adds one unit for every 60 seconds since the saved time, capped at the maximum; for example,
    /// a save of 10 followed by 30 minutes gives 40 with a maximum of 50. The change is animated.
    /// </summary>
    public void Load()
    {
        DBParametrData saveData = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_ENERGY_HP);
        if (saveData != null)
        {
            TimeSpan pasttime = UnbiasedTime.UtcNow() - saveData.DateTimeValue;
            float add = (float)pasttime.TotalSeconds / 60f;

            var newValue = Mathf.Min(Upgrader.GetMaxValue(), add + saveData.FloatValue);
            SetEnergy(newValue, false);
        }
    }

    public float GetHavenoEnergy()
    {
        return Upgrader.GetMaxValue() - Value;
    }

    public float GetPercentValue()
    {
        // Returns a percentage from 0 to 100, not a fraction.
        return Value / Upgrader.GetMaxValue() * 100;
    }

    /// <summary>
    /// If unlimited energy is already active, WEEK and MONTH extend the stored finish date;
    /// otherwise they count from now. MAX sets the flag whatever the date. In every case the change
    /// is flagged for Save and energy is refilled.
    /// </summary>
    public void OnBuyUnlimEnergy(UnlimEnergyType type)
    {
        if (IsUnlimEnergyEnabled)
        {
            switch (type)
            {
                case UnlimEnergyType.WEEK:
                    UnlimEnergyDataEntry.finishDate = UnlimEnergyDataEntry.finishDate.AddDays(7);
                    break;
                case UnlimEnergyType.MONTH:
                    UnlimEnergyDataEntry.finishDate = UnlimEnergyDataEntry.finishDate.AddMonths(1);
                    break;
                case UnlimEnergyType.MAX:
                    UnlimEnergyDataEntry.isMaxUnlimNow = true;
                    break;
            }

            UnlimEnergyDataEntry.needSave = true;
        }
        else
        {
            switch (type)
            {
                case UnlimEnergyType.WEEK:
                    UnlimEnergyDataEntry.finishDate = UnbiasedTime.UtcNow().AddDays(7);
                    break;
                case UnlimEnergyType.MONTH:
                    UnlimEnergyDataEntry.finishDate = UnbiasedTime.UtcNow().AddMonths(1);
                    break;
                case UnlimEnergyType.MAX:
                    UnlimEnergyDataEntry.isMaxUnlimNow = true;
                    break;
            }

            UnlimEnergyDataEntry.needSave = true;
        }

        SetEnergy(Upgrader.GetMaxValue(), false);
    }

    /// <summary>
    /// Same stacking rule as the typed overload, with an arbitrary number of days.
    /// </summary>
    public void OnBuyUnlimEnergy(int days)
    {
        if (IsUnlimEnergyEnabled)
        {
            UnlimEnergyDataEntry.finishDate = UnlimEnergyDataEntry.finishDate.AddDays(days);
            UnlimEnergyDataEntry.needSave = true;
        }
        else
        {
            UnlimEnergyDataEntry.finishDate = UnbiasedTime.UtcNow().AddDays(days);
            UnlimEnergyDataEntry.needSave = true;
        }

        SetEnergy(Upgrader.GetMaxValue(), false);
    }

    public bool CanShowUnlimEnergyButton()
    {
        return !IsUnlimEnergyEnabled && Value / Upgrader.GetMaxValue() < 0.25f;
    }

    public bool CanGetBonus()
    {
        // A null bonus record counts as available.
        return (bonusData == null || bonusData.BoolValue) && Value / Upgrader.GetMaxValue() < 0.25f;
    }

    bool bonusSave = false;
    /// <summary>
    /// The flag is persisted on the next Save through bonusSave.
    /// </summary>
    public void OnAddBonus()
    {
        bonusData.BoolValue = false;
        bonusSave = true;
    }

    /// <summary>
    /// Goes through AddEnergy, so the usual guards can block this drain.
    /// </summary>
    public void TestEnergyZero()
    {
        AddEnergy(-15, false);
    }

    /// <summary>
    /// Clears the entitlement in memory only; needSave is not set here.
    /// </summary>
    public void TestEnergyClearUnlim()
    {
        if (UnlimEnergyDataEntry != null)
        {
            UnlimEnergyDataEntry.isMaxUnlimNow = false;
            UnlimEnergyDataEntry.finishDate = DateTime.MinValue;
        }
    }
}
