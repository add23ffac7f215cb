using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fire that lights the dark around it (a torch). While enabled it is one of LightController's
/// lights: it comes up over lightUpTime after being lit, flickers through a LightFault on the same
/// object, and goes out when disabled. Range is the radius drawn by the light shader, FactRange the
/// distance at which it really lights things (scare, items), maxRange the distance enemies keep from
/// it; Range and FactRange grow with the flame. It joins LightController in its first Update, once
/// every Awake has run.
/// </summary>
public class LighterBehaviour : MonoBehaviour
{
    public float maxRange = 4f;
    public List<GameObject> fireEffect = new List<GameObject>();

    [SerializeField] private float fullRange = 3f;
    [SerializeField] private float fullFactRange = 2f;
    [SerializeField] private float lightUpTime = 0.5f;

    private float power;
    private bool registered;

    public float Range
    {
        get { return fullRange * power; }
    }

    public float FactRange
    {
        get { return fullFactRange * power; }
    }

    public bool IsLightActive()
    {
        return isActiveAndEnabled;
    }

    private void OnEnable()
    {
        power = lightUpTime > 0 ? 0f : 1f;
        var fault = GetComponent<LightFault>();
        if (fault != null && fireEffect != null && fireEffect.Count > 0)
            fault.StartFault(this);
    }

    private void Update()
    {
        if (!registered)
            Register();
        if (power < 1f)
            power = Mathf.Min(1f, power + Time.deltaTime / lightUpTime);
    }

    private void OnDisable()
    {
        power = 0f;
        if (registered && Singleton<LightController>.Instance != null)
            Singleton<LightController>.Instance.RemoveLight(this);
        registered = false;
    }

    private void Register()
    {
        if (registered || Singleton<LightController>.Instance == null)
            return;
        Singleton<LightController>.Instance.AddLight(this);
        registered = true;
    }
}
