/*
 * Feeds the dog automatically while it stands in the home trigger. Update runs a countdown on the
 * progress bar while the dog is idle there, and StartEat then launches the Eat coroutine, which
 * charges money and adds food once per second until the bar is nearly full or money runs out.
 * Trigger exit, an opened window, dog movement, StopEat and OnDeath all cut a meal short by
 * stopping coroutines and clearing isEating. The same price rule is written out in both Eat and
 * CanEat, so Update's affordability check and the coroutine's charges agree only while both copies
 * match. isEating, timerStarted and showCloud are the state shared across these paths.
 */
using System.Collections;
using UnityEngine;

public class AutoEatController : Singleton<AutoEatController>
{
    public VegetableAutoSleepController vegetableAutoSleepController;
    public float autoEatTimeout = 2.3f;
    public float autoEatValue = 0.01f;
    private int price = 10;
    public float xOffsetLeft = -0.356f;
    public float xOffestRight = 0.38f;
    public float yOffset = -0.324f;
    public const float FOOD_COST = 3.75f;
    [HideInInspector]
    public bool isEating;

    public DogAnimator DogAnimator;
    public DogBehaviour dogBehaviour;
    public DeathContoller deathController;
    public FoodController foodController;
    public SleepController sleepController;
    public ProgressBarController progressBar;
    public InterfaceController interfaceController;
    public MoneyController moneyController;
    public TouchBehaviour TouchBehaviour;
    public bool timerStarted;
    private bool interfaceWaiting;
    public Transform miskTemplate;
    public Transform soupTemplate;
    private bool showCloud = true;
    public bool _triggered;

    /// <summary>
    /// Returns false while auto-feeding is possible or under way: in the trigger with food
    /// affordable, mid-meal, during the FoodEnd animation, or with the countdown running.
    /// </summary>
    public bool CanSlowSleep()
    {
        if (triggered && CanEat())
            return false;
        if (isEating)
            return false;
        if (DogAnimator.currentAnim == DogAnimations.FoodEnd)
            return false;
        return !timerStarted;
    }

    /// <summary>
    /// Runs on the load event. It clears isEating, then moves the MultipleTrigger to the origin and
    /// straight back, so it ends at its stored position. It returns early when no MultipleTrigger
    /// exists.
    /// </summary>
    [ExEvent.ExEventHandler(typeof(ApplicationEvents.OnLoad), false)]
    public void InitByLocation(ApplicationEvents.OnLoad e)
    {
        isEating = false;
        if (Singleton<MultipleTrigger>.Instance == null)
            return;
        var kennelPos = Singleton<MultipleTrigger>.Instance.transform.position;
        Singleton<MultipleTrigger>.Instance.transform.position = Vector3.zero;
        Singleton<MultipleTrigger>.Instance.transform.position = kennelPos;
    }

    /// <summary>
    /// Acts only mid-meal. It stops the Eat coroutine and leaves a bowl behind, but without the
    /// idle animation that StopEat also plays.
    /// </summary>
    public void OnDeath()
    {
        if (isEating)
        {
            StopAllCoroutines();
            isEating = false;
            CreateMisk();
        }
    }

    public AutoEatController()
    {
        Instance = this;
    }

    /// <summary>
    /// interfaceWaiting is seeded here because windows opened before enabling raised no event. Each
    /// subscription is undone in OnDisable, so a re-enable does not add a second handler.
    /// </summary>
    private void OnEnable()
    {
        dogBehaviour.OnStateChange += DogBehaviourOnOnStateChange;
        interfaceController.OnOpenWindow += InstanceOnOnOpenWindow;
        interfaceController.OnCloseWindow += InstanceOnOnCloseWindow;
        interfaceWaiting = interfaceController.IsAnyWindowsOpened();
    }

    private void OnDisable()
    {
        dogBehaviour.OnStateChange -= DogBehaviourOnOnStateChange;
        interfaceController.OnOpenWindow -= InstanceOnOnOpenWindow;
        interfaceController.OnCloseWindow -= InstanceOnOnCloseWindow;
    }

    private void InstanceOnOnCloseWindow()
    {
        interfaceWaiting = false;
    }

    /// <summary>
    /// An opened window holds the countdown through interfaceWaiting in Update and ends any meal in
    /// progress.
    /// </summary>
    private void InstanceOnOnOpenWindow()
    {
        interfaceWaiting = true;
        if (isEating)
            StopEat();
    }

    /// <summary>
    /// Marks eating, plays FoodIsComing and then loops EatIdle with the eat sound, and after a
    /// 2-second wait prices and charges once per second. Elapsed time is measured from the
    /// coroutine start, so the first round falls at about 2 seconds. That is inside the 0.5 to 4
    /// second window in which an unaffordable or full round sets justFood instead of ending the
    /// meal. After the window, such a round ends the meal.
    /// </summary>
    private IEnumerator Eat()
    {
        isEating = true;
        var justFood = false;
        var startTime = UnbiasedTime.UtcNow();
        SoundsController.instance.StopRunSound();

        DogAnimator.ShowAnimation(DogAnimations.FoodIsComing,
            (DogAnimations animations) =>
            {
                DogAnimator.ShowAnimation(DogAnimations.EatIdle, true);
                SoundsController.instance.PlayRunSound(AudioTypes.DOG_EAT);
            },
            DogAnimator.FlippedNow(), false);
        yield return new WaitForSeconds(2.0f);
        while (true)
        {
            var barValue = foodController.Bar.Value;
            var achievementEnabled = true;
            var foodValue = 0f;
            var priceValue = 0;
            // Below three quarters full, a portion is the maximum divided by FOOD_COST; above
            // that, it is just the missing amount. The price is foodValue times FOOD_COST, rounded
            // up. For example, max 100 and value 90 give foodValue 10, then 37.5, then priceValue
            // 38.
            if (foodController.Value/foodController.Upgrader.GetMaxValue() <= 0.75f)
            {
                foodValue = foodController.Upgrader.GetMaxValue()/FOOD_COST;
            }
            else
            {
                foodValue = foodController.Upgrader.GetMaxValue() - foodController.Value;
            }
            float priceValuef = foodValue*FOOD_COST;
            priceValue = (int) priceValuef;
            if (priceValuef > priceValue)
                priceValue++;

            // A bar at 0.95 or more, or a price that cannot be bought, either turns this round
            // unpaid (inside the time window) or ends the meal with FoodEnd and a request to sleep
            // after eating.
            if (barValue >= 0.95f || !moneyController.CanBuy(priceValue))
            {
                if ((UnbiasedTime.UtcNow() - startTime).TotalSeconds > 0.5 &&
                    (UnbiasedTime.UtcNow() - startTime).TotalSeconds <= 4)
                {
                    justFood = true;
                }
                else
                {
                    // The no-gold cloud appears at most once per trigger visit, because showCloud
                    // is reset only on trigger exit. It is not shown when the stop comes from a
                    // full bar.
                    if (InterfaceController.instance.noGoldCloud != null &&
                        !InterfaceController.instance.noGoldCloud.gameObject.activeSelf && showCloud && barValue < 0.95f)
                    {
                        InterfaceController.instance.noGoldCloud.Show(true);
                        showCloud = false;
                    }
                    isEating = false;

                    dogBehaviour.dogAnimator.ShowAnimation(DogAnimations.FoodEnd,
                        (DogAnimations animations) => { DogAnimator.ShowIdle(DogAnimator.FlippedNow()); },
                        dogBehaviour.dogAnimator.FlippedNow(), false);
                    vegetableAutoSleepController.sleepAfterEat = true;
                    break;
                }
            }
            // Once justFood is set it stays set for the rest of the meal. Later rounds then skip
            // pricing and charging and only run the tutorial step and sound.
            if (!justFood)
            {
                foodValue = 0f;
                priceValue = 0;
                if (foodController.Value/foodController.Upgrader.GetMaxValue() <= 0.75f)
                {
                    foodValue = foodController.Upgrader.GetMaxValue()/FOOD_COST;
                }
                else
                {
                    foodValue = foodController.Upgrader.GetMaxValue() - foodController.Value;
                }
                float p = foodValue*FOOD_COST;
                priceValue = (int) p;
                if (p > priceValue)
                    priceValue++;
                // An unaffordable price found here ends the meal differently from the first check:
                // a bowl is spawned and MISK_EAT progress is added before the dog goes idle.
                if (!moneyController.CanBuy(priceValue))
                {
                    if ((UnbiasedTime.UtcNow() - startTime).TotalSeconds > 0.5 &&
                        (UnbiasedTime.UtcNow() - startTime).TotalSeconds <= 4)
                    {
                        justFood = true;
                    }
                    else
                    {
                        if (!InterfaceController.instance.noGoldCloud.gameObject.activeSelf && showCloud && barValue < 0.95f)
                        {
                            InterfaceController.instance.noGoldCloud.Show(true);
                            showCloud = false;
                        }
                        isEating = false;

                        CreateMisk();
                        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.MISK_EAT, 1);
                        DogAnimator.ShowIdle(DogAnimator.FlippedNow());
                        vegetableAutoSleepController.sleepAfterEat = true;
                        break;
                    }
                }

                // Food is added before money is taken; priceValue was confirmed affordable just
                // above.
                foodController.AddFood(foodValue, true, true);
                moneyController.AddMoney(-priceValue);
                // achievementEnabled is declared inside the loop, so it is true here on every
                // round, and MISK_EAT progress is added once per paid round.
                if (achievementEnabled)
                {
                    AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.MISK_EAT, 1);
                    achievementEnabled = false;
                }
                else
                {
                    achievementEnabled = false;
                }
                moneyController.CreateMoneyAnimation(priceValue.ToString());
            }
            // Reached on both paid and unpaid rounds.
            IngameTutorial.FinishTutorial(IngameTutorialTypes.FOOD);

            SoundsController.instance.PlaySoundSecondary(AudioTypes.DOG_EAT_MONEY);
            // One-second spacing between rounds. A StopAllCoroutines call elsewhere ends the meal
            // at this wait.
            yield return new WaitForSeconds(1f);
        }
    }

    public bool triggered
    {
        get { return _triggered; }
        set { _triggered = value; }
    }

    /// <summary>
    /// Spawns the bowl at the two template transforms, facing the dog's current direction, and
    /// stops the eat sound that Eat started.
    /// </summary>
    public void CreateMisk()
    {
        BowlSpawner.instance.SpawnBowl(miskTemplate.position, soupTemplate.position, DogAnimator.FlippedNow(), miskTemplate.rotation, soupTemplate.rotation);
        SoundsController.instance.StopSound(AudioTypes.DOG_EAT);
    }

    /// <summary>
    /// The isEating guard makes repeated calls from the window, movement and death paths do nothing
    /// after the first. Stopping all coroutines ends Eat mid-loop.
    /// </summary>
    public void StopEat()
    {
        if (!isEating)
            return;
        isEating = false;
        progressBar.SetProgressBarActive(false);
        StopAllCoroutines();
        CreateMisk();
        DogAnimator.ShowIdle(DogAnimator.FlippedNow());
    }

    /// <summary>
    /// Only the ComeHomeLowEnergyTrigger object arms auto-feeding. Entry is ignored during the
    /// tutorial or when no MultipleTrigger exists. Clearing timerStarted lets Update start a fresh
    /// countdown.
    /// </summary>
    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (LevelController.ISTutorialStarted())
            return;
        if (Singleton<MultipleTrigger>.Instance == null)
            return;
        if (other.gameObject == Singleton<ComeHomeLowEnergyTrigger>.Instance.gameObject)
        {
            timerStarted = false;
            triggered = true;
        }
    }

    /// <summary>
    /// Leaving undoes what entry and Update set up: the meal and countdown stop, the no-gold cloud
    /// hides, and showCloud is re-armed for the next visit. Unlike entry, exit is not blocked by
    /// the tutorial.
    /// </summary>
    public virtual void OnTriggerExit2D(Collider2D other)
    {
        if (Singleton<MultipleTrigger>.Instance == null)
            return;
        if (other.gameObject == Singleton<ComeHomeLowEnergyTrigger>.Instance.gameObject)
        {
            triggered = false;
            StopAllCoroutines();
            isEating = false;
            progressBar.SetProgressBarActive(false);
            timerStarted = false;
            if (InterfaceController.instance.noGoldCloud != null && InterfaceController.instance.noGoldCloud.gameObject.activeSelf)
            {
                InterfaceController.instance.noGoldCloud.Hide();
            }
            showCloud = true;
        }
    }

    /// <summary>
    /// Any movement state other than NONE ends a meal, but only while inside the trigger.
    /// </summary>
    private void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        if (!triggered)
            return;
        if (movementState != MovementState.NONE && isEating)
            StopEat();
    }

    /// <summary>
    /// Uses the same pricing as Eat. It returns false when the bar is at 0.95 or more, or when the
    /// rounded-up price cannot be bought.
    /// </summary>
    public bool CanEat()
    {
        if (foodController.Bar.Value >= 0.95f)
            return false;
        var foodValue = 0f;
        var priceValue = 0;
        if (foodController.Value/foodController.Upgrader.GetMaxValue() <= 0.75f)
        {
            foodValue = foodController.Upgrader.GetMaxValue()/FOOD_COST;
        }
        else
        {
            foodValue = foodController.Upgrader.GetMaxValue() - foodController.Value;
        }
        float p = foodValue*FOOD_COST;
        priceValue = (int) p;
        if (p > priceValue)
            priceValue++;
        if (!moneyController.CanBuy(priceValue))
        {
            return false;
        }
        return true;
    }

    private void Update()
    {
        if (!triggered)
            return;
        // The countdown runs only while the dog is idle in the trigger, with no open window,
        // touch, registered action, death, sleep or loading. Any of these hides a running timer.
        if (isEating || interfaceWaiting || dogBehaviour.state != MovementState.NONE || TouchBehaviour.downed ||
            vegetableAutoSleepController.actionWasRegistered || !deathController.IsAlive||Singleton<SleepController>.Instance.IsSleeping ||
            LoadingScreen.IS_LOADING_NOW)
        {
            if (timerStarted)
                HideTimer();
            return;
        }
        // While GetVegetableSeconds is below 1, the timer stays hidden.
        if (vegetableAutoSleepController.GetVegetableSeconds() < 1)
        {
            if (timerStarted)
                HideTimer();
            return;
        }
        if (!timerStarted)
        {
            if (foodController.Bar.Value >= 0.95f)
                return;
            if (!CanEat())
            {
                // When food is unaffordable, the no-gold cloud is shown once per visit instead of
                // starting the timer.
                if (!InterfaceController.instance.noGoldCloud.gameObject.activeSelf && showCloud)
                {
                    InterfaceController.instance.noGoldCloud.Show(true);
                    showCloud = false;
                }
                return;
            }
            StartTimer();
        }
        // Progress is the vegetable controller's elapsed milliseconds over autoEatTimeout in
        // milliseconds; with 2.3 s, 1150 ms gives 0.5. The bar's delay share is subtracted before
        // the check, so eating starts after the bar's nominal end. If delayTimeSeconds/waitTime
        // were 0.2, eating would start at 2760 ms.
        var normalizedMillisecondsForDogMove =
            (float) vegetableAutoSleepController.GetVegetableMilliseconds()/(autoEatTimeout*1000);
        progressBar.SetProgressBarValue(normalizedMillisecondsForDogMove, autoEatTimeout);
        normalizedMillisecondsForDogMove -= progressBar.delayTimeSeconds/progressBar.waitTime;
        if (normalizedMillisecondsForDogMove >= 1)
        {
            StartEat();
        }
    }

    /// <summary>
    /// Rechecks CanEat so a meal never starts with an unaffordable price or a bar at 0.95 or more.
    /// The countdown bar is hidden once the coroutine starts.
    /// </summary>
    public void StartEat()
    {
        if (isEating || !CanEat())
            return;
        StartCoroutine(Eat());
        SoundsController.instance.PlaySound(AudioTypes.BOWL, false);

        progressBar.SetProgressBarActive(false);
    }

    public void HideTimer()
    {
        if (progressBar != null)
            progressBar.SetProgressBarActive(false);
        timerStarted = false;
    }

    /// <summary>
    /// Shows the bar from 0; Update then supplies real values each frame.
    /// </summary>
    private void StartTimer()
    {
        progressBar.SetProgressBarActive(true);
        progressBar.SetProgressBarValue(0f, -1.0f);
        timerStarted = true;
    }
}
