/*
 * Fills a bar over waitTime seconds each time the object is enabled, when fillInside is set, then
 * fires action and onAction and hides the bar. FixedUpdate grows currentProgress while the Timer
 * coroutine waits, and Timer resets it to zero when it starts. A death event or an application
 * pause deactivates the object, which stops both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System;

public class ProgressBarController : MonoBehaviour {

    public GameObject progressBar;
    public CanvasGroup group;
    public Image progressBarImage;
	public bool disableOnStart = true;
	public bool fillInside = true;
	public float waitTime = 1f;
    public bool RegisterAction = true;

    public bool isButtonProgressBar;

    public UnityEvent action;
    public Action onAction;

    public float delayTimeSeconds;

    public bool debug;

    float currentProgress;

	void Start () {
        if (disableOnStart) {
            SetProgressBarActive(false);
        }
        transform.localScale *= 1.5f;
    }

    void OnEnable() {
        if (fillInside) {
            StartCoroutine(Timer());
        }
        DeathContoller.onDeath += OnDeath;
    }

    void InstanceOnOnSleep() {
        gameObject.SetActive(false);
    }

    void OnDeath() {
        OnApplicationPause(true);
    }

    public void SetProgressBarActive(bool value) {
        if (value && LoadingScreen.IS_LOADING_NOW) {
            return;
        }

        if (progressBar != null) {
            progressBar.SetActive(value);
        }

        if (delayTimeSeconds != 0 && group != null) {
            group.alpha = 0;
        }
    }

    void OnDisable() {
        StopAllCoroutines();
        // Unsubscribes so that a later death does not reach a disabled bar.
        DeathContoller.onDeath -= OnDeath;
        SleepController.OnSleep -= InstanceOnOnSleep;
    }

    public void SetProgressBarValue(float val, float maxVal = -1) {
        // Fades the group in only once the normalized progress passes the delay fraction; for
        // example, a 0.5 s delay with a waitTime of 2 s shows the bar after val 0.25.
        if (delayTimeSeconds != 0 && val > delayTimeSeconds / waitTime && group.alpha != 1) {
            group.alpha += Mathf.Lerp(group.alpha, 1, 0.001f);
        }

        if (maxVal != -1 && delayTimeSeconds != 0) {
            // Shifts the fill back by the delay fraction, so with those numbers val 0.5 draws
            // 0.25.
            val -= delayTimeSeconds / maxVal;
        }

        progressBarImage.fillAmount = val;
    }

    void FixedUpdate() {
        if (fillInside) {
            currentProgress += Time.deltaTime;
            SetProgressBarValue(currentProgress / waitTime, waitTime);
        }
    }

    protected virtual void InvokeMethod() {
        action.Invoke();
        if (onAction != null) {
            onAction.Invoke();
        }
    }

    public IEnumerator Timer() {
        currentProgress = 0f;
        yield return new WaitForSeconds(waitTime);

        // Skips the callbacks if the object went inactive during the wait.
        if (gameObject.activeInHierarchy) {
            InvokeMethod();

            SetProgressBarActive(false);

            if (RegisterAction) {
                VegetableAutoSleepController.instance.RegisterAction(false);
            }
        }
    }

    public void OnApplicationPause(bool pause) {
        gameObject.SetActive(false);
    }
}
