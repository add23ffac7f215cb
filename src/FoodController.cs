/*
 * Keeps the dog's food level as a fraction on a circular bar scaled by the upgrader's maximum,
 * restoring it in Awake and storing the absolute amount with a timestamp in Save.
 * GetValueForFoodLost gives the per-tick food change for the current movement state, with the cost
 * of digging growing with depth through foodDegreesByPosition. AddFood applies a change after buff
 * scaling and the tutorial and window guards, updates the glow and warning animation, and then
 * asks SlowDogController to check again. An upgrade refills the bar.
 */
using System;
using UnityEngine;

public class FoodController : Singleton<FoodController>
{
    /// <summary>
    /// Assigns the singleton when the object is constructed, so Instance works before Awake.
    /// </summary>
    public FoodController()
    {
        Singleton<FoodController>.Instance = this;
    }

    public CircleBarBehaviour Bar;
    public UpgradeWindowPanel Upgrader;

    public float boundaryValue = 0.05f;
    public SleepController SleepController;

    /// <summary>
    /// A negative per-second cost of running; GetValueForFoodLost divides it by frequency to get a
    /// per-tick cost.
    /// </summary>
    public const float MOVE_FOOD_COST = -0.2f;
    public float frequency = 2; //Раз в сколько убавляем 
    private const int FOOD_U_KEY_ID = 3;
    DBParametrData data;
    public float debugModify = 1;
    public DogBehaviour dogBehaviour;
    public DeathContoller deathContoller;

    /// <summary>
    /// One dig-cost multiplier for each 10 units of depth; any depth of 80 or more uses the last
    /// entry.
    /// </summary>
    readonly float[] foodDegreesByPosition = new float[] {
        1.6f, 1.8f, 1.9f, 2.1f, 2.3f, 2.6f, 2.8f, 3.1f, 3.4f
    };

    public float homeEatPrice = 100f;

    public float Value
    {
        get { return Bar.Value * Upgrader.GetMaxValue(); }
    }

    void Awake()
    {
        if (Bar == null)
            throw new NullReferenceException("Bar");
        if (Upgrader == null)
            throw new NullReferenceException("Upgrader");

        // Must load before SetFood, which divides by the upgrader's maximum.
        Upgrader.Load(FOOD_U_KEY_ID);
        data = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_FOOD_HP);
        if (data != null)
        {
            // Restores the saved absolute amount; the saved timestamp is not used here.
            SetFood(data.FloatValue, true);
        }
        else
        {
            SetFood(Upgrader.GetMaxValue(), true);
        }
    }

    public void Save()
    {
        if (data == null)
        {
            data = Singleton<DBController>.Instance.GetParamData(DBController.PARAMKEY_FOOD_HP);
        }
        if (data == null)
        {
            data = new DBParametrData(DBController.PARAMKEY_FOOD_HP);
        }

        data.FloatValue = Value;
        data.DateTimeValue = UnbiasedTime.UtcNow();
        Singleton<DBController>.Instance.AddObject(data);

        Upgrader.Save();
    }

    public void SetFood(float value, bool instant)
    {
        Bar.SetValue(value / Upgrader.GetMaxValue(), instant);
        Bar.Glow(Bar.Value < 0.1f);
    }

    /// <summary>
    /// Order matters: the tutorial blocks only while the bar is at or below 10%, open windows block
    /// drains, and drains are then multiplied by the buff before debugModify scales every change.
    /// </summary>
    public void AddFood(float value, bool ignoreboundary = true, bool withAnim = true)
    {
        if (LevelController.ISTutorialStarted() && IsUnderBoundaryValue(false))
            return;

        if (value < 0 && InterfaceController.instance.IsAnyWindowsOpened())
            return;

        //Если улучшен пети - то отнимаем меньше еды при трате.
        if (value < 0)
        {
            value *= Singleton<BuffController>.Instance.GetDogFoodDegrees();
        }

        value *= debugModify;
        float v = Value;
        float max = Upgrader.GetMaxValue();

        // When ignoreboundary is false, a drain that starts with the bar below boundaryValue is
        // dropped entirely.
        if (!ignoreboundary && Bar.Value < boundaryValue && value < 0)
            return;

        v += value;

        if ((v / Upgrader.GetMaxValue()) < 0.15f && (int)IngameTutorial.GetKey(IngameTutorialTypes.FOOD) == 0)
        {
            IngameTutorial.StartTutorial(IngameTutorialTypes.FOOD);
        }

        if (!ignoreboundary && Bar.Value < boundaryValue)
        {
            v = boundaryValue * max;
        }

        float fraction = v / max;
        // autoSave is passed when food ends above zero but below 25% while the dog is awake.
        bool autoSave = (fraction < 0.25f) && (v > 0) && (Singleton<SleepController>.Instance != null && !Singleton<SleepController>.Instance.IsSleeping);
        Bar.Glow(fraction < 0.25f);
        // The warning animation plays below 25% unless withAnim is false.
        if (fraction < 0.25f && withAnim)
        {
            StatsController.instance.ShowFoodAnim();
        }

        if (v < 0)
        {
            Bar.SetValue(0, autoSave);
        }
        else
        {
            // Gains past the maximum are capped at a full bar.
            Bar.SetValue(Mathf.Min(1f, v / max), false, autoSave);
        }

        if (SlowDogController.instance != null)
        {
            SlowDogController.instance.Check();
        }
    }

    /// <summary>
    /// Zero while sleeping. Digging costs GetDigK divided by frequency; for example, at depth 25
    /// the index is 2, giving 1.9 / 2 = -0.95 per tick. Running costs MOVE_FOOD_COST divided by
    /// frequency, or 60% of that for a slow dog. Climbing uses GetClimbFood times the cost, with no
    /// frequency division.
    /// </summary>
    public float GetValueForFoodLost()
    {
        if (this.SleepController.IsSleeping)
            return 0;

        switch (dogBehaviour.state)
        {
            case MovementState.Dig:
                return -GetDigK() / frequency;
            case MovementState.Run:
                if (SlowDogController.IsSlowDog())
                {
                    return MOVE_FOOD_COST * 0.6f / frequency;
                }

                return MOVE_FOOD_COST / frequency;
            case MovementState.Climb:
                return dogBehaviour.GetClimbFood() * MOVE_FOOD_COST;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Uses the dug object's height when one exists, otherwise the dog's own; the index is |y| /
    /// 10, truncated and capped at the last entry, and the result is never below 1.
    /// </summary>
    private float GetDigK()
    {
        if (dogBehaviour._digObject != null)
            return Mathf.Max(1, foodDegreesByPosition[Mathf.Min((int)(Mathf.Abs(dogBehaviour._digObject.Position.y) / 10), foodDegreesByPosition.Length - 1)]);
        else
            return Mathf.Max(1, foodDegreesByPosition[Mathf.Min((int)(Mathf.Abs(dogBehaviour.transform.position.y) / 10), foodDegreesByPosition.Length - 1)]);
    }

    void OnUpgradeFood()
    {
        SetFood(Upgrader.GetMaxValue(), true);
    }

    void OnEnable()
    {
        Upgrader.OnUpgrade += OnUpgradeFood;
    }

    void OnDisable()
    {
        Upgrader.OnUpgrade -= OnUpgradeFood;
    }

    public void NewSave()
    {
        Save();
    }

    public void Load()
    {
    }

    /// <summary>
    /// With true, only an empty bar counts; with false, a bar at or below 10% counts.
    /// </summary>
    public bool IsUnderBoundaryValue(bool forSlowDog = true)
    {
        if (forSlowDog)
            return Bar.Value <= 0f;

        return Bar.Value <= 0.1f;
    }

    [Serializable]
    class SerializedFood
    {
        [SerializeField]
        public float Value = 1;
        [SerializeField]
        public DateTime SaveTime = UnbiasedTime.UtcNow();
    }
}
