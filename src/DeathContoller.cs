/*
 * Runs the dog's death and revival cycle. Die marks the death, FinishDie plays the death effects
 * and drops the bag, and a one-hour countdown then revives the dog unless the player revives at
 * once. An instant revive is free during the tutorial, before the free revive is used (respData is
 * null) or with under 5 minutes left. Otherwise it costs crystals taken from RevivePrice at the
 * paid-revive count and scaled by the time left. The death flag, revival time and death time
 * persist as three DB records; Load restores a death across restarts, and IsDeathStatic answers
 * the same question without an instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;

public class DeathContoller : Singleton<DeathContoller>
{
    /// <summary>
    /// With fewer than 300 seconds left, an instant revive costs nothing.
    /// </summary>
    public const int FREE_LEFT_SECONDS = 300;
    /// <summary>
    /// Length of the countdown in seconds after FinishDie.
    /// </summary>
    public const int RES_TIME = 3600;
    public Text TimeText;
    public Text respCost;
    public KennelSticker Button;
    public KennelSticker timerResp;
    public DogAnimator dogAnimator;
    /// <summary>
    /// Seconds until revival. The countdown decrements it, and the price is computed from it.
    /// </summary>
    private int leftTime;
    private int totalTime;
    private DateTime ResTime;
    private DateTime DeathTime;
    private DBParametrData respData;
    private bool _isAlive = true;
    public int[] RevivePrice;
    public int respCrystalPrice = 1;
    /// <summary>
    /// Localized label shown instead of a price; UpdateText refreshes it when the language changes.
    /// </summary>
    private string freeText = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Sticker6");
    /// <summary>
    /// Invoked each time IsAlive is set to false.
    /// </summary>
    public static Action onDeath; 
    public DeathContoller()
    {
        Singleton<DeathContoller>.Instance = this;
    }

    /// <summary>
    /// A null respData means the free revive has not been used yet.
    /// </summary>
    private bool RestIsFree()
    {
        return respData == null || LevelController.ISTutorialStarted(); 
    }

    [ExEvent.ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void InitByLocation(ApplicationEvents.OnLoad e)
    {
        respData = Singleton<DBController>.Instance.GetParamData(SaveController.CAN_RESP_FREE, 0);
        respCost.text = respCrystalPrice.ToString();
        Load();

        // Still dead after Load, so the top and bottom panels are hidden.
        if (!IsAlive)
        {
            InterfaceController.instance.TopPanelHide(true);
            InterfaceController.instance.DownPanelHide(true);
        }

        LanguageController.instance.languageManager.OnChangeLanguage += UpdateText; 
    }
    private void UpdateText(SmartLocalization.LanguageManager thislanguagemanager)
    {
        freeText = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Sticker6");
    }
    /// <summary>
    /// Any exception from unsubscribing, for example when LanguageController.instance is null, is
    /// ignored.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            LanguageController.instance.languageManager.OnChangeLanguage -= UpdateText;
        }
        catch (Exception)
        {
            
        }
    }

    /// <summary>
    /// On resume while dead, the remaining time is recomputed from ResTime and the unbiased clock.
    /// With a death at 12:00 and a resume at 12:40, left is 1200 and total is 3600. On pause while
    /// dead, a push is scheduled only if more than 900 seconds remain.
    /// </summary>
    void OnApplicationPause(bool pause)
    {

        if (!pause)
        {
            if (!IsAlive)
            {
                float totaltime = (float)(ResTime - DeathTime).TotalSeconds;
                float left = ((float)(ResTime - UnbiasedTime.UtcNow()).TotalSeconds);
                UpdateUIForce(Mathf.RoundToInt(left), Mathf.RoundToInt(totaltime));

                // A dog below y 0 is moved to the kennel and the death light is stopped.
                if (DogBehaviour.instance.transform.position.y < 0)
                {
                    Singleton<LightController>.Instance.StopDieLight();
                    DieToKennel();
                }

                // A countdown is already running, and starting another would tick twice per
                // second.
                if (waitCoroutine)
                {
                    return;
                }
                StopAllCoroutines();
                StartCoroutine(WaitCoroutine(Mathf.RoundToInt(left), Mathf.RoundToInt(totaltime), true));

            }
        }
        else
        {
        
            if (!IsAlive)
            {
                float totaltime = (float)(ResTime - UnbiasedTime.UtcNow()).TotalSeconds;

                if (totaltime > 900)
                {
                    PushNotifyController.instance.SendDeathPush((long)totaltime);
                }
            }
        }

    }
    /// <summary>
    /// Each assignment of false, including a repeated one from Die followed by FinishDie, resets
    /// waitCoroutine and notifies the tutorials, MultipleTrigger and onDeath listeners.
    /// </summary>
    public bool IsAlive
    {
        get { return _isAlive;}
        protected set
        {
            _isAlive = value;

            if (!value)
            {
                waitCoroutine = false;
                if (IngameTutorial.instance != null)
                {
                    IngameTutorial.instance.OnDeath();
                }

                if (Singleton<MultipleTrigger>.Instance.isShowed)
                {
                    Singleton<MultipleTrigger>.Instance.Hide();
                }

                if (onDeath != null)
                {
                    onDeath();
                }
                TutorialController.OnDeath();
            }
        }
    }

    /// <summary>
    /// The IntValue of the death record counts paid revives.
    /// </summary>
    private int GetCurrentCrystalReviveCount()
    {
        return isDeathData.IntValue;
    }

    /// <summary>
    /// The base price is RevivePrice at the paid count, or 4 once the count passes the array. It is
    /// scaled by the fraction of an hour left, rounded up and capped at 4. Example: base 3 with
    /// 1800 s left gives 1.5, which rounds up to 2.
    /// </summary>
    private int GetPrice(float time)
    {
        if (IsAlive)
        {
            return 0;
        }

        if (LevelController.ISTutorialStarted())
        {
            return 0;
        }

        float oldPrice = 0;
        if (isDeathData != null && (isDeathData.IntValue >= RevivePrice.Length))
        {
            oldPrice = 4;
        }
        else
        {
            oldPrice = RevivePrice[isDeathData == null ? 0 : isDeathData.IntValue];
        }

       
        float v = (float)(oldPrice * time) / 3600f;
        float val = Mathf.CeilToInt(v);

        if (val > 4)
        {
            return 4;
        }

        return val >= v ? (int)val : (int)val+1;
    }

    /// <summary>
    /// A second call while dead does nothing. ResTime is not set here; FinishDie sets it.
    /// </summary>
    public void Die()
    {
        if (!IsAlive)
        {
            return;
        }

        VegetableAutoSleepController.instance.RegisterAction(false);
        DogBehaviour.instance.StopDog(DogStopReason.Death, DogBehaviour.instance.InAir());
        IsAlive = false;
        DeathTime = UnbiasedTime.UtcNow();
        if (EnemiesController.Instance != null)
        {
            EnemiesController.Instance.OnDogDeath();
        }
     }

    /// <summary>
    /// Ends sleep if needed and closes the item panel. It then sets the revival time to now plus
    /// RES_TIME, starts the death light and drops the whole bag.
    /// </summary>
    public void FinishDie()
    {
        if (Singleton<SleepController>.Instance.IsSleeping)
        {
            Singleton<SleepController>.Instance.IsSleeping = false;
            Singleton<SleepController>.Instance.InvokeWakeUpEvent();
            InterfaceController.instance.TopPanelShow(false);
            InterfaceController.instance.DownPanelShow(false);
        }

        if (Singleton<AutoEatController>.Instance != null)
        {
            Singleton<AutoEatController>.Instance.OnDeath();    
        }
       

        dogAnimator.ShowAnimation(DogAnimations.Death);
        if (Singleton<InventoryItemsController>.Instance.itemPanelController.IsOpened())
        {
            Singleton<InventoryItemsController>.Instance.itemPanelController.Close(true);
        }

        Singleton<PlayerController>.Instance.Hide();
        SetDeathTime();
        IsAlive = false;
        Singleton<LightController>.Instance.StartDieLight();
        Singleton<BagController>.Instance.SpawnAllBag();
        SoundsController.instance.StopIdle();

        // An integer Range excludes its upper bound, so this is 0 or 1 with equal odds.
        var dieSoundVar = UnityEngine.Random.Range(0, 2);
        SoundsController.instance.PlaySound(dieSoundVar == 0 ? AudioTypes.DOG_WAIT_DEATH : AudioTypes.DOG_DEATH);

        InterfaceController.instance.SetActiveBackGroundElements(false,null);

    }

    void SetDeathTime()
    {
        DateTime respTime = UnbiasedTime.UtcNow().AddSeconds(RES_TIME);

        SetDeathTime(respTime, UnbiasedTime.UtcNow());
    }

    void SetDeathTime(DateTime res, DateTime death)
    {
        ResTime = res;
        DeathTime = death;
    }

    /// <summary>
    /// Uses the in-memory ResTime and DeathTime; a non-positive left makes the countdown revive
    /// immediately.
    /// </summary>
    public void StartDeathCoroutine()
    {
        float totaltime = (float)(ResTime - DeathTime).TotalSeconds;
        float left = ((float)(ResTime - UnbiasedTime.UtcNow()).TotalSeconds);
        StartCoroutine(WaitCoroutine(Mathf.RoundToInt(left), Mathf.RoundToInt(totaltime),false));
    }

    /// <summary>
    /// In an additive location the game moves to the next location and returns false. Otherwise the
    /// coroutines, including any countdown, are stopped and it returns true.
    /// </summary>
    public bool DieToKennel()
    {
        Singleton<PlayerController>.Instance.Die();

        if (LevelController.currentLevelData.IsAdditiveLocation)
        {
            Singleton<LightController>.Instance.StopAllCoroutines();
            StopAllCoroutines(); 
            Singleton<LevelController>.Instance.GoToNextLocation();
            return false;
        }
        else
        {
            StopAllCoroutines();    
        }

        return true;
    }

    public void RestoreButtonClick()
    {
        InstantRessurect();
    }
    public void Revive()
    {
        IsAlive = true;

        if (InterfaceController.instance != null)
        {
            InterfaceController.instance.SetActiveBackGroundElements(true, null);
        }


        if (DogBehaviour.instance != null)
        {
            DogBehaviour.instance.inputIgnore = false;
        }
        Singleton<MultipleTrigger>.Instance.Show();
        TutorialController.OnResp();
    }
    /// <summary>
    /// The price is taken from leftTime. The revive goes ahead if it is free, under 5 minutes or
    /// affordable. Crystals are charged and the paid count raised only when it is neither free nor
    /// under the threshold, so the next paid revive uses the next RevivePrice entry.
    /// </summary>
    public void InstantRessurect()
    {
        int price = GetPrice(leftTime);

        if (RestIsFree() || Singleton<CrystalController>.Instance.Crystals >= price 
            || leftTime < FREE_LEFT_SECONDS)
        {
            if (!RestIsFree() && leftTime >= FREE_LEFT_SECONDS)
            {
                if (isDeathData == null)
                {
                    isDeathData = new DBParametrData(SaveController.DEATH_IS_DEATH, 0);
                }
                
                CrystalController.Instance.AddCrystals(-price);
                isDeathData.IntValue++;
            }
            StopAllCoroutines();
            ResTime = UnbiasedTime.UtcNow();
            leftTime = 0;
            Revive();
            Button.Hide();
            Button.Hide();

            timerResp.Hide();
            Singleton<HealScreenController>.Instance.Hide(false);
            Singleton<PlayerController>.Instance.Spawn();
            
            DogBehaviour.instance.dogAnimator.ReinitCurrentAnimator();
            DogBehaviour.instance.dogAnimator.ShowIdle(DogBehaviour.instance.dogAnimator.FlippedNow());
            DogBehaviour.instance.dogAnimator.FixEars(DogAnimations.Idle);
            // Unlike the timed revive, an instant revive also refills energy to the upgrader's
            // maximum.
            Singleton<HealthController>.Instance.AddHealth(800);
            
            EnergyController.Instance.AddEnergy(EnergyController.Instance.Upgrader.GetMaxValue(), false);

            // Creating respData uses up the free revive; NewSave persists it.
            if (RestIsFree())
            {
                respData = new DBParametrData(SaveController.CAN_RESP_FREE, 0);
                respData.BoolValue = true;
            }
        }
        else if (Singleton<CrystalController>.Instance.Crystals < respCrystalPrice && !InterfaceController.instance.noGoldCloud.gameObject.activeSelf)
        {
            DonatPopup.Instance.ForceShow(DonatType.DONAT);
        }
        
    }

    private void UpdateUIForce(int left, int total)
    {
        // A negative left is clamped to 0, and a total of 0 falls back to left.
        leftTime = left > 0 ? left : 0;
        totalTime = total == 0 ? left : total;
        UpdateUI();
    }

    public void Blink()
    {
        if (Button.animation.isPlaying)
        {
            return;
        }
        
        Button.animation.Play("RespButtonBlink");
    }
    /// <summary>
    /// Splits leftTime into hours, minutes and seconds and omits a leading zero unit. Example: 3725
    /// s gives hours 1, min 2 and sec 5, shown as "1:02:05"; 125 s shows as "02:05".
    /// </summary>
    void UpdateUI()
    {
        TimeSpan t = new TimeSpan(0, 0, leftTime);
        float seconds = (float)t.TotalSeconds;

        if (seconds < 0)
        {
            seconds = 0;
        }

        int min = (int)seconds / 60;

        if (min != 0)
        {
            seconds = seconds % 60;
        }

        int hours = min / 60;

        if (hours != 0)
        {
            min = min % 60;
        }

        string sec = seconds.ToString();
        string minute = min.ToString();



        if (sec.Length < 2)
        {
            sec = "0" + sec;
        }

        if (minute.Length < 2)
        {
            minute = "0" + min;
        }

        // A price is shown only above 300 s when the revive is not free; otherwise the free label
        // is shown.
        if (leftTime > FREE_LEFT_SECONDS && !RestIsFree())
        {
            respCost.text = GetPrice(leftTime).ToString();
        }
        else
        {
            respCost.text = freeText;
        }

        TimeText.text = (hours != 0 ? hours + ":" : string.Empty) + (min != 0 ? minute + ":" : string.Empty) + sec;
    }
    /// <summary>
    /// True while WaitCoroutine runs; IsAlive set to false also clears it.
    /// </summary>
    bool waitCoroutine;
    /// <summary>
    /// Shows the timer UI when the button is hidden and ticks once per scaled second. At zero it
    /// revives, respawns and adds 800 health.
    /// </summary>
    IEnumerator WaitCoroutine(int left, int total, bool force)
    {
        waitCoroutine = true;
        bool buttonIsEnable = Button.gameObject.activeInHierarchy;
        if (!buttonIsEnable)
        {
            timerResp.Show();
            Button.Show();
            Singleton<HealScreenController>.Instance.Show(force);
        }

        leftTime = left > 0 ? left : 0;
        totalTime = total == 0 ? left : total;
        UpdateUI();
        while (leftTime > 0)
        {
            yield return new WaitForSeconds(1);
            leftTime--;
            UpdateUI();
        }

        Revive();
        Button.Hide();
        timerResp.Hide();
        Singleton<HealScreenController>.Instance.Hide(false);
        Singleton<PlayerController>.Instance.Spawn();

        if (DogBehaviour.instance != null)
        {
            DogBehaviour.instance.dogAnimator.FixEars(DogAnimations.Idle);    
        }

        if (Singleton<HealthController>.Instance != null)
        {
            Singleton<HealthController>.Instance.AddHealth(800);    
        }
       
        waitCoroutine = false;
    }



    /// <summary>
    /// Persists respData if it exists, then fetches or creates the three death records.
    /// </summary>
    public void NewSave()
    {
        if (respData != null)
        {
            Singleton<DBController>.Instance.AddObject(respData);
        }

        if (resData == null)
        {
            resData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_RES_TIME, 0);
        }

        if (resData == null)
        {
            resData = new DBParametrData(SaveController.DEATH_RES_TIME, 0);
        }

        if (isDeathData == null)
        {
            isDeathData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_IS_DEATH, 0);
        }

        if (isDeathData == null)
        {
            isDeathData = new DBParametrData(SaveController.DEATH_IS_DEATH, 0);
        }

        if (deathTimeData == null)
        {
            deathTimeData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_DEATHTIME, 0);
        }

        if (deathTimeData == null)
        {
            deathTimeData = new DBParametrData(SaveController.DEATH_DEATHTIME, 0);
        }

        // Holds only when the dog is alive and the stored flag already says alive, so nothing is
        // rewritten.
        if (isDeathData.BoolValue == !IsAlive && IsAlive)
        {
            return;
        }

        isDeathData.BoolValue = !IsAlive;
        Singleton<DBController>.Instance.AddObject(isDeathData);

        // The times are stored only for a dead dog.
        if (IsAlive)
        {
            return;
        }

        resData.DateTimeValue = ResTime;
        deathTimeData.DateTimeValue = DeathTime;
        Singleton<DBController>.Instance.AddObject(resData);
        Singleton<DBController>.Instance.AddObject(deathTimeData);
    }

    private DBParametrData resData;
    private DBParametrData isDeathData;
    private DBParametrData deathTimeData;
    public void Load()
    {
        resData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_RES_TIME, 0);
        isDeathData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_IS_DEATH, 0);
        deathTimeData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_DEATHTIME, 0);
        

        // With no stored flag nothing has been saved yet, so the dog stays alive.
        if (isDeathData == null)
        {
            isDeathData = new DBParametrData(SaveController.DEATH_IS_DEATH, 0);
            return;
        }

        bool oldAlive = IsAlive;
        IsAlive = !isDeathData.BoolValue;

        DateTime timeRes = resData.DateTimeValue;
        DateTime timeDeath = deathTimeData.DateTimeValue;

       

        // If the stored revival time is still ahead, the stored times are restored and the
        // countdown resumes from them.
        if (timeRes > UnbiasedTime.UtcNow() && !IsAlive)
        {
            SetDeathTime(timeRes, timeDeath);
            DieToKennel();
            StartDeathCoroutine();
        }
        else if (isDeathData.BoolValue && oldAlive)
        {
            DieToKennel();
            StartDeathCoroutine();
        }else
        {
            IsAlive = true;
        }
    }

    /// <summary>
    /// Returns true only when the stored flag says dead and the stored revival time is still ahead.
    /// </summary>
    public static bool IsDeathStatic()
    {
        DBParametrData resData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_RES_TIME, 0);
        DBParametrData isDeathData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_IS_DEATH, 0);
        DBParametrData deathTimeData = Singleton<DBController>.Instance.GetParamData(SaveController.DEATH_DEATHTIME, 0);


        if (isDeathData == null)
        {
            return false;
        }

        bool IsAlive = !isDeathData.BoolValue;

        DateTime timeRes = resData.DateTimeValue;

        if (timeRes > UnbiasedTime.UtcNow() && !IsAlive)
        {
            return true;
        }
        return false;
    }
}
