/*
 * Drains the dog's food and energy on a fixed tick once loading finishes, and takes health when
 * the dog is starving while active. Start turns per-second rates from the health and energy
 * controllers into per-tick amounts. The OnFinishLoad event starts Timer, which on each tick
 * clears the animation flags, runs FoodDecrease and then EnergyDecrease, and passes the collected
 * flags to StatsController to choose which stat animations to show. Both decrease methods set bits
 * in the shared currentAnimations field, so they must run between that reset and the
 * ChoiseShowAnim call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExEvent;
using ApplicationEvents;

public class ParamsDecreaser : EventBehaviour
{
    /// <summary>
    /// Ticks per second. Per-second rates are divided by it, so it must be non-zero; with 4 the
    /// timer waits 0.25 s and each tick applies a quarter of each rate.
    /// </summary>
    public float frequency;

    float hpLostIfHungry;
    float energyLost;

    /// <summary>
    /// Flags for the stats whose animations should show this tick.
    /// </summary>
    StatsController.AtTheSameTimeStats currentAnimations;

    void Start()
    {
        hpLostIfHungry = HealthController.Instance.healthDecreaseIfHungrey / frequency;
        energyLost = EnergyController.Instance.lostEnergyPerSecond / frequency;
    }
    [ExEventHandler(typeof(OnFinishLoad), false)]
    public void OnFinishLoad(ApplicationEvents.OnFinishLoad e)
    {
        StartCoroutine(Timer());
    }
    IEnumerator Timer()
    {
        float waitTime = 1 / frequency;
        while (true)
        {
            currentAnimations = 0;

            FoodDecrease();

            EnergyDecrease();

            StatsController.instance.ChoiseShowAnim(currentAnimations);

            yield return new WaitForSeconds(waitTime);
        }
    }
    void FoodDecrease()
    {
        // Applies this tick's food loss. The second argument is false only while the dog is
        // sleeping in the house.
        FoodController.Instance.AddFood(FoodController.Instance.GetValueForFoodLost(), !(SleepController.Instance.IsSleeping && SleepController.Instance.IsSleepingHouse), false);

       
        // Below a quarter of maximum food the food animation is shown; for example, 20 of 100
        // gives 0.2.
        if (FoodController.Instance.Value / FoodController.Instance.Upgrader.GetMaxValue() < 0.25f/*25% */)
        {
            if (FoodController.Instance.Value <= 0)
            {
                // At zero food, digging, climbing or running costs health. The early return skips
                // the plain food animation call and flags both food and health instead.
                if (DogBehaviour.instance.state == MovementState.Dig || DogBehaviour.instance.state == MovementState.Climb || DogBehaviour.instance.state == MovementState.Run)
                {
                    HealthController.Instance.AddHealth(-hpLostIfHungry, false);

                    currentAnimations |= StatsController.AtTheSameTimeStats.FOOD;
                    currentAnimations |= StatsController.AtTheSameTimeStats.HP;
                    return;
                }
            }
            StatsController.instance.ShowFoodAnim(false);
            currentAnimations |= StatsController.AtTheSameTimeStats.FOOD;
        }
    }
    void EnergyDecrease()
    {
        // Energy queued elsewhere is applied once and then zeroed, so the next tick does not add
        // it again.
        if (EnergyController.Instance.AddEnergyInNextTimerIteration != 0)
        {
            EnergyController.Instance.AddEnergy(EnergyController.Instance.AddEnergyInNextTimerIteration, false);
            EnergyController.Instance.AddEnergyInNextTimerIteration = 0;
        }

        // Picks this tick's change. Sleeping restores RES_IN_SEC per second, digging drains at the
        // dig rate, and any other state drains the normal per-tick loss.
        if (DeathContoller.Instance.IsAlive)
        {
            /// energy
            float addEnergy = SleepController.Instance.IsSleeping ? SleepController.Instance.IsSleepingHouse ? EnergyController.RES_IN_SEC / frequency : 
                (PlayerController.Instance.transform.position.y > 0.8f ? EnergyController.RES_IN_SEC / frequency : EnergyController.RES_IN_SEC / frequency ) : 
                (DogBehaviour.instance.state == MovementState.Dig) ? -EnergyController.Instance.lostEnergyDigPerSecond / frequency : 
                (SlowDogController.IsSlowDog() ? -energyLost : -energyLost);



            // While sleeping, the timer gets the seconds until energy is full: missing energy
            // divided by the per-second gain, so 60 missing at 2 per second gives 30.
            if (SleepController.Instance.IsSleeping)
                EnergyController.Instance.timer.UpdateTimer((EnergyController.Instance.Upgrader.GetMaxValue() - EnergyController.Instance.Value) / (addEnergy * frequency));

            //уменьшение скорости потери энергии
            if (addEnergy < 0 && BuffController.Instance.CanPlayOn5MinuteMore())
            {
                // With the buff, drain is recomputed so that a full bar lasts longer by the
                // modifier in minutes. For example, max 100, a drain of -0.5 per tick and
                // frequency 2 give 100 s; a modifier of 1 makes it 160 s, so the new drain is
                // about -0.31 per tick.
                float newLooseTime = EnergyController.Instance.Upgrader.GetMaxValue() / (addEnergy * frequency);
                newLooseTime = Mathf.Abs(newLooseTime);

                float notModifedLoose = newLooseTime + (BuffController.Instance.GetEnergyDegreeModify() * 60);

                addEnergy = -(EnergyController.Instance.Upgrader.GetMaxValue() / notModifedLoose) / frequency;
            }

            EnergyController.Instance.AddEnergy(addEnergy * EnergyController.Instance.testEnergymodify, false);

            // The energy animation is flagged only when energy is empty.
            if (EnergyController.Instance.Value <= 0)
            {
                currentAnimations |= StatsController.AtTheSameTimeStats.ENERGY;
            }
        }       
    }

}
