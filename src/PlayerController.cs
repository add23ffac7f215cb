/*
 * Manages the player object around the dog movement component. It places the player from saved
 * coordinates or level start points, turns depth and nearness to a fire into a fear value for
 * ScareController, and turns movement events into food and health changes. Init, Save and the load
 * handlers share the two cached DB position records. Sleep, Die and Spawn switch between a hidden
 * static body at zero scale and a visible dynamic one. A poison coroutine drains health on a timer
 * until it ends or Die stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PlayerController : Singleton<PlayerController>, Healthable
{
    public DogBehaviour Movement;
    public float StoneHpDegree = -15f;
    /// <summary>
    /// FoodPerBlock is the base food cost of one movement step, multiplied per action type in
    /// Movement_RequestFoodDecrease.
    /// </summary>
    public float FoodPerBlock, ScarePerBlock;
    private Rigidbody2D _rigidBody2d;
    public Rigidbody2D rigidbody2D
    {
        // Looks up the Rigidbody2D on first access and caches it, so later calls reuse the same
        // component.
        get { return _rigidBody2d ?? (_rigidBody2d = GetComponent<Rigidbody2D>()); }
    }
    public LightController lightController;
    /// <summary>
    /// Cached DB records for the saved X and Y position; Init fills them, Save fills or creates
    /// them, and they stay null while no save exists.
    /// </summary>
    private DBParametrData dataX, dataY;

    public PlayerController()
    {
        Instance = this;
    }

    /// <summary>
    /// Get position of center of block where player is
    /// </summary>
    public Vector3 GetPosOfCell()
    {
        // Keeps the current y but snaps x to the block found half a unit to the right, e.g. x =
        // 3.2 looks up the block at 3.7.
        return new Vector3()
        {
            y = transform.position.y,
            x = MapController.getBC(transform.position + new Vector3(0.5f, 0)).Position.x
        };
    }
    public void Init()
    {
        dataX = Singleton<DBController>.Instance.GetParamData(SaveController.PLAYER_CONTROLLER_POSITION_X, LevelController.currentLevel);
        // Without a saved X, the player starts at the level start and fear is computed there at
        // once.
        if (dataX == null)
        {
            transform.position = LevelController.currentLevelData.startPosition;
            SetScare(LevelController.currentLevelData.startPosition);

        }
        dataY = Singleton<DBController>.Instance.GetParamData(SaveController.PLAYER_CONTROLLER_POSITION_Y, LevelController.currentLevel);
        // A position is restored only when both coordinates were saved; if either is missing, the
        // start position is used.
        if (dataX == null || dataY == null)
        {
            transform.position = LevelController.currentLevelData.startPosition;

        }
        else
        {
            // A dead player keeps its current position and skips the final fear update; OnLoad
            // moves it later.
            if (!Singleton<DeathContoller>.Instance.IsAlive)
                return;

            transform.position = new Vector3(dataX.FloatValue, dataY.FloatValue, transform.position.z);
            // Snaps the camera follower to the restored position instead of letting it travel
            // there.
            Camera.main.GetComponent<FollowBehaviour>().ForceSet();
        }
        SetScare(transform.position);

    }
    [ExEvent.ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        transform.position = LevelController.currentLevelData.startPosition;
        // Static body, so physics cannot move the player until OnLoad makes it dynamic.
        rigidbody2D.bodyType = RigidbodyType2D.Static;
    }
    [ExEvent.ExEventHandler(typeof(ApplicationEvents.OnFinishLoad))]
    public void OnLoad(ApplicationEvents.OnFinishLoad e)
    {
        if (!Singleton<DeathContoller>.Instance.IsAlive)
        {
            // Additive locations use the start position; other levels put the dead dog in the
            // kennel.
            transform.position =LevelController.currentLevelData.IsAdditiveLocation? LevelController.currentLevelData.startPosition : LevelController.currentLevelData.positionInKennel;
        }
        if (Singleton<DeathContoller>.Instance.IsAlive)
        {
            // Physics is turned back on unless the dog is both sleeping and sleeping in the house.
            if (!Singleton<SleepController>.Instance.IsSleeping || !Singleton<SleepController>.Instance.IsSleepingHouse)
                rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        }
        Vector4 bounds = LevelController.currentLevelData.levelRange;
        Vector2 pos = transform.position;
        // levelRange is read as x = left, z = right, y = top, w = bottom; with (0, 0, 100, -200),
        // a position (50, -250) is below the bottom and is reset to the start.
        if (pos.x < bounds.x || pos.x > bounds.z || pos.y > bounds.y || pos.y < bounds.w)
        {
            //WE OUTSIDE THE MAP
            transform.position = LevelController.currentLevelData.startPosition;
        }
    }

    [ExEvent.ExEventHandler(typeof(ApplicationEvents.OnFinishLoad))]
    public void OnFinishLoad(ApplicationEvents.OnFinishLoad e)
    {
        // If the dog is in the air after loading, the game pauses and the dog wakes, and the
        // method returns without restoring Time.timeScale.
        if (DogBehaviour.instance.InAir())
        {
            PausePanel.Instance.ShowPause(true);
            Singleton<SleepController>.Instance.WakeUp();
            return;
        }
        // Time resumes only if the frame tutorial window is not showing.
        if (!Singleton<FrameTutorialController>.Instance.window.gameObject.activeInHierarchy)
            Time.timeScale = 1f;
    }


    private void OnEnable()
    {
        // Handlers are attached only while enabled; OnDisable removes the same pair.
        Movement.RequestFoodDecrease += Movement_RequestFoodDecrease;
        Movement.RequestHealthDecrease += Movement_RequestHealthDecrease;

    }

    private void OnDisable()
    {
        Movement.RequestFoodDecrease -= Movement_RequestFoodDecrease;
        Movement.RequestHealthDecrease -= Movement_RequestHealthDecrease;
    }

    void Start()
    {
        StartCoroutine(ScareCheck());
    }

    IEnumerator ScareCheck()
    {
        var tr = transform;
        Vector2 pos = tr.position;
        // Fear is set once from depth alone, without the fire adjustment, before the loop starts.
        Singleton<ScareController>.Instance.SetScare(Mathf.Max(0f, -pos.y / Singleton<ScareController>.Instance.Upgrader.GetMaxValue()));
        while (true)
        {
            // The loop passes the position sampled on the previous tick, so fire distance lags by
            // up to 0.1 s while depth uses the live y.
            SetScare(pos);
            pos = tr.position;
            yield return new WaitForSeconds(0.1f);
        }
    }
    private void SetScare(Vector2 pos)
    {
        // Depth is the fraction of the maximum scare depth below y = 0: y = -40 with a maximum of
        // 100 gives 0.4, and positions above 0 give 0.
        float depth = Mathf.Max(0f, -transform.position.y / Singleton<ScareController>.Instance.Upgrader.GetMaxValue());
        var fire = lightController.GetNearestFire();
        if (fire != null)
        {
            var dist = Vector2.Distance(pos, fire.transform.position);
            if (depth > 1f) depth = 1f;
            // Near a fire, fear drops the closer the player is: depth 0.4, distance 3 and
            // FactRange 4 give 0.4 - 0.25 = 0.15, and at distance 0 all fear is removed.
            depth -= (1f - dist / fire.FactRange);
            if (depth < 0) depth = 0;
        }
        // ScareController stores this inverted, so zero fear shows a full bar.
        Singleton<ScareController>.Instance.SetScare(depth);
    }



    #region Food & Health

    void Movement_RequestFoodDecrease(object sender, DogBehaviour.RequestFoodDecreaseArgs e)
    {
        float koef = 0.0f;
        // Multipliers are Climb 1.5, Run 1 and Dig 2; any other type keeps 0 and costs nothing.
        // With FoodPerBlock 2, a dig removes 4 food.
        switch (e.Type)
        {
            case DogBehaviour.RequestFoodDecreaseArgs.RequstType.Climb: koef = 1.5f; break;
            case DogBehaviour.RequestFoodDecreaseArgs.RequstType.Run: koef = 1f; break;
            case DogBehaviour.RequestFoodDecreaseArgs.RequstType.Dig: koef = 2f; break;
        }

        Singleton<FoodController>.Instance.AddFood(-FoodPerBlock * koef, true, true);
    }

    void Movement_RequestHealthDecrease(object sender, DogBehaviour.RequestHealthDecreaseArgs e)
    {
        // Only drop events change health; e.Value is passed on unchanged, so its sign decides
        // between damage and healing.
        if (e.Type == DogBehaviour.RequestHealthDecreaseArgs.RequstType.Drop)
        {
            Singleton<HealthController>.Instance.AddHealth(e.Value);
        }
    }
    #endregion
    public void HomeEat(Animator buttonAnimator)
    {
        int balance = Singleton<MoneyController>.Instance.Money;
        // With no money there is no purchase and nothing changes.
        if (balance <= 0)
        {
            return;
        }
        float foodValue = Singleton<FoodController>.Instance.Upgrader.GetMaxValue();
        // A full meal costs the maximum food times the unit price, rounded: a maximum of 100 at
        // price 0.5 costs 50.
        int price = Mathf.RoundToInt(Singleton<FoodController>.Instance.Upgrader.GetMaxValue() * Singleton<FoodController>.Instance.homeEatPrice);
        // If the player can't afford it, all money goes on a partial meal: a balance of 20 buys 20
        // / 0.5 = 40 food.
        if (balance < price)
        {
            price = balance;
            foodValue = price / Singleton<FoodController>.Instance.homeEatPrice;
        }
        Singleton<MoneyController>.Instance.AddMoney(-price);
        Singleton<FoodController>.Instance.AddFood(foodValue, true, true);
        // The button hides only when the food Value is exactly 1 after eating.
        if(Singleton<FoodController>.Instance.Value==1)
            buttonAnimator.SetTrigger("Hide");


    }
    private void SetToControllable()
    {
        rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        // Undoes SetToHidden by restoring the dynamic body and scale, then plays idle facing the
        // current direction.
        transform.localScale = Vector3.one;
        Movement.dogAnimator.ShowIdle(Movement.dogAnimator.FlippedNow());
    }

    private void SetToHidden()
    {
        rigidbody2D.bodyType = RigidbodyType2D.Static;
        transform.localScale = Vector3.zero;
        DogBehaviour.instance.dogAnimator.ShowAnimation(DogAnimations.Idle, true);
    }

    public void Sleep()
    {
        SetToHidden();
        transform.position = LevelController.currentLevelData.IsAdditiveLocation ? LevelController.currentLevelData.startPosition : LevelController.currentLevelData.positionInKennel;
    }

    public void Hide()
    {
        // Only makes the body kinematic; scale and position stay as they are.
        rigidbody2D.isKinematic = true;
    }

    public void Die()
    {
        // Poison stops first, so leftover ticks do not wear down the refill that follows.
        DeactivePoison();
        // Death refills food and health to their maximums and parks the hidden dog at the respawn
        // spot; Spawn makes it controllable again.
        Singleton<FoodController>.Instance.AddFood(Singleton<FoodController>.Instance.Upgrader.GetMaxValue(), true, true);
        Singleton<HealthController>.Instance.AddHealth(Singleton<HealthController>.Instance.Upgrader.GetMaxValue());
        SetToHidden();
        transform.position = LevelController.currentLevelData.IsAdditiveLocation ? LevelController.currentLevelData.startPosition : LevelController.currentLevelData.positionInKennel;
    }

    public void Spawn()
    {
        SetToControllable();
    }
    public void Save()
    {
        Vector2 pos = transform.position;
        if (dataX == null)
        {
            dataX = Singleton<DBController>.Instance.GetParamData(SaveController.PLAYER_CONTROLLER_POSITION_X, LevelController.currentLevel);
        }
        if (dataY == null)
        {
            dataY = Singleton<DBController>.Instance.GetParamData(SaveController.PLAYER_CONTROLLER_POSITION_Y, LevelController.currentLevel);
        }
        // If there is still no DB record, a new one is created for this level.
        if (dataX == null)
        {
            dataX = new DBParametrData(SaveController.PLAYER_CONTROLLER_POSITION_X, LevelController.currentLevel);
        }
        if (dataY == null)
        {
            dataY = new DBParametrData(SaveController.PLAYER_CONTROLLER_POSITION_Y, LevelController.currentLevel);
        }
        // Writes only when the coordinate changed or the record's OID is -1, so an unmoved player
        // causes no DB write.
        if (dataX.FloatValue != pos.x || dataX.OID == -1)
        {
            dataX.FloatValue = pos.x;
            Singleton<DBController>.Instance.AddObject<DBParametrData>(dataX, false);
        }
        if (dataY.FloatValue != pos.y || dataY.OID == -1)
        {
            dataY.FloatValue = pos.y;
            Singleton<DBController>.Instance.AddObject<DBParametrData>(dataY, false);
        }

    }

    public bool OnSurface()
    {

        // Because of rounding, y must be at least 0.5: y = 0.4 rounds to 0 and counts as
        // underground.
        return (Mathf.RoundToInt(transform.position.y) > 0);
    }

    public void NewSave()
    {
        Save();
    }

    Coroutine poisonEffect;
    public void SetPoison(float timeActive, float deltaTime, float damag)
    {
        // Keeps the handle so DeactivePoison can stop it.
        poisonEffect = StartCoroutine(PoisonActive(timeActive, deltaTime, damag));
    }
    public void DeactivePoison()
    {
        if (poisonEffect != null)
            StopCoroutine(poisonEffect);
    }
    IEnumerator PoisonActive(float timeActive, float deltaTime, float damag)
    {
        float timeStart = Time.time;
        // Damage applies at once and then once per deltaTime until timeActive has passed;
        // timeActive 3 and deltaTime 1 give about three hits.
        while (timeStart + timeActive > Time.time)
        {
            Singleton<HealthController>.Instance.AddHealth(-damag);
            yield return new WaitForSeconds(deltaTime);
        }
    }

    /// <summary>
    /// Meets Healthable by forwarding to the shared HealthController.
    /// </summary>
    public void AddHealth(float value)
    {
        Singleton<HealthController>.Instance.AddHealth(value);
    }
}
