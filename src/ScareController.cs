/*
 * Holds the fear meter as a circle bar whose value is 1 minus the fear passed in, so 1 means calm.
 * Awake checks both references, loads upgrade slot 6 and starts a loop that animates the bar,
 * vibrates and starts the fear tutorial while the value is below 0.2. After loading finishes, a
 * second loop takes one health point every half second while the bar is at or below 0.01.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Диапазон от 1 до 0
/// </summary>
public class ScareController : Singleton<ScareController>
{
    public CircleBarBehaviour Bar;
    public UpgradeWindowPanel Upgrader;

    private const int SCARE_U_KEY = 6;

    public ScareController()
    {
        Instance = this;
    }

    protected override void Awake()
    {
        base.Awake();

        // Missing references fail at Awake instead of on first use.
        if (Bar == null)
            throw new NullReferenceException("Bar");
        if (Upgrader == null)
            throw new NullReferenceException("Upgrader");

        Upgrader.Load(SCARE_U_KEY);
        StartCoroutine(ScaleFear());
    }

    [ExEvent.ExEventHandler(typeof(ApplicationEvents.OnFinishLoad))]
    public void OnFinishLoad(ApplicationEvents.OnFinishLoad e)
    {
        StartCoroutine(ScareTimer());
    }

    private IEnumerator ScaleFear()
    {
        while (true)
        {
            if (GetScare() < 0.2f)
            {
                if (CanDig())
                {
                    VibroController.Vibro();
                }
                if (IngameTutorial.instance!=null)
                {
                    IngameTutorial.StartTutorial(IngameTutorialTypes.FEAR);
                }
                yield return StartCoroutine(Bar.ScaleOverTime());

                yield return new WaitForSeconds(1f);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    public bool CanDig()
    {

        // Above 0.01 digging is allowed; ScareTimer and GetDigDamage use the same threshold to
        // apply damage.
        return (Bar.Value > 0.01f);

    }

    public void SetScare(float value)
    {
        value = 1f - value;
        Bar.SetValue(value, false, false);
        // The bar glows once its value falls under 0.1, meaning fear above 0.9.
        Bar.Glow(value < 0.1f);
    }

    public float GetScare()
    {
        return Bar.Value;
    }

    private void OnUpgradeScare()
    {
        // An upgrade resets the bar to full.
        SetScare(0f);
    }

    void OnEnable()
    {
        Upgrader.OnUpgrade += OnUpgradeScare;
    }

    void OnDisable()
    {
        Upgrader.OnUpgrade -= OnUpgradeScare;
    }

    public void Save()
    {
        Upgrader.Save();
    }

    public float GetDigDamage(bool digDown)
    {
        if(CanDig())
        {
            return 0;
        }
        BlockController bc = MapController.getBC(PlayerController.Instance.transform.position);
        if(bc == null)
        {
            return 0f;
        }
        int deep = (int)bc.Position.y;
        return HealthController.GetDamageForFearDig(deep);
    }

    private IEnumerator ScareTimer()
    {
        HealthController hc = Singleton<HealthController>.Instance;
        while(true)
        {
            if(!CanDig())
            {
                hc.AddHealth(-1f);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
