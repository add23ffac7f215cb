/*
 * Sleep lives in two flags, isSleeping and isSleepingHouse. The IsSleeping setter is the one place
 * that redraws the view, while FallAsleep and WakeUp handle the dog, the HUD and the events around
 * it. Restoring a saved sleep needs two handlers in order: OnLoad reads the three records and sets
 * the flags directly, then OnFinishLoad clears them and enters FallAsleep with immediate set. Time
 * away, after loading or after a pause, becomes energy as seconds times RES_IN_SEC added to the
 * energy controller's next timer iteration. Save writes the sleep record on every call, the house
 * record only when it changes or its OID is -1, and the ad time only after a finished ad.
 */
using System;
using ExEvent;
using UnityEngine;

/// <summary>
/// The dog's sleep. Two kinds: a "blocked" sleep where the dog stands (forced at no energy, by
/// idling at home, or when the app is paused) and the house sleep from the kennel sticker, where
/// the dog is hidden in the kennel. StartBlockedSleep first has DogBehaviour stop the dog, which
/// calls FinishBlockedSleep once it stands still. Sleeping hides the HUD panels and the kennel
/// stickers, shows the Zzz, the sleep timer and the energy buttons and plays the sleep sound; the
/// energy comes back through ParamsDecreaser. WakeUp (a drag, an energy item or purchase, an ad)
/// undoes it and raises OnWakeUpStatic. The sleep state is saved, and time spent asleep with the
/// game closed or paused is given back as energy. A rewarded ad refills the energy, once every
/// adCooldownSeconds.
/// </summary>
public class SleepController : Singleton<SleepController>
{
    public static event Action OnSleep;
    public static event Action OnWakeUpStatic;

    public GameObject sleepGO;
    public GameObject houseSleepGO;
    public SleepEnergyBuyButton[] energyButtons;
    /// <summary>
    /// Measured on UnbiasedTime from the last finished ad; with 3600, an ad finished at time t lets
    /// CanShowVideo pass again from t + 3600 s.
    /// </summary>
    public float adCooldownSeconds = 3600f;

    private bool isSleeping;
    private bool isSleepingHouse;
    /// <summary>
    /// MinValue means no ad yet, so the subtraction in CanShowVideo gives a huge span and the
    /// cooldown passes at once.
    /// </summary>
    private DateTime lastAdTime = DateTime.MinValue;
    /// <summary>
    /// MinValue marks that no pause is recorded, so a resume without an earlier pause gives no
    /// energy.
    /// </summary>
    private DateTime pausedAt = DateTime.MinValue;
    /// <summary>
    /// Set by OnLoad only when a saved sleep was restored; OnFinishLoad uses it once and clears it.
    /// </summary>
    private bool restoreOnFinishLoad;

    private DBParametrData sleepData;
    private DBParametrData houseData;
    private DBParametrData adData;
    /// <summary>
    /// Lets Save write the ad record only after a new ad has finished.
    /// </summary>
    private bool adSave;

    public SleepController()
    {
        Singleton<SleepController>.Instance = this;
    }

    public bool IsSleeping
    {
        get { return isSleeping; }
        set
        {
            // Skipping an unchanged value keeps the view from being rebuilt and the sleep sound
            // from restarting.
            if (isSleeping == value)
                return;
            isSleeping = value;
            // Waking drops the house flag too, so a later plain sleep never inherits house mode.
            if (!value)
                isSleepingHouse = false;
            UpdateSleepView();
        }
    }

    public bool IsSleepingHouse
    {
        // The house flag alone counts for nothing; it means house sleep only while isSleeping is
        // set.
        get { return isSleeping && isSleepingHouse; }
    }

    public static bool CanSleepOnPause()
    {
        var controller = Singleton<SleepController>.Instance;
        if (controller == null)
            return false;
        if (LoadingScreen.IS_LOADING_NOW || LevelController.ISTutorialStarted())
            return false;
        if (ComicsController.instance != null && ComicsController.IsComicsActive())
            return false;
        var dog = DogBehaviour.instance;
        if (dog == null)
            return false;
        // An already sleeping dog passes here even if dead; otherwise it must be alive and not
        // digging, climbing, falling or jumping down.
        if (controller.isSleeping)
            return true;
        var death = Singleton<DeathContoller>.Instance;
        if (death == null || !death.IsAlive)
            return false;
        return dog.state != MovementState.Dig && dog.state != MovementState.Climb
               && dog.state != MovementState.Fall && dog.state != MovementState.JumpDown;
    }

    public void StartBlockedSleep()
    {
        if (isSleeping)
            return;
        if (!Singleton<DeathContoller>.Instance.IsAlive)
            return;
        DogBehaviour.instance.StopDog(DogStopReason.Sleep);
    }

    /// <summary>
    /// Both checks are repeated because the dog may have died or been put to sleep another way
    /// while it was stopping.
    /// </summary>
    public void FinishBlockedSleep()
    {
        if (isSleeping)
            return;
        if (!Singleton<DeathContoller>.Instance.IsAlive)
            return;
        FallAsleep(false, false);
    }

    public void SleepFromButton()
    {
        if (isSleeping)
            return;
        if (!Singleton<DeathContoller>.Instance.IsAlive || DogBehaviour.instance.InAir())
            return;
        if (IngameTutorial.instance != null)
            IngameTutorial.instance.OnSleepByButton();
        // Stops the dog at once instead of waiting for it to stand, then sleeps in house mode with
        // the panels hidden by animation.
        DogBehaviour.instance.JustStopDog();
        FallAsleep(true, false);
    }

    public void WakeUp()
    {
        if (!isSleeping)
            return;
        // Read before the setter runs, because setting IsSleeping to false clears isSleepingHouse.
        bool house = isSleepingHouse;
        IsSleeping = false;

        if (house)
        {
            // The house sleep put the dog in the kennel, so waking spawns it again; a plain sleep
            // only resets the idle pose, keeping its facing.
            Singleton<PlayerController>.Instance.Spawn();
        }
        else if (DogBehaviour.instance != null)
        {
            DogBehaviour.instance.dogAnimator.ShowIdle(DogBehaviour.instance.dogAnimator.FlippedNow());
        }

        if (InterfaceController.instance != null)
        {
            InterfaceController.instance.TopPanelShow(false);
            InterfaceController.instance.DownPanelShow(false);
        }

        InvokeWakeUpEvent();

        if (Singleton<MultipleTrigger>.Instance != null)
            Singleton<MultipleTrigger>.Instance.TryOpenAfterWindow();
    }

    public void InvokeWakeUpEvent()
    {
        if (OnWakeUpStatic != null)
            OnWakeUpStatic();
    }

    public bool CanShowVideo()
    {
        if (LevelController.ISTutorialStarted() || EnergyController.IsUnlimEnergyEnabled)
            return false;
        if (!InGameAdController.IsReady())
            return false;
        // Example: with lastAdTime 600 s ago and a cooldown of 3600, 600 >= 3600 fails and no
        // video is offered.
        return (UnbiasedTime.UtcNow() - lastAdTime).TotalSeconds >= adCooldownSeconds;
    }

    public void ShowAd()
    {
        if (!CanShowVideo())
            return;
        InGameAdController.ShowAd(OnAdResult);
    }

    private void OnAdResult(bool finished)
    {
        // A skipped or failed ad starts no cooldown and gives no energy.
        if (!finished)
            return;
        lastAdTime = UnbiasedTime.UtcNow();
        adSave = true;
        var energy = Singleton<EnergyController>.Instance;
        energy.AddEnergy(energy.Upgrader.GetMaxValue(), false);
        // WakeUp returns at once when awake, so an ad watched while awake only refills the energy.
        WakeUp();
    }

    private void FallAsleep(bool house, bool immediate)
    {
        if (Singleton<AutoEatController>.Instance != null)
            Singleton<AutoEatController>.Instance.StopEat();

        // Must be set before IsSleeping, because the setter's UpdateSleepView chooses between the
        // Zzz and the kennel object by it.
        isSleepingHouse = house;
        IsSleeping = true;

        if (house)
        {
            Singleton<PlayerController>.Instance.Sleep();
        }
        else if (DogBehaviour.instance != null)
        {
            DogBehaviour.instance.dogAnimator.ShowIdle(DogBehaviour.instance.dogAnimator.FlippedNow());
        }

        if (InterfaceController.instance != null)
        {
            // Immediate skips the hide animation; it is used when restoring after load and when
            // the app pauses.
            InterfaceController.instance.TopPanelHide(immediate);
            InterfaceController.instance.DownPanelHide(immediate);
        }

        var kennel = Singleton<MultipleTrigger>.Instance;
        if (kennel != null && kennel.isShowed)
            kennel.HideSound(!immediate);

        if (IngameTutorial.instance != null)
        {
            // Any sleep, by any route, finishes the SLEEP tutorial while IngameTutorial exists.
            IngameTutorial.FinishTutorial(IngameTutorialTypes.SLEEP);
            IngameTutorial.instance.OnSleep();
        }

        if (OnSleep != null)
            OnSleep();
    }

    private void UpdateSleepView()
    {
        // At most one of the two sleep objects is active, and both are off while awake.
        if (sleepGO != null)
            sleepGO.SetActive(isSleeping && !isSleepingHouse);
        if (houseSleepGO != null)
            houseSleepGO.SetActive(isSleeping && isSleepingHouse);

        var energy = Singleton<EnergyController>.Instance;
        if (energy != null && energy.timer != null)
            energy.timer.gameObject.SetActive(isSleeping);

        if (energyButtons != null)
        {
            foreach (var button in energyButtons)
            {
                if (button == null)
                    continue;
                if (isSleeping)
                    button.Show();
                else if (button.gameObject.activeInHierarchy)
                    button.Hide();
            }
        }

        var sounds = SoundsController.instance;
        if (sounds != null)
        {
            if (isSleeping)
            {
                sounds.PlayIdle(SoundsController.IdleTypes.SLEEP);
                sounds.SleepSnapshotActive(true);
            }
            else
            {
                sounds.StopIdle();
                sounds.SleepSnapshotActive(false);
            }
        }
    }

    [ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void OnLoad(ApplicationEvents.OnLoad e)
    {
        var db = Singleton<DBController>.Instance;
        sleepData = db.GetParamData(SaveController.SLEEP_CONTROLLER_SLEEPTIME, 0);
        houseData = db.GetParamData(SaveController.SLEEP_CONTROLLER_SLEEPING_IN_HOUSE, 0);
        adData = db.GetParamData(SaveController.TIME_OF_LAST_ADVIDEO_SLEEP, 0);
        if (adData != null)
            lastAdTime = adData.DateTimeValue;

        // During the tutorial, with no record or with its flag off, the dog starts awake.
        IsSleeping = false;
        restoreOnFinishLoad = false;
        if (LevelController.ISTutorialStarted() || sleepData == null || !sleepData.BoolValue)
            return;

        // The flags are back before OnFinishLoad, where PlayerController reads them; the dog
        // itself is put to sleep once the location stands.
        isSleeping = true;
        // The fields are set directly, bypassing the setter, so no view, sound or HUD change
        // happens until OnFinishLoad.
        isSleepingHouse = houseData != null && houseData.BoolValue;
        restoreOnFinishLoad = true;

        // Example: a save 600 s ago adds 600 * RES_IN_SEC to the next timer iteration; a save time
        // in the future gives nothing.
        float seconds = (float)(UnbiasedTime.UtcNow() - sleepData.DateTimeValue).TotalSeconds;
        if (seconds > 0)
            Singleton<EnergyController>.Instance.AddEnergyInNextTimerIteration += seconds * EnergyController.RES_IN_SEC;
    }

    [ExEventHandler(typeof(ApplicationEvents.OnFinishLoad))]
    public void OnFinishLoad(ApplicationEvents.OnFinishLoad e)
    {
        if (!restoreOnFinishLoad)
            return;
        restoreOnFinishLoad = false;
        if (!isSleeping)
            return;

        bool house = isSleepingHouse;
        // Clearing the flags lets FallAsleep's IsSleeping = true get past the setter's equality
        // check, so the view is actually built.
        isSleeping = false;
        isSleepingHouse = false;
        // A dead dog, or a plain sleep with the dog in the air, stays awake; house sleep does not
        // check the air.
        if (!Singleton<DeathContoller>.Instance.IsAlive || (!house && DogBehaviour.instance.InAir()))
            return;
        FallAsleep(house, true);
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // The pause time is kept even when the dog does not fall asleep; energy on resume
            // depends on whether it is asleep then.
            pausedAt = UnbiasedTime.UtcNow();
            if (!isSleeping && CanSleepOnPause() && !DogBehaviour.instance.InAir())
            {
                DogBehaviour.instance.JustStopDog();
                FallAsleep(false, true);
            }
            return;
        }

        if (pausedAt == DateTime.MinValue)
            return;
        float seconds = (float)(UnbiasedTime.UtcNow() - pausedAt).TotalSeconds;
        // Reset so that a second resume cannot count the same pause again.
        pausedAt = DateTime.MinValue;
        // Example: a 120 s pause while asleep adds 120 * RES_IN_SEC; time paused while awake gives
        // nothing.
        if (isSleeping && seconds > 0 && Singleton<EnergyController>.Instance != null)
            Singleton<EnergyController>.Instance.AddEnergyInNextTimerIteration += seconds * EnergyController.RES_IN_SEC;
    }

    public void Save()
    {
        var db = Singleton<DBController>.Instance;

        if (sleepData == null)
            sleepData = db.GetParamData(SaveController.SLEEP_CONTROLLER_SLEEPTIME, 0);
        // The cached record is looked up again if missing, and a new one is made when the database
        // has none.
        if (sleepData == null)
            sleepData = new DBParametrData(SaveController.SLEEP_CONTROLLER_SLEEPTIME, 0);
        // While asleep the save time is where the sleep goes on from when the game comes back.
        sleepData.BoolValue = isSleeping;
        // The time is written even when awake, but OnLoad reads it only when the flag is set.
        sleepData.DateTimeValue = UnbiasedTime.UtcNow();
        db.AddObject<DBParametrData>(sleepData);

        if (houseData == null)
            houseData = db.GetParamData(SaveController.SLEEP_CONTROLLER_SLEEPING_IN_HOUSE, 0);
        if (houseData == null)
            houseData = new DBParametrData(SaveController.SLEEP_CONTROLLER_SLEEPING_IN_HOUSE, 0);
        // An OID of -1 is a record that was never stored, so it is written even though its value
        // has not changed.
        if (houseData.BoolValue != IsSleepingHouse || houseData.OID == -1)
        {
            houseData.BoolValue = IsSleepingHouse;
            db.AddObject<DBParametrData>(houseData);
        }

        if (adSave)
        {
            // The flag is cleared first, so each finished ad is written by one Save.
            adSave = false;
            if (adData == null)
                adData = db.GetParamData(SaveController.TIME_OF_LAST_ADVIDEO_SLEEP, 0);
            if (adData == null)
                adData = new DBParametrData(SaveController.TIME_OF_LAST_ADVIDEO_SLEEP, 0);
            adData.DateTimeValue = lastAdTime;
            db.AddObject<DBParametrData>(adData);
        }
    }
}
