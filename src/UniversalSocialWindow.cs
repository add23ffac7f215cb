/*
 * A pausing popup that appears either as a rate prompt or as a push-notification prompt by
 * switching object groups. OnEnable sets timeScale to 0 and starts PauseEnum, which with Update
 * moves clip times forward by unscaled delta. Hide calls the base Hide, waits 0.3 s of real time,
 * then Disable restores time and plays the hide animation. OnDisable reports WindowCancel unless
 * the window was force-closed. Answers are reported as analytics events, and positive ones set
 * IS_SOCIAL_OPENED.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;


public class UniversalSocialWindow : AbstractWindow<UniversalSocialWindow>
{
    public GameObject[] pushObjects;
    public GameObject[] shareObjects;
    public GameObject[] rateObjects;
    public UnityEngine.UI.Image attachitem;

    public Animation anim;

    public Animation closeButton;

    public Animation[] animations;

    /// <summary>
    /// Set by OnForceClose so OnDisable skips WindowCancel after a positive rating.
    /// </summary>
    bool forceClosed = false;

    public override void OnEnable()
    {
        forceClosed = false;
        SocialWindowsController.instance.IS_SOCIAL_OPENED = false;
        base.OnEnable();
        DogBehaviour.instance.JustStopDog();
        anim.Play("UniversalSocialWindowShow");
        // With time stopped, scaled playback would freeze, so clip times are advanced by hand
        // below.
        Time.timeScale = 0;
        StartCoroutine(PauseEnum());
        PausePanel.SpeedRaiseUp = false;
    }

    System.Collections.IEnumerator PauseEnum() {
        while(true) {
            yield return 0;
            // Skips animations without a default clip, since their state is looked up by clip
            // name.
            for(int i = 0 ; i < animations.Length ; i++) {
                if(animations[i].isPlaying) {
                    if(animations[i].clip == null) {
                        continue;
                    }
                    animations[i][animations[i].clip.name].time += Time.unscaledDeltaTime;
                }
            }
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        SoundsController.instance.OnWindoworPauseClose(false);
        if(!forceClosed)
            SocialWindowsController.instance.WindowCancel();

        StopCoroutine(PauseEnum());
    }

    protected override void OnForceClose()
    {
        Time.timeScale = 0;
        PausePanel.SpeedRaiseUp = true;
        forceClosed = true;
        InterfaceController controller = InterfaceController.instance;
        controller.RegisterOpenedValue(gameObject, false);
        VegetableAutoSleepController.instance.RegisterAction(false);
        controller.DownPanelShow(true);
        controller.TopPanelShow(true);
        base.OnForceClose();
    }

    public void ShowAsFBWindow()
    {
        
    }

    private void OnHideUnity(bool isUnityShown)
    {
    }

    private void OnInitComplete()
    {

    }

    public void ShowAsRateWindow()
    {
        closeButton.gameObject.SetActive(false);
        foreach(GameObject shareObject in shareObjects)
        {
            shareObject.SetActive(false);
        }
        foreach(GameObject push in pushObjects)
        {
            push.SetActive(false);
        }
        foreach(GameObject rateObject in rateObjects)
        {
            rateObject.SetActive(true);
        }
        Show();
    }

    public override void Show()
    {
        // Refuses to open over another window.
        if(InterfaceController.instance.IsAnyWindowsOpened())
            return;
        base.Show();
    }

    public void ShowAsPushWindow()
    {
        closeButton.gameObject.SetActive(false);
        // Records only the first attempt, as UnbiasedTime UTC serialized with ToBinary.
        if(!PlayerPrefs.HasKey("PushTryDateTime"))
            PlayerPrefs.SetString("PushTryDateTime", UnbiasedTime.UtcNow().ToBinary().ToString());
        // Show runs before the object groups are switched here, unlike in ShowAsRateWindow.
        Show();
        foreach(GameObject shareObject in shareObjects)
        {
            shareObject.SetActive(false);
        }
        foreach(GameObject push in pushObjects)
        {
            push.SetActive(true);
        }
        foreach(GameObject rateObject in rateObjects)
        {
            rateObject.SetActive(false);
        }
    }

    public void PushAnswer(bool value)
    {
        if(value)
        {
            SocialWindowsController.instance.IS_SOCIAL_OPENED = true;
            PushNotifyController.instance.SetPushEnabled(true);
            GameCenterController.ReportEvent("PUSH_SUBSCRIBE", new Hashtable());
        }

        Hide();
    }

    public void Share()
    {
       
    }

    public void RaitBad()
    {
        Hashtable prms = new Hashtable();
        prms.Add("GOOD", false);
        GameCenterController.ReportEvent("MARK", prms);
        Hide();
    }

    public void RaitGood()
    {
        Hashtable prms = new Hashtable();
        prms.Add("GOOD", true);
        GameCenterController.ReportEvent("MARK", prms);
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.APP_MARK, 1);
        SocialWindowsController.instance.IS_SOCIAL_OPENED = true;
        PlayerPrefs.SetInt("rateDialog",4);
        NPBinding.Utility.RateMyApp.AskForReviewNow(LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.RateItButtonText), LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.RemindMeLaterButtonText), LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.DontAskButtonText), LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.Title), LanguageManager.Instance.GetTextValue(NPBinding.Utility.RateMyApp.m_rateMyAppSettings.Message));
        SocialWindowsController.instance.WindowSuccess();
        // OnForceClose sets forceClosed before the deactivation below, so OnDisable does not also
        // report WindowCancel.
        OnForceClose();
        gameObject.SetActive(false);
    }

    public void HideByButton()
    {
        // The click animation plays only while the close button is visible.
        if(closeButton.gameObject.activeInHierarchy) {
            closeButton.Play("Click");

        }
        Hide();
    }

    void Hide()
    {
        base.Hide();

        StartCoroutine(DisableEnum());
    }

    IEnumerator DisableEnum()
    {
        float t = 0;
        float time = 0.3f;
        // t grows by unscaled frame time until it passes 0.3, about 19 frames at 60 fps, so the
        // wait also ends while time is paused.
        while(true)
        {
            if(t > time)
                break;

            yield return 0;

            t += Time.unscaledDeltaTime;
        }
        Disable();
    }

    protected override void ContinueShow()
    {
        gameObject.SetActive(true);
    }

    private void Disable() {
        // Restores normal time and plays the hide animation; the object stays active until
        // DisableGameObject.
        Time.timeScale = 1;
        PausePanel.SpeedRaiseUp = true;
        anim.Stop();
        anim.Play(anim["UniversalSocialWindowHide"].name);

        if(closeButton.gameObject.activeInHierarchy) {
            closeButton.Play("Out");
        }

    }

    public void Update() {
        if(this.closeButton.clip != null) {
            // Keeps the close button's clip moving while timeScale is 0.
            closeButton[closeButton.clip.name].time += Time.unscaledDeltaTime;
        }
    }

    public void DisableGameObject()
    {
        OnHide();
        gameObject.SetActive(false);
    }

   
}
