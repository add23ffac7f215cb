/*
 * Draws a darkness mask whose lit circle follows the player. Each frame Update eases the circle's
 * radius toward a target from GetRad, which depends on the player's depth, Upgrader's max value
 * and a buff modifier. It writes that radius to LightMaterial's "_Point", packs up to seven
 * on-screen registered lights into a texture for the same material, and shows or hides watched
 * items that fall inside the player circle or a visible light. A second material, LightMaterialUI
 * on uilightGO, is animated by coroutines that close and reopen a circle for popup windows, the
 * tutorial ending and death. Awake must run first: it creates both materials and loads Upgrader.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class LightController : Singleton<LightController>
{
    public Camera standartCanvas;
    public Camera popupAlertCamera;
    public LightController()
    {
        Singleton<LightController>.Instance = this;
    }

    /// <summary>
    /// Every light registered through AddLight and RemoveLight; UpdateLights picks the on-screen
    /// subset from this list.
    /// </summary>
    private List<LighterBehaviour> LightsWithR = new List<LighterBehaviour>();
    private float lighters = 1f;

    public Material LightMaterial;
    public Material LightMaterialUI;
    public Material LightMaterialPrefab;
    public Material LightMaterialUIPrefab;

    public Image[] lightShadows;
    public Image[] lightUIShadows;

    public UpgradeWindowPanel Upgrader;

    private const int EYE_U_KEY_ID = 5;

    bool sleepingLight;
    float sleepingRad;
    bool sleepingCorountineIsWorking = false;

    public DeathContoller deathController;
    public SleepController sleepController;

    private float windowAnimTime = 0.615f;

    public float deathTime;
    public bool deathCoroutine = false;

    public float maxUIRange = 17f;

    public GameObject uilightGO;

    void Awake()
    {
        // The materials are runtime copies of the prefab materials, so the SetVector and
        // SetTexture calls below change only these instances.
        LightMaterial = new Material(LightMaterialPrefab);
        LightMaterialUI = new Material(LightMaterialUIPrefab);
        // Needs an Image component on this GameObject and on uilightGO; their default materials
        // supply the render queue.
        LightMaterial.renderQueue = GetComponent<Image>().defaultMaterial.renderQueue;
        LightMaterialUI.renderQueue = uilightGO.GetComponent<Image>().defaultMaterial.renderQueue;
        for (int i = 0; i < lightShadows.Length; ++i)
        {
            lightShadows[i].material = LightMaterial;
        }
        for (int i = 0; i < lightUIShadows.Length; ++i)
        {
            lightUIShadows[i].material = LightMaterialUI;
        }
        if(Upgrader == null)
        {
            throw new NullReferenceException("Upgrader");
        }
        // Loading here gives GetRad its upgrade value before the first Update.
        Upgrader.Load(EYE_U_KEY_ID);
    }

    public void Save()
    {
        Upgrader.Save();
    }

    /// <summary>
    /// Closes the UI circle from maxUIRange to 0 at the player's live position over deathTime
    /// seconds. If the player is then dead and DieToKennel succeeds, it reopens the circle toward
    /// the depth radius from GetRad. Clearing deathCoroutine ends it at its next frame check.
    /// </summary>
    IEnumerator DeathCoroutine()
    {
        uilightGO.SetActive(true);

        Transform tpos = PlayerController.Instance.transform;

        float t = 0f;
        // This local lastRad hides the field of the same name, so the radius used by Update is not
        // touched here.
        float lastRad = maxUIRange;
        while (t < 1f)
        {

            if (!deathCoroutine)
            {
                yield break;
            }
            // With deathTime 2 at 60 fps, t grows by about 0.0083 a frame, so each phase takes
            // about 120 frames.
            t += Time.deltaTime / deathTime;
            float rad = Mathf.Lerp(lastRad, 0f, t);
            LightMaterialUI.SetVector("_Point", new Vector4(tpos.position.x, tpos.position.y, 0, rad));
            yield return 0f;
        }
        if(!DeathContoller.Instance.IsAlive)
        {
            if (!DeathContoller.Instance.DieToKennel())
            {
                yield break;
            }
            DeathContoller.Instance.StartDeathCoroutine();
            t = 0f;
            lastRad = maxUIRange;
            while (t < 1f)
            {

                if (!deathCoroutine)
                {
                    yield break;
                }
                t += Time.deltaTime / deathTime;
                float rad = Mathf.Lerp(0f, GetRad(tpos.position.y), t);
                LightMaterialUI.SetVector("_Point", new Vector4(tpos.position.x, tpos.position.y, 0, rad));
                yield return 0f;
            }
        }
        deathCoroutine = false;
        uilightGO.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {
        uilightGO.SetActive(false);
    }

    public void ShowCollectionWindow(Action onEndAction)
    {
        StartCoroutine(WindowShowCoroutine(onEndAction));
    }

    public void ShowTutorialLight()
    {
        StartCoroutine(TutorialFinalShowCoroutine());
    }

    IEnumerator TutorialFinalShowCoroutine()
    {
        uilightGO.SetActive(true);

        // The position is captured once, so the circle stays put while the player moves. uilightGO
        // is left active and the circle stays at radius 0.
        Vector2 pos = PlayerController.Instance.transform.position;
        float t = 0f;
        float lastRad = maxUIRange;
        while (t < 1f)
        {

            // 0.615 × 4 gives about 2.46 seconds to close.
            t += Time.deltaTime / (windowAnimTime * 4);
            float rad = Mathf.Lerp(lastRad, 0f, t);
            LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0, rad));
            yield return 0f;
        }
    }

    public void HideCollectionWindow(Action onEndAction)
    {
        // Stops the show, tutorial and death coroutines on this component, so only one routine
        // writes LightMaterialUI's "_Point".
        StopAllCoroutines();
        StartCoroutine(WindowHideCoroutine(onEndAction));
    }

    /// <summary>
    /// Closes the circle from 12 to 0 in 0.615 s, runs onEndAction while the screen is fully
    /// covered, then reopens it to 12 over 1.23 s at the position captured at the start.
    /// </summary>
    IEnumerator WindowShowCoroutine(Action onEndAction)
    {
        uilightGO.SetActive(true);

        Vector2 pos = PlayerController.Instance.transform.position;

        SoundsController.instance.PlaySoundUI(AudioTypes.POPUP_APPEAR);

        float t = 0f;
        while (t < 1f)
        {

            t += Time.deltaTime / windowAnimTime;
            float rad = Mathf.Lerp(12f, 0f, t);
            LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0, rad));
            yield return 0f;
        }
        if (onEndAction != null)
        {
            onEndAction();
        }
        t = 0f;
        while (t < 1f)
        {

            t += Time.deltaTime / (windowAnimTime * 2);
            float rad = Mathf.Lerp(0f, 12f, t);
            LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0, rad));
            yield return 0f;
        }
        deathCoroutine = false;
        uilightGO.SetActive(false);

        updatePos = PlayerController.Instance.transform.position;
        updateRad = lastRad;
        lastRad = updateRad;
        // Calling Update directly rewrites the world light material in the same frame that the
        // overlay is hidden.
        Update();
    }

    IEnumerator WindowHideCoroutine(Action onEndAction)
    {
        uilightGO.SetActive(true);

        SoundsController.instance.PlaySoundUI(AudioTypes.POPUP_DISAPPEAR);

        Transform tpos = PlayerController.Instance.transform;
        float t = 0f;
        while (t < 1f)
        {

            t += Time.deltaTime / windowAnimTime;
            float rad = Mathf.Lerp(12f, 0f, t);
            LightMaterialUI.SetVector("_Point", new Vector4(tpos.position.x, tpos.position.y, 0, rad));
            yield return 0f;
        }
        if (onEndAction != null)
        {
            onEndAction();
        }
        SoundsController.instance.OnWindoworPauseClose(false);

        t = 0f;
        // Sets the field to the target radius for the current depth, so the world light starts
        // from there instead of easing out from an older value.
        lastRad = GetRad(tpos.position.y);
        while (t < 1f)
        {

            t += Time.deltaTime / windowAnimTime;
            float rad = Mathf.Lerp(0f, 12f, t);
            LightMaterialUI.SetVector("_Point", new Vector4(tpos.position.x, tpos.position.y, 0, rad));
            yield return 0f;
        }
        deathCoroutine = false;
        uilightGO.SetActive(false);

        updatePos = PlayerController.Instance.transform.position;
        updateRad = lastRad;
        lastRad = updateRad;
        Update();
    }

    public void StartDieLight()
    {
        deathCoroutine = true;
        StartCoroutine(DeathCoroutine());
    }

    public void StopDieLight()
    {
        // The running DeathCoroutine checks this flag every frame and exits once it is false.
        deathCoroutine = false;
        StopCoroutine(DeathCoroutine());
        uilightGO.SetActive(false);
    }

    public void EnableSleepGO()
    {

    }

    bool sleep = false;

    private float GetSleepRad()
    {
        sleep = SleepController.Instance.IsSleeping || !DeathContoller.Instance.IsAlive;
        // The radius is the same constant whether the player is sleeping or dead.
        return SLEEP_RAD;
    }

    public const float SLEEP_RAD = 0.7f;

    const float THRESHOLD = 10f;
    Vector2 updatePos;
    float updateRad;
    private float lastRad = 12f;
    /// <summary>
    /// The lerp factor deltaTime × 5 moves the radius about 8% of the remaining gap per frame at 60
    /// fps. The lights texture and item visibility are also rebuilt every frame.
    /// </summary>
    void Update()
    {


            updatePos = PlayerController.Instance.transform.position;

            updateRad = Mathf.Lerp(lastRad, GetRad(updatePos.y), Time.deltaTime * 5f);
            lastRad = updateRad;
            LightMaterial.SetVector("_Point", new Vector4(updatePos.x, updatePos.y, 0, lastRad));
            UpdateLights();
            CheckItems();
        
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Maps the shader radius lastRad to a world distance for item checks, piecewise linear:
    /// 0.7→0.95, 2.65→2.25, 8.4→4.5, 14.4→6. Mathf.Lerp clamps, so values outside that span stay at
    /// 0.95 or 6. Example: lastRad 5 gives (5−2.65)/5.75 ≈ 0.41, so about 3.17.
    /// </summary>
    float FactRad
    {
        get
        {
            if (lastRad < 2.65f)
            {

                return Mathf.Lerp(0.95f, 2.25f, (lastRad - SLEEP_RAD) / 1.95f);
            }
            else if (lastRad < 8.4f)
            {
                return Mathf.Lerp(2.25f, 4.5f, (lastRad - 2.65f) / (8.4f - 2.65f));
            }
            else return Mathf.Lerp(4.5f, 6f, (lastRad - 8.4f) / (14.4f - 8.4f));
        }
    }
    /// <summary>
    /// The capacity of 7 matches the cap used in UpdateLights.
    /// </summary>
    List<LighterBehaviour> visibleLights = new List<LighterBehaviour>(7);
    HashSet<ItemBehaviour> lookingItems = new HashSet<ItemBehaviour>();
    bool checkNullItems = false;

    /// <summary>
    /// Calls ShowByVisible or HideByVisible only when an item's ShowedByLight state differs from
    /// whether it is currently in range.
    /// </summary>
    void CheckItems()
    {
        foreach (var item in lookingItems)
        {
            if (item == null)
            {
                checkNullItems = true;
                continue;
            }
            if (ItemInRad(item))
            {
                if (!item.ShowedByLight)
                {
                    item.ShowByVisible();
                }
            }
            else
            {
                if (item.ShowedByLight)
                {
                    item.HideByVisible();
                }
            }
        }
        // Removing null is deferred until after the loop, because changing a HashSet inside
        // foreach throws.
        if (checkNullItems)
        {
            checkNullItems = false;
            lookingItems.Remove(null);
        }

    }

    /// <summary>
    /// An item is in range within FactRad + 0.5 of the player, or within FactRange + 0.5 of a light
    /// in visibleLights. Off-screen lights that UpdateLights skipped are not considered.
    /// </summary>
    bool ItemInRad(ItemBehaviour item)
    {
        float rad = FactRad;
        if (Vector3.Distance(item.inBlock.Position, PlayerController.Instance.transform.position) <= rad + 0.5f)
            return true;
        if (LightsWithR.Count <= 0)
            return false;
        for (int i = 0; i < visibleLights.Count; i++)
        {
            if (Vector3.Distance(item.inBlock.Position, visibleLights[i].transform.position) <= visibleLights[i].FactRange + 0.5f)
                return true;
        }
        return false;
    }

    /// <summary>
    /// When the app is paused, the player is alive, not in the air, and sleeping on pause is
    /// allowed, the death overlay is cancelled and the world radius drops straight to SLEEP_RAD.
    /// Update then eases it back out on resume.
    /// </summary>
    private void OnApplicationPause(bool value)
    {
        if (value)
        {
            if (!DeathContoller.Instance.IsAlive)
            {
                return;
            }
            if (DogBehaviour.instance.InAir())
            {
                return;
            }
            if (!SleepController.CanSleepOnPause())
            {
                return;
            }

            Vector2 pos = PlayerController.Instance.transform.position;

            if (deathCoroutine)
            {
                StopCoroutine(DeathCoroutine());
                deathCoroutine = false;
                LightMaterialUI.SetVector("_Point", new Vector4(pos.x, pos.y, 0, maxUIRange));
                uilightGO.SetActive(false);
            }
            lastRad = SLEEP_RAD;

            LightMaterial.SetVector("_Point", new Vector4(pos.x, pos.y, 0, lastRad));
        }
    }

    /// <summary>
    /// While sleeping, returns SLEEP_RAD. Above y = −1, the radius is a lerp from 2.65 to 14.4 over
    /// y in [−1, 1], so y = 0 gives about 8.53. Below that, (15 − 2(|y| − addition)) / 5 is floored
    /// at 1 and capped at 2.65. Example: y = −5 with addition 2 gives 1.8, and y = −10 gives −0.2,
    /// floored to 1.
    /// </summary>
    float GetRad(float yPos)
    {

        if (SleepController.Instance.IsSleeping)
        {
            return GetSleepRad();
        }
        float lightAddition =
        (Upgrader.GetMaxValue() * BuffController.Instance.GetDogLightModify())
        ;
        float inDarkRad = Mathf.Max(1f, (15f - 2f * (Mathf.Abs(yPos) - lightAddition)) / 5f);
        if (yPos > -1f)
        {
            inDarkRad = Mathf.Lerp(2.65f, 14.4f, (yPos + 1f) / 2f);
        }
        else if (inDarkRad > 2.65f)
        {
            inDarkRad = 2.65f;
        }
        return inDarkRad;
    }

    public bool IsActiveTorchNearPlayer(Vector2 pos)
    {
        // Checks every registered light against its Range, not only the visible ones.
        return LightsWithR.Any(light => Vector2.Distance(light.transform.position, pos) <= light.Range);
    }
    public LighterBehaviour GetNearestFire()
    {
        return GetNearestFire(PlayerController.Instance.transform.position);
    }
    /// <summary>
    /// Considers only lights strictly closer than their FactRange and returns null if there are
    /// none. Under strict comparison, the earliest of equally distant lights is kept.
    /// </summary>
    public LighterBehaviour GetNearestFire(Vector3 pos)
    {
        float nearestDist = float.MaxValue;
        float curDist = float.MaxValue;
        LighterBehaviour nearest = null;
        foreach (var fire in LightsWithR)
        {
            curDist = Vector2.Distance(fire.transform.position, pos);
            if (curDist < nearestDist && curDist < fire.FactRange)
            {
                nearest = fire;
                nearestDist = Vector2.Distance(fire.transform.position, pos);
            }
        }
        return nearest;
    }
    public void AddLight(LighterBehaviour r)
    {
        // This is a List, so the same light can be added twice; RemoveLight drops one occurrence
        // per call.
        LightsWithR.Add(r);
        UpdateLights();
    }

    public void RemoveLight(LighterBehaviour r)
    {
        LightsWithR.Remove(r);
        UpdateLights();
    }

    public void UpdateLights()
    {
        if (LightsWithR.Count > 0)
        {
            // The camera view is widened by THRESHOLD (10) on each side. Example: orthographic
            // size 5 at 16:9 gives a 17.8 × 10 view, so the test rect is about 37.8 × 30.
            float height = 2f * Camera.main.orthographicSize;
            float width = height * Camera.main.aspect;
            Rect screen = new Rect(Camera.main.transform.position.x - width * .5f - THRESHOLD,
                Camera.main.transform.position.y - height * .5f - THRESHOLD, width + THRESHOLD * 2f,
                height + THRESHOLD * 2f);
            visibleLights.Clear();
            for (int i = 0; i < LightsWithR.Count; ++i)
            {
                // Each light is treated as a maxRange-sided square centred on it. At most seven
                // lights are kept, in list order.
                if (
                    screen.Overlaps(new Rect(LightsWithR[i].transform.position.x - LightsWithR[i].maxRange / 2f,
                        LightsWithR[i].transform.position.y - LightsWithR[i].maxRange / 2f, LightsWithR[i].maxRange,
                        LightsWithR[i].maxRange)))
                {
                    visibleLights.Add(LightsWithR[i]);
                    if (visibleLights.Count >= 7) break;
                }
            }
            int size = visibleLights.Count;
            if (size > 0)
            {
                // Uses three texels per light, holding x, y and Range, so the shader reads the
                // light at index i from rows 3i to 3i+2.
                Texture2D LightsData = new Texture2D(1, size * 3, TextureFormat.RGBA32, false);
                for (int i = 0; i < size; ++i)
                {
                    LightsData.SetPixel(0, i * 3, EncodeToColor(visibleLights[i].transform.position.x));
                    LightsData.SetPixel(0, i * 3 + 1, EncodeToColor(visibleLights[i].transform.position.y));
                    LightsData.SetPixel(0, i * 3 + 2, EncodeToColor(visibleLights[i].Range));
                }
                LightsData.Apply();
                // A new texture is created on every call, so the previous one is destroyed before
                // it is replaced.
                Destroy(LightMaterial.GetTexture("_Lights"));
                LightMaterial.SetInt("_LightsSize", size);
                LightMaterial.SetTexture("_Lights", LightsData);
            }
            else
            {
                LightMaterial.SetInt("_LightsSize", 0);
            }
        }
        else
        {
            LightMaterial.SetInt("_LightsSize", 0);
        }
    }

    /// <summary>
    /// Packs a float with |f| ≤ 255 into RGBA bytes: sign (0 when Mathf.Sign is 1, else 255),
    /// integer part, first two decimals, next two decimals. Example: −3.1415 gives about (255, 3,
    /// 14, 15); float rounding can shift the last digit.
    /// </summary>
    Color EncodeToColor(float f)
    {
        if (Mathf.Abs(f) > 255f)
        {
            throw new Exception("Encoded number > 255");
        }
        byte value0 = (byte)(Mathf.Sign(f) == 1f ? 0 : 255);
        byte value1 = (byte)Math.Abs((int)f);
        float last;
        byte value2 = GetNextByte(f, out last);
        byte value3 = GetNextByte(last, out last);
        return new Color32(value0, value1, value2, value3);
    }

    /// <summary>
    /// Drops the integer part, then reads two decimal digits into a value from 0 to 99. It returns
    /// the leftover fraction so the next call continues with the following two digits.
    /// </summary>
    public static byte GetNextByte(float floatIn, out float floatOut)
    {
        floatIn = Mathf.Abs(floatIn);
        floatIn -= (int)floatIn;

        byte value = 0;
        for (int i = 0; i < 2; ++i)
        {
            floatIn *= 10f;
            var first = (int)floatIn;
            floatIn -= first;
            if (value != 0)
            {
                value *= 10;
            }
            value += (byte)first;
        }
        floatOut = floatIn;
        return value;
    }

    /// <summary>
    /// Checks against maxRange of every registered light, including lights off screen.
    /// </summary>
    public bool IsNearEnemyLight(Vector3 position)
    {
        for (int i = 0; i < LightsWithR.Count; i++)
        {
            if (Vector2.Distance(LightsWithR[i].transform.position, position) <= LightsWithR[i].maxRange)
                return true;
        }
        return false;
    }
    public void StartLookOnItem(ItemBehaviour item)
    {
        // Adding an item that is already in the HashSet has no effect.
        lookingItems.Add(item);
    }

    public void StopLookOnItem(ItemBehaviour item)
    {
        if (lookingItems.Contains(item))
            lookingItems.Remove(item);
    }
}
