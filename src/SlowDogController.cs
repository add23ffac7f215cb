/*
 * Shows the dog as slowed by low food, health or energy. A gray overlay's material receives the
 * dog's position and a range that shrinks or grows. Check switches the slow sound only when the
 * state flips. Update then moves the range at one unit per second toward MinFadeRange while slow,
 * or back toward MaxFadeRange when not.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class SlowDogController : MonoBehaviour {

    public static SlowDogController instance;

    EnergyController Energy;
    FoodController Food;
    HealthController Health;
    DeathContoller Death;

    Transform dogT;

    bool isSlowNow = false;

	public Material FadeGrayMaterial;
	public GameObject fadeGO;

    public float MaxFadeRange;
	public float MinFadeRange;
	public float CurrentFadeRange;

	void Awake()
	{
		instance = this;

		Energy = Singleton<EnergyController>.Instance;
		Food = Singleton<FoodController>.Instance;
		Health = Singleton<HealthController>.Instance;
		Death = Singleton<DeathContoller>.Instance;
	}

	void Start()
	{
		dogT = Singleton<PlayerController>.Instance.transform;

		// Copies the assigned material so the per-frame SetVector calls change only this overlay's
		// copy.
		FadeGrayMaterial = new Material(FadeGrayMaterial);
		fadeGO.GetComponent<Image>().material = FadeGrayMaterial;

		FadeGrayMaterial.renderQueue = Singleton<LightController>.Instance.GetComponent<Image>().defaultMaterial.renderQueue;
	}

    public void Check()
    {
        if (IsSlowDog())
        {
            if (isSlowNow)
                return;
            isSlowNow = true;
            SoundsController.instance.SetSlowSound(true);
        }
        else
        {
            if (!isSlowNow)
                return;
            isSlowNow = false;
            SoundsController.instance.SetSlowSound(false);
        }
    }

    void Update()
    {
		// isSlowNow changes only in Check, so the overlay follows the last Check rather than the
		// live stats.
		if (isSlowNow)
		{
			CurrentFadeRange -= Time.deltaTime;
			if (CurrentFadeRange < MinFadeRange)
				CurrentFadeRange = MinFadeRange;
			// For example, if the range starts at Max 3 with Min 1, the overlay appears on the
			// first slow frame and the range reaches 1 after two seconds.
			if (CurrentFadeRange < MaxFadeRange)
			{
				if (!fadeGO.activeSelf)
					fadeGO.SetActive(true);
			}
			Vector3 pos = dogT.position;
			FadeGrayMaterial.SetVector("_Point", new Vector4(pos.x, pos.y - 0.2f, 0, CurrentFadeRange));
		}
		else
		{
			// Recovery stops and the overlay turns off once the range is back at MaxFadeRange; the
			// last step can pass it by up to one frame's deltaTime.
			if (CurrentFadeRange >= MaxFadeRange)
			{
				if (fadeGO.activeSelf)
					fadeGO.SetActive(false);
				return;
			}

			CurrentFadeRange += Time.deltaTime;
			Vector3 pos = dogT.position;
			FadeGrayMaterial.SetVector("_Point", new Vector4(pos.x, pos.y - 0.2f, 0, CurrentFadeRange));
		}
    }

    public static bool IsSlowDog()
    {
        return Singleton<FoodController>.Instance.IsUnderBoundaryValue(true) || Singleton<HealthController>.Instance.IsUnderBoundaryValue() || Singleton<EnergyController>.Instance.IsUnderBoundaryValue(true);
    }
}
