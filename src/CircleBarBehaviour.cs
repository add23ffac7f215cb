using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A round HUD bar (energy, food, health, fear, bag). Value is the stored fraction and changes at
/// once, since the controllers keep their stat in it (it may pass 1 for energy bought over the
/// limit); the fill image follows it, at once when instant, else at fillSpeed per second. Glow
/// shows the warning glow. autoSave asks for a full save when a low value keeps dropping: at most
/// every autoSaveInterval seconds, not while loading, in the tutorial, during a save or while the
/// dog digs.
/// </summary>
public class CircleBarBehaviour : MonoBehaviour
{
    public Image fill;
    public GameObject glow;
    public float fillSpeed = 1f;
    public float pulseScale = 1.2f;
    public float pulseTime = 0.4f;
    public float autoSaveInterval = 10f;

    private float value;
    private float shownValue;
    private float lastAutoSaveTime = float.MinValue;

    public float Value
    {
        get { return value; }
    }

    public void SetValue(float v, bool instant = false, bool autoSave = false)
    {
        value = Mathf.Max(0f, v);
        if (instant || !isActiveAndEnabled)
        {
            shownValue = Mathf.Clamp01(value);
            ApplyFill();
        }
        if (autoSave)
            TryAutoSave();
    }

    public void Glow(bool on)
    {
        if (glow != null && glow.activeSelf != on)
            glow.SetActive(on);
    }

    public IEnumerator ScaleOverTime()
    {
        Vector3 start = transform.localScale;
        Vector3 big = start * pulseScale;
        float half = pulseTime / 2f;
        float t = 0f;
        while (t < half)
        {
            t += Time.deltaTime;
            transform.localScale = Vector3.Lerp(start, big, t / half);
            yield return null;
        }
        t = 0f;
        while (t < half)
        {
            t += Time.deltaTime;
            transform.localScale = Vector3.Lerp(big, start, t / half);
            yield return null;
        }
        transform.localScale = start;
    }

    private void OnEnable()
    {
        shownValue = Mathf.Clamp01(value);
        ApplyFill();
    }

    private void Update()
    {
        float target = Mathf.Clamp01(value);
        if (shownValue == target)
            return;
        float step = fillSpeed * Time.unscaledDeltaTime;
        shownValue = Mathf.Abs(target - shownValue) <= step ? target : shownValue + Mathf.Sign(target - shownValue) * step;
        ApplyFill();
    }

    private void ApplyFill()
    {
        if (fill != null)
            fill.fillAmount = shownValue;
    }

    private void TryAutoSave()
    {
        if (Time.unscaledTime - lastAutoSaveTime < autoSaveInterval)
            return;
        var db = Singleton<DBController>.Instance;
        if (db == null || !isActiveAndEnabled)
            return;
        if (LoadingScreen.IS_LOADING_NOW || LevelController.ISTutorialStarted() || DBController.SavingNow())
            return;
        if (DogBehaviour.instance != null && DogBehaviour.instance.state == MovementState.Dig)
            return;
        lastAutoSaveTime = Time.unscaledTime;
        StartCoroutine(AutoSave(db));
    }

    private IEnumerator AutoSave(DBController db)
    {
        // AutoSaveForce stops the database's periodic autosave, so it is started again afterwards.
        yield return StartCoroutine(db.AutoSaveForce());
        if (db != null)
            db.StartAutoSave();
    }
}
