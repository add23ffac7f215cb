using System;
using UnityEngine;

/// <summary>
/// Counts how long the player has left the dog alone. RegisterAction restarts the count: with
/// inGame (a finger down on the game) the count stays at 0 until the finger is lifted. Auto-eat
/// reads the count. At home, a dog left idle for autoSleepTimeout seconds, or sleepAfterEatTimeout
/// seconds after a meal (sleepAfterEat), falls asleep where it stands, unless it is full of
/// energy, busy, or would rather eat first (AutoEatController.CanSlowSleep).
/// </summary>
public class VegetableAutoSleepController : MonoBehaviour
{
    public static VegetableAutoSleepController instance;

    public float autoSleepTimeout = 30f;
    public float sleepAfterEatTimeout = 3f;
    public bool actionWasRegistered;

    private DateTime lastActionTime = DateTime.MinValue;
    private bool afterEat;
    private DateTime afterEatTime;

    public VegetableAutoSleepController()
    {
        instance = this;
    }

    public bool sleepAfterEat
    {
        set
        {
            afterEat = value;
            afterEatTime = UnbiasedTime.UtcNow();
        }
    }

    private void Awake()
    {
        lastActionTime = UnbiasedTime.UtcNow();
    }

    public void RegisterAction(bool inGame = true)
    {
        lastActionTime = UnbiasedTime.UtcNow();
        actionWasRegistered = inGame;
        afterEat = false;
    }

    public double GetVegetableSeconds()
    {
        if (actionWasRegistered)
            return 0;
        return (UnbiasedTime.UtcNow() - lastActionTime).TotalSeconds;
    }

    public double GetVegetableMilliseconds()
    {
        if (actionWasRegistered)
            return 0;
        return (UnbiasedTime.UtcNow() - lastActionTime).TotalMilliseconds;
    }

    private void Update()
    {
        // An in-game action lasts while the finger is down; one registered elsewhere (a world
        // button) ends at once.
        if (actionWasRegistered && (TouchBehaviour.Instance == null || !TouchBehaviour.Instance.downed))
        {
            actionWasRegistered = false;
            lastActionTime = UnbiasedTime.UtcNow();
        }

        if (!CanAutoSleep())
            return;

        bool napAfterEat = afterEat && (UnbiasedTime.UtcNow() - afterEatTime).TotalSeconds >= sleepAfterEatTimeout;
        if (napAfterEat || GetVegetableSeconds() >= autoSleepTimeout)
        {
            afterEat = false;
            lastActionTime = UnbiasedTime.UtcNow();
            Singleton<SleepController>.Instance.StartBlockedSleep();
        }
    }

    private bool CanAutoSleep()
    {
        var sleep = Singleton<SleepController>.Instance;
        if (sleep == null || sleep.IsSleeping)
            return false;
        if (LoadingScreen.IS_LOADING_NOW || LevelController.ISTutorialStarted())
            return false;
        var death = Singleton<DeathContoller>.Instance;
        if (death == null || !death.IsAlive)
            return false;
        if (InterfaceController.instance != null && InterfaceController.instance.IsAnyWindowsOpened())
            return false;
        var touch = TouchBehaviour.Instance;
        if (touch != null && (touch.downed || touch.IsPressed))
            return false;
        var dog = DogBehaviour.instance;
        if (dog == null || dog.state != MovementState.Idle || dog.InAir())
            return false;
        var eat = Singleton<AutoEatController>.Instance;
        if (eat == null || !eat.triggered || !eat.CanSlowSleep())
            return false;
        var energy = Singleton<EnergyController>.Instance;
        if (energy == null || energy.Value >= energy.Upgrader.GetMaxValue())
            return false;
        return true;
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            lastActionTime = UnbiasedTime.UtcNow();
            afterEat = false;
        }
    }
}
