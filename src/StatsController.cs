/*
 * Shows short stat-warning animations on the HUD, throttled by two cooldowns that Update counts
 * down to zero. Cooldown (1 or 3 s) gates each Show method. FoodDamageCooldown (3 s) gates only
 * ChoiseShowAnim, which receives a flag mask of stats needing attention and shows one of them,
 * rotating after the one shown last. Most animation kinds have a pair of animators. Bag animations
 * draw from a pool that grows on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatsController : MonoBehaviour
{
    public static StatsController instance; //Attention singleton CANCER

    public float DamageCooldownMax;
    public float UniversalStatsCooldownMax;
    public float ScareCooldownMax;

    private float Cooldown = 0f; //это глобальный куд для всех анимаций в начале игры, если покажет одна покажут и остальные если турбульнут
    private float FoodDamageCooldown = 0f; //это кд для анимаций food/hp они вместе покажуются не выше этого времени

    public Animator damageAnimFirst;
    public Animator damageAnimSecond;

    public Animator hpAnimFirst;
    public Animator hpAnimSecond;

    public Animator foodAnimFirst;
    public Animator foodAnimSecond;

    public Animator EnergyAnimFirst;
    public Animator EnergyAnimSecond;

    public Animator ScareAnimFirst;
    public Animator ScareAnimSecond;

    public Animator EnemyAnimFirst;
    public Animator EnemyAnimSecond;

    public List<Animator> BagAnimlist;
    public GameObject damageAnimRed;

    private DateTime lastBagTime = DateTime.MinValue;

    /// <summary>
    /// Bit index of the last stat shown by rotation: 0 energy, 1 HP, 2 food; -1 means none yet, so
    /// the first pass starts at energy.
    /// </summary>
    private int currentParamAnim = -1;

    public bool logUpdate = false;


    /// <summary>
    /// main func that checking curent animation mask and show anatations by priority with cd 3s
    /// </summary>
    /// <param name="currentAnimations"></param>
    public void ChoiseShowAnim(AtTheSameTimeStats currentAnimations)
    {
        // Runs at most once every 3 s.
        if (FoodDamageCooldown > 0)
        {
            return;
        }

        int index = 0;
        // Checks the three bits starting after currentParamAnim and wrapping past 2. Example:
        // after HP (1), i runs 2, 3, 4, giving indices 2, 0, 1, i.e. FOOD, ENERGY, HP.
        for (int i = currentParamAnim + 1; i < currentParamAnim + 4; i++)
        {
            index = i;
            if (index < 0)
            {
                index = 0;
            }
            if (index > 2)
            {
                index -= 3;
            }
            // Only the first flagged stat in rotation order is shown.
            AtTheSameTimeStats currentAnim = GetEnum(1 << index);

            if ((currentAnimations & currentAnim) == currentAnim)
            {
                ShowAnim(currentAnim);
                return;
            }
        }
    }

    /// <summary>
    /// Maps a single stat bit to its show method; HP uses the damage animation.
    /// </summary>
    private void ShowAnim(AtTheSameTimeStats currentAnim)
    {
        switch (currentAnim)
        {
            case AtTheSameTimeStats.FOOD:                
                ShowFoodAnim(false);
                break;
            case AtTheSameTimeStats.HP:
                ShowDamageStatAnim();
                break;
            case AtTheSameTimeStats.ENERGY:
                ShowEnergyAnim();
                break;            
        }

        // Starts the 3 s gate checked at the top of ChoiseShowAnim.
        FoodDamageCooldown = 3.0f;
    }

    /// <summary>
    /// Converts a single bit (1, 2 or 4) back into the flags enum.
    /// </summary>
    private AtTheSameTimeStats GetEnum(int i)
    {
        return (AtTheSameTimeStats)Enum.ToObject(typeof(AtTheSameTimeStats), i);
    }

    /// <summary>
    /// Bit positions match currentParamAnim: ENERGY 0, HP 1, FOOD 2.
    /// </summary>
    [Flags]
    public enum AtTheSameTimeStats
    {
        ENERGY = 1,
        HP = 2,
        FOOD = 4,
    }

    public void ShowEnemyStatAnim()
    {
        if (!DeathContoller.Instance.IsAlive)
            return;
        if (SleepController.Instance.IsSleeping == true)
            return;
        if (Cooldown > 0f)
            return;
       
        // Enemy reactions use a shorter 1 s global cooldown and one of four random dog sounds.
        Cooldown = 1f;

        SoundsController.instance.PlaySoundUI(SoundsController.instance.GetRandomSoundType(AudioTypes.DOG_REACTION_1, AudioTypes.DOG_REACTION_2, AudioTypes.DOG_REACTION_3, AudioTypes.DOG_REACTION_4));
        Animator animator = EnemyAnimFirst.gameObject.activeInHierarchy == true ? EnemyAnimSecond : EnemyAnimFirst;

        animator.gameObject.SetActive(true);
        animator.Play("ScareStatAnim");
    }

    public bool ShowDamageStatAnim()
    {
        if (!DeathContoller.Instance.IsAlive)
            return false;

        if (Cooldown > 0f)
            return false;
        // The fear sound only plays while health is still positive.
        if (HealthController.Instance._Value > 0)
            SoundsController.instance.PlayDamageFear();

        damageAnimRed.gameObject.SetActive(true);
        VibroController.Vibro();

        Cooldown = 3f;
        // Uses whichever damage animator is not already playing, so a new hit can overlap one that
        // is still finishing.
        Animator animator = damageAnimFirst.gameObject.activeInHierarchy == true ? damageAnimSecond : damageAnimFirst;

        animator.gameObject.SetActive(true);
        animator.Play("DamageStatAnim");
        // Records HP as the last stat shown, so the next rotation starts from food.
        currentParamAnim = 1;
        return true;
    }

    public bool ShowFoodAnim(bool showForce = false)
    {
        if (!DeathContoller.Instance.IsAlive)
            return false;
        if (Cooldown > 0f)
            return false;

        if (SleepController.Instance.IsSleeping == true)
            return false;

        Cooldown = 1f;
        Animator animator = foodAnimFirst.gameObject.activeInHierarchy == true ? foodAnimFirst : foodAnimSecond;

        animator.gameObject.SetActive(true);
        animator.Play("universalStatUp");
        currentParamAnim = 2;

        return true;
    }

    /// <summary>
    /// Unlike energy, food and damage, it does not update currentParamAnim, so it has no effect on
    /// the rotation.
    /// </summary>
    public void ShowHPAnim(bool showForce)
    {
        if (!DeathContoller.Instance.IsAlive)
            return;
        if (Cooldown > 0f)
            return;
        
        Cooldown = 3f;
        Animator animator = hpAnimFirst.gameObject.activeInHierarchy == true ? hpAnimFirst : hpAnimSecond;

        animator.gameObject.SetActive(true);
        animator.Play("universalStatUp");
    }

    public void ShowEnergyAnim()
    {
        if (!DeathContoller.Instance.IsAlive)
            return;       
        if (Cooldown > 0f)
            return;

        Cooldown = 3f;
        Animator animator = EnergyAnimFirst.gameObject.activeInHierarchy == true ? EnergyAnimFirst : EnergyAnimSecond;

        animator.gameObject.SetActive(true);
        animator.Play("universalStatUp");
        currentParamAnim = 0;        
    }

    public void ShowScareAnim()
    {
        if (!DeathContoller.Instance.IsAlive)
            return;
        if (SleepController.Instance.IsSleeping == true)
            return;
        if (Cooldown > 0f)
            return;
     
        Cooldown = 3f;

        Animator animator = ScareAnimFirst.gameObject.activeInHierarchy == true ? ScareAnimFirst : ScareAnimSecond;

        animator.gameObject.SetActive(true);
        animator.Play("ScareStatAnim");
    }

    public void ShowBag()
    {
        if (!DeathContoller.Instance.IsAlive)
        {
            return;
        }

        if (SleepController.Instance.IsSleeping == true)
        {
            return;
        }

        if (Cooldown > 0f)
        {
            return;
        }
        
        Cooldown = 3f;
        var animator = GetBagAnimator();
        animator.gameObject.SetActive(true);
        animator.Play("ScareStatAnim");
        lastBagTime = UnbiasedTime.UtcNow();
    }

    /// <summary>
    /// Requires at least one entry in BagAnimlist, since it is used as the template for clones.
    /// </summary>
    private Animator GetBagAnimator()
    {
        // Reuses the first animator whose object is inactive.
        Animator animator = BagAnimlist.FirstOrDefault(animItr => !animItr.gameObject.activeInHierarchy);
        if (animator != null)
        {
            return animator;
        }
        else
        {
            // When every pooled animator is busy, it clones the first one under the same parent
            // and keeps the clone, so the pool ends up as large as the most bags shown at once.
            animator = Instantiate(BagAnimlist.FirstOrDefault().gameObject).GetComponent<Animator>();

            animator.transform.SetParent(BagAnimlist.FirstOrDefault().transform.parent);
            BagAnimlist.Add(animator);

            return animator;
        }
    }

    /// <summary>
    /// Both timers are clamped at zero so the "&gt; 0" checks end exactly.
    /// </summary>
    private void Update()
    {
        if (Cooldown > 0f)
        {
            Cooldown -= Time.deltaTime;
            if (Cooldown < 0f)
                Cooldown = 0f;
        }

        if (FoodDamageCooldown > 0f)
        {
            FoodDamageCooldown -= Time.deltaTime;
            if (FoodDamageCooldown < 0f)
                FoodDamageCooldown = 0f;
        }
    }

    /// <summary>
    /// The static instance points to whichever controller woke last.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }
}
