/*
 * Holds the crystal currency, writes it to every bound label and saves it. It also rations
 * rewarded ads: up to 3 views per batch, with an 8-hour timer started at the first view of a
 * batch, after which the count refills to 3. Awake restores the balance (6 if nothing is saved)
 * and the ad state. Save writes the balance only when it changed and the ad state only when
 * saveData is set. AddCrystals changes the value at once while a coroutine animates the labels and
 * raises CrystalCoroutineChanged with intermediate values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CrystalController : Singleton<CrystalController>, ICurrencyController
{
    [Serializable]
    class SerializedCrystals
    {
        [SerializeField]
        public int Crystals;
        public const string NAME = "SerializedCrystals";

    }
   
    private DBParametrData data;
    public const int MAX_AD_COUNT = 3;
    public const int TIME_AD = 28800;//8 ЧАСОВ
    public const int CRYSTALS_FOR_AD = 1;

    public List<Text> CrystalText;
    public int Crystals;
    public Sprite Icon;
    public Transform FlyCrystalTarget;
    /// <summary>
    /// Starting balance used when no saved record exists.
    /// </summary>
    private int _crystalDefault = 6;

    /// <summary>
    /// Ad views left; MAX_AD_COUNT means the batch is full.
    /// </summary>
    private int adAvailableCount = 0;
    private DateTime currentADTimerStartTime;

    private DBParametrData adData;
    /// <summary>
    /// Dirty flag for the ad record only; the crystal count is compared to the stored value
    /// instead.
    /// </summary>
    private bool saveData = false;
    private Coroutine countCoroutine;

    public event EventHandler<CrystalChangedArgs> CrystalCoroutineChanged;

    private void WriteValue(string value)
    {
        CrystalText.ForEach(t=>t.text = (value));

    }

    void Start()
    {
        WriteValue(Crystals.ToString());
       
    }

    private int DefaultValue
    {
        get
        {
            return _crystalDefault;
        }
    }

    public CrystalController()
    {
        Singleton<CrystalController>.Instance = this;
    }

    public void Awake()
    {
        data = Singleton<DBController>.Instance.GetParamData(SaveController.CRYSTALS_COUNT, 0);
        adData = Singleton<DBController>.Instance.GetParamData(SaveController.AD_TIMER_IN_DONAT_WINDOW, 0);
        if (data != null)
        {
            SetCrystals(data.IntValue);
        }else
        {
            SetCrystals(DefaultValue);
        }

        if (adData != null)
        {
            adAvailableCount = adData.IntValue;

            if (adAvailableCount < MAX_AD_COUNT)
            {
                currentADTimerStartTime = adData.DateTimeValue;

                // Remaining time exceeds TIME_AD only when the stored start lies after now, and in
                // that case the views are refilled at once. Otherwise the remaining time is
                // awaited; if it has already elapsed, the coroutine refills on its first check.
                if ((currentADTimerStartTime.AddSeconds(TIME_AD) - UnbiasedTime.UtcNow()).TotalSeconds > TIME_AD)
                {
                    saveData = true;
                    adAvailableCount = MAX_AD_COUNT;
                }
                else
                {
                    StartCoroutine(WaitADCoroutine((int)(currentADTimerStartTime.AddSeconds(TIME_AD) - UnbiasedTime.UtcNow()).TotalSeconds));
                }
            }
        }
        else
        {
            adAvailableCount = MAX_AD_COUNT;
        }
    }


    /// <summary>
    /// Reuses the existing record if one is found and creates one only as a last resort.
    /// </summary>
    public void Save()
    {
        if (data == null)
        {
            data = Singleton<DBController>.Instance.GetParamData(SaveController.CRYSTALS_COUNT, 0);
        }

        if (data == null)
        {
            data = new DBParametrData(SaveController.CRYSTALS_COUNT, 0);
        }

        if (data.IntValue != Crystals)
        {
            data.IntValue = Crystals;
            Singleton<DBController>.Instance.AddObject(data);
        }

        if (saveData)
        {
            if (adData == null)
            {
                adData = new DBParametrData(SaveController.AD_TIMER_IN_DONAT_WINDOW, 0);
            }

            // BoolValue is true while a refill timer is pending.
            adData.BoolValue = adAvailableCount < MAX_AD_COUNT;
            adData.DateTimeValue = currentADTimerStartTime;
            adData.IntValue = adAvailableCount;
            Singleton<DBController>.Instance.AddObject(adData);
        }
    
    }

    public void SetCrystals(int value)
    {
        Crystals = value;
        WriteValue(Crystals.ToString());
    }

    /// <summary>
    /// The previous label animation is stopped so two counters do not overwrite each other.
    /// Crystals is updated immediately: adding 3 to 5 makes Crystals 8 at once, while the labels
    /// count up from 5 to 8.
    /// </summary>
    public void AddCrystals(int value)
    {
       
        if (countCoroutine != null)
            StopCoroutine(countCoroutine);
        int ncrystals = Crystals + value;
        countCoroutine = StartCoroutine(
            CurrencyControllerEnumerator.Coroutine(Crystals, ncrystals, s => WriteValue(s), m => RaiseEvent(CrystalCoroutineChanged, m.ToString()))
            );

        Crystals = ncrystals;
    }

    private void RaiseEvent(EventHandler<CrystalChangedArgs> handler, string value)
    {
        if (handler != null)
        {
            handler(this,new CrystalChangedArgs(){Value = value});
        }
    }

    public class CrystalChangedArgs : EventArgs
    {
        public string Value;
    }

    [Obsolete]
    public void AddCrystal(ItemBehaviour item)
    {
            item.PickupAsCrystal(item.transform.position, transform.position, this);
    }

    public bool CanBuy(int value)
    {
        return Crystals >= value;
    }

    /// <summary>
    /// An unaffordable purchase changes nothing: with 4 crystals, Buy(5) leaves 4.
    /// </summary>
    public void Buy(int value)
    {
        if (CanBuy(value))
        {
            AddCrystals(-value);
        }
    }


    public void Load()
    {
    }

    public bool CanShowDonatAD()
    {
        return adAvailableCount > 0;
    }

    /// <summary>
    /// All coroutines are stopped before AddCrystals starts its animation, so the new animation is
    /// not killed. The timer start is set only when the count drops from 3 to 2. Views at hour 0
    /// and hour 2 therefore still refill at hour 8.
    /// </summary>
    public void OnShowAD()
    {
        adAvailableCount--;
        StopAllCoroutines();

        AddCrystals(CRYSTALS_FOR_AD);

        if (adAvailableCount == MAX_AD_COUNT - 1)
        {
            currentADTimerStartTime = UnbiasedTime.UtcNow();
        }

        StartCoroutine(WaitADCoroutine(TIME_AD));

        saveData = true;
    }

    /// <summary>
    /// Polls once per real-time second, unaffected by timeScale, until under a second remains. It
    /// then refills the views and refreshes the donation popup's ad slot if the popup is open.
    /// </summary>
    IEnumerator WaitADCoroutine(int sec)
    {
        while (GetCurrentADTimerSeconds().TotalSeconds >= 1)
        {
            yield return new WaitForSecondsRealtime(1f);
        }

        adAvailableCount = MAX_AD_COUNT;
        saveData = true;

        if (Singleton<DonatPopup>.Instance != null && Singleton<DonatPopup>.Instance.gameObject.activeInHierarchy)
        {
            Singleton<DonatPopup>.Instance.InitADSlot();
        }
    }
    public TimeSpan GetCurrentADTimerSeconds()
    {
        return currentADTimerStartTime.AddSeconds(TIME_AD) - UnbiasedTime.UtcNow();
    }
}
