/*
 * Drives the pause screen and its developer options. ShowPause freezes time at once and sets
 * SpeedRaiseUp to false; Close restores time and sets it to true. Update eases Time.timeScale
 * toward 1 or 0 on unscaled time while no loading screen or comic is active. The panel also
 * toggles sound and vibration with their mute icons and plays the info and close-button
 * animations. It exposes developer actions that grant currency, portal parts and locations, and
 * while a purchase runs, a billing event shows a screen blocker and the platform activity
 * indicator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : MonoBehaviour
{
    public static PausePanel Instance;
    public GameObject infoGo;
    public GameObject pauseGO;
    public GameObject musicMuteObject;
    public GameObject VibroMuteObject;
    public PauseButtonController pauseButton;
    public PauseButtonController unpauseButton;
    public Animation anim;
    public Animation soundAnimation;
    public Animation vibroAnim;
    public Animation companyInfo;
    public Animation closeInfoButtonAnim;
    public GameObject moreGamesButton;
    public GameObject visiteSiteButton;
    private bool soundOn;
    public GameObject buttonPause;
    public GameObject ButtonUnpause;
    public GameObject touch;
    public CanvasGroup ui;
    public LanguageChoisePanel lPanel;
    public GameObject[] statsLogs;
    public GameObject[] statsIcons;
    public static bool _STATS_LOG_ENABLE;
    public static bool _SpeedRaiseUp = true;
    private GameObject portalGo;
    public GameObject screenBlocker;

    /// <summary>
    /// Instance is set here so the static STATS_LOG_ENABLE setter can reach the arrays. The mute
    /// icons are synced to the current sound and vibration state, and soundOn mirrors the mute flag
    /// so ClickSoundButton flips from the right value.
    /// </summary>
    private void Awake()
    {
        companyInfo.gameObject.SetActive(false);
        moreGamesButton.SetActive(false);
        visiteSiteButton.SetActive(false);
        PositingIcon();
        Instance = this;
        infoGo.SetActive(false);
        pauseGO.SetActive(false);
        ui.alpha = 1;
        anim = GetComponent<Animation>();
        VibroMuteObject.SetActive(!VibroController.GetActive());
        musicMuteObject.SetActive(SoundsController.instance.isMuted);
        soundOn = !SoundsController.instance.isMuted;
    }

    public static bool SpeedRaiseUp
    {
        get { return _SpeedRaiseUp; }
        set { _SpeedRaiseUp = value; }
    }

    public void GoToTutorial()
    {
        Singleton<LevelController>.Instance.GoToLocation(LevelController.TUTORIAL_LEVEL);
    }

    public void GoToAdditiveLoc()
    {
        Singleton<LevelController>.Instance.GoToLocation(10);
    }

    private void Update()
    {
        if (LoadingScreen.IS_LOADING_NOW || (ComicsController.instance != null && ComicsController.IsComicsActive()))
            return;
        // Time scale moves by 3 per unscaled second, so a full change between 0 and 1 takes about
        // a third of a second. Unscaled time is needed because scaled delta time is zero while
        // time is stopped. Each direction is clamped so it never passes 0 or 1.
        if (SpeedRaiseUp && Time.timeScale < 1)
        {
            Time.timeScale += Time.unscaledDeltaTime*3;
            if (Time.timeScale > 1)
                Time.timeScale = 1;
        }

        if (!SpeedRaiseUp && Time.timeScale > 0)
        {
            if (Time.timeScale < Time.unscaledDeltaTime*3)
                Time.timeScale = 0;
            else
                Time.timeScale -= Time.unscaledDeltaTime*3;
        }
    }

    /// <summary>
    /// iconsCount ends at 1, so the offset is -(105/2) = -52 in integer division. Vibration sits at
    /// x -52 and sound at x 53, and both keep their y positions.
    /// </summary>
    private void PositingIcon()
    {
        var iconsCount = 3;

        {
            iconsCount--;
            iconsCount--;
        }

        var i = 0;
        var rectTransform = vibroAnim.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(-(iconsCount*105/2) + i*105, rectTransform.anchoredPosition.y);
        i++;
        rectTransform = soundAnimation.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(-(iconsCount*105/2) + i*105, rectTransform.anchoredPosition.y);
        i++;
    }

    public void ChangeInputLogShow()
    {
        TouchBehaviour.INPUT_LOG_ENABLE = !TouchBehaviour.INPUT_LOG_ENABLE;
    }

    /// <summary>
    /// Hides the main UI by alpha, closes an open item panel and rewinds the Show clip; Sample
    /// applies its first frame immediately. With force, the clip time jumps to its end and the
    /// unpause button replaces the pause button, so the panel appears without the intro.
    /// </summary>
    public void ShowPause(bool force)
    {
        InterfaceController.instance.OnPause(true);
        if (Singleton<InventoryItemsController>.Instance.itemPanelController.gameObject.activeInHierarchy)
            Singleton<InventoryItemsController>.Instance.itemPanelController.Close(true);
        ui.alpha = 0;
        pauseGO.SetActive(false);
        pauseButton.gameObject.SetActive(true);
        pauseGO.SetActive(true);
        touch.SetActive(true);
        anim.clip = anim["Show"].clip;
        anim.Stop();
        anim["Show"].time = 0;
        anim["Show"].speed = 1;
        anim.Play("Show");
        anim.Sample();
        anim["Show"].time = 0;
        anim["Show"].speed = 1;
        if (force)
        {
            anim["Show"].time = anim["Show"].length;
            anim.clip = anim["Show"].clip;
            anim["Show"].time = anim["Show"].length;
            buttonPause.SetActive(false);
            ButtonUnpause.SetActive(true);
            buttonPause.transform.localScale = new Vector3(1, 1, 1);
        }
        // Time stops immediately, and SpeedRaiseUp set to false keeps Update holding it at 0.
        Time.timeScale = 0;
        SpeedRaiseUp = false;
        SoundsController.instance.OnWindowOrPauseOpen(true);
    }


    /// <summary>
    /// With force, which is the default and how PauseTouchHandler calls it, the panel hides at once
    /// and the UI alpha is restored. Otherwise the touch blocker is switched off and the Show clip
    /// plays backwards from its end.
    /// </summary>
    public void Close(bool force = true)
    {
        InterfaceController.instance.OnPause(false);
        if (!force)
            touch.SetActive(false);
        Time.timeScale = 1;
        SpeedRaiseUp = true;
        lPanel.Hide();
        if (force)
        {
            ui.alpha = 1;
            pauseGO.SetActive(false);
            pauseButton.gameObject.SetActive(true);
        }
        else
        {
            anim["Show"].time = anim["Show"].length;
            anim["Show"].speed = -1;
            anim.clip = anim["Show"].clip;
            anim.Play("Show");
        }
        SoundsController.instance.OnWindoworPauseClose(true);
    }

    public void ClickSoundButton()
    {
        soundOn = !soundOn;
        musicMuteObject.SetActive(!soundOn);
        SoundsController.instance.SetMuted(!soundOn);
    }

    public void Info()
    {
        ShowInfo();
    }

    /// <summary>
    /// Drops the database, then quits the application.
    /// </summary>
    public void ClearDB()
    {
        Singleton<DBController>.Instance.DropDB(true);
        Application.Quit();
    }

    public void VisitSite()
    {
        Application.OpenURL("http://www.gamestudio.example");
    }

    public void MoreGames()
    {
        OpenMoreGames();
    }

    public static void OpenMoreGames()
    {
        if (Application.platform == RuntimePlatform.Android)
            Application.OpenURL("https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID");
    }

    public void ShowInfo()
    {
        anim.clip = anim["InfoShow"].clip;
        anim.Play("InfoShow");
        unpauseButton.animation.clip = unpauseButton.animation["Out"].clip;
        unpauseButton.animation.Play("Out");
        lPanel.Hide();
    }

    /// <summary>
    /// The parameter shadows the anim field and names a clip on the unpause button; the "In" clip
    /// starts at time 1.
    /// </summary>
    public void PlayCloseButtonAnim(string anim)
    {
        unpauseButton.animation.clip = unpauseButton.animation[anim].clip;

        if (anim.Equals("In"))
            unpauseButton.animation["In"].time = 1;
        unpauseButton.animation.Play(anim);
        lPanel.Hide();
    }

    public void HideInfo()
    {
        anim.clip = anim["HideInfo"].clip;
        anim.Play("HideInfo");
    }

    public void DisablePause()
    {
        ui.alpha = 1;
        pauseGO.SetActive(false);
        infoGo.SetActive(false);
    }

    public void PlayClickAnim(bool sound)
    {
        if (sound)
        {
            soundAnimation.Play("Click");
        }
        else
        {
            vibroAnim.Play("Click");
        }
    }

    public void SetActiveVibro()
    {
        // The mute icon takes the current state before the state is flipped, so it becomes visible
        // when vibration turns off.
        VibroMuteObject.SetActive(VibroController.GetActive());
        VibroController.SetActive(!VibroController.GetActive());
    }

    #region Dev_Options

    public static bool STATS_LOG_ENABLE
    {
        get { return _STATS_LOG_ENABLE; }
        // Each stats log follows the value and each stats icon takes the opposite. With no panel
        // instance, only the flag changes.
        set
        {
            _STATS_LOG_ENABLE = value;
            if (Instance)
            {
                foreach (var go in Instance.statsLogs)
                {
                    go.gameObject.SetActive(value);
                }
                foreach (var go in Instance.statsIcons)
                {
                    go.gameObject.SetActive(!value);
                }

            }
        }
    }

    /// <summary>
    /// A new part is created only while portalGo is null or its object has been destroyed. The part
    /// appears at the player with a small random push and is picked up at once.
    /// </summary>
    public void GetPortalPart()
    {
        if (portalGo != null)
            return;
        try
        {
            portalGo = Singleton<PortalController>.Instance.CreateNextPart(
                Singleton<PlayerController>.Instance.transform.position).gameObject;
            portalGo.GetComponent<Rigidbody2D>().velocity = new Vector2(
                UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(0.05f, 0.2f));
            portalGo.GetComponent<ItemBehaviour>().PickupTrigger.GetComponent<ItemPickupTrigger>().ForcePickup();
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void GetFullPortal()
    {
        Singleton<PortalController>.Instance.GetFullPortal();
    }

    public void GetMoney()
    {
        Singleton<MoneyController>.Instance.AddMoney(999);
    }

    public void GetCrystalls()
    {
        Singleton<CrystalController>.Instance.AddCrystals(999);
    }

    public void ChangeStatsInputLogShow()
    {
        PausePanel.STATS_LOG_ENABLE = !PausePanel.STATS_LOG_ENABLE;
    }

    public void GoToFirstLocation()
    {
        Singleton<LevelController>.Instance.GoToLocation(LevelController.FIRST_LEVEL);
    }

    public void StartRestorePurchases()
    {
        BillingController.instance.RestoreCompletedTransactions();
    }

    /// <summary>
    /// Billing reports whether a purchase is running, and the blocker and activity indicator stay
    /// up for that span.
    /// </summary>
    private void OnChangePurchaisenowProperty(bool b)
    {
        screenBlocker.SetActive(b);
        if (b)
            Handheld.StartActivityIndicator();
        else
            Handheld.StopActivityIndicator();
    }

    /// <summary>
    /// The handler is attached only while the panel is enabled, since the static event would
    /// otherwise keep a reference to this panel.
    /// </summary>
    private void OnEnable()
    {
        BillingController.OnChangePurchaisenowProperty += OnChangePurchaisenowProperty;
    }

    private void OnDisable()
    {
        BillingController.OnChangePurchaisenowProperty -= OnChangePurchaisenowProperty;
    }

    #endregion
}
