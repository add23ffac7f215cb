/*
 * Builds one panel per achievement stage into a scrolling list and keeps those panels refreshed
 * while the window opens, closes and receives achievement events. Init runs from Awake and fills
 * the panels dictionary, which the two event handlers later use to refresh one panel by its
 * achievement data. Opening goes through ContinueShow, which asks LightController to show the
 * collection window and calls FinishShow when that completes. Closing goes through Hide, which
 * asks LightController to hide it and calls FinishHide when that completes. The isClosing flag
 * blocks repeated hides until the object is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

using ExEvent;

public class AchievementWindow : AbstractWindow<AchievementWindow>
{
    public Animation buttonAnimator;
    public ScrollRect ScrollRect;
    public AchievementWindowPanel panelPrefab;
    public Transform panelsParent;

    /// <summary>
    /// Keyed by each stage's achievement data so an event carrying that data can find its panel;
    /// stages skipped in Init have no entry.
    /// </summary>
    Dictionary<AchievementData, AchievementWindowPanel> panels =
        new Dictionary<AchievementData, AchievementWindowPanel>();

    /// <summary>
    /// Set by the first Hide and cleared in OnDisable, so extra close clicks during the hide
    /// transition play no sound and start no second hide.
    /// </summary>
    bool isClosing;

    public CanvasScaler scaler;
    public VerticalLayoutGroup group;
    public Transform maskTransform;
    public RectTransform screenRect;

    public AchievementWindow()
    {
        // Assigns the shared Instance as soon as the object is constructed.
        Instance = this;
    }

    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    public void Init()
    {
        foreach (var stage in AchievementsController.instance.GetStages())
        {
            // Stages with any FBLOGIN condition get no panel.
            if (stage.achievementData.conditions.ToList().Exists(x => x.type == AchievementConditionTypes.FBLOGIN))
                continue;
            var go = Instantiate(panelPrefab.gameObject);
            go.SetActive(true);
            go.transform.SetParent(panelsParent);
            var panel = go.GetComponent<AchievementWindowPanel>();
            panel.Init(stage, false, true);
            panels.Add(stage.achievementData, panel);
            // The scale is reset to one after parenting, so the panel keeps unit scale under the
            // list.
            go.transform.localScale = Vector3.one;
        }
    }
    
    public override void OnEnable()
    {
        base.OnEnable();
        // Each enable scrolls the list back to the top, where a normalized value of 1 is the top
        // edge.
        ScrollRect.verticalNormalizedPosition = 1f;
    }
    
    protected override void OnForceClose()
    {
        base.OnForceClose();
    }

    public void FinishShow()
    {
        gameObject.SetActive(true);
        // While shown, the canvas scaler matches width (0); FinishHide switches it back to
        // matching height (1).
        scaler.matchWidthOrHeight = 0f;
    }

    public void Close()
    {
        Hide();
        buttonAnimator.Play("Out");
    }

    public void Open()
    {
        Show();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        isClosing = false;
    }

    public override void Hide()
    {
        if (isClosing)
            return;

        isClosing = true;

        SoundsController.instance.PlaySoundUI(AudioTypes.CLICK, 0f);
        Singleton<LightController>.Instance.HideCollectionWindow(FinishHide);
    }

    /// <summary>
    /// Runs as the callback after LightController finishes hiding, so deactivation and OnHide come
    /// after that transition.
    /// </summary>
    public void FinishHide()
    {
        gameObject.SetActive(false);
        scaler.matchWidthOrHeight = 1f;

        OnHide();
    }

    protected override void ContinueShow()
    {
        Singleton<LightController>.Instance.ShowCollectionWindow(FinishShow);
        // Every panel is re-initialised on each show, so it reflects progress made since the last
        // show.
        foreach (var panel in panels.Values)
        {
            panel.Init(false, true);
        }
    }

    /// <summary>
    /// The computed offset reduces to the child's distance from the top minus half the viewport
    /// height, which puts the child in the middle of the view. For example, with content 2000,
    /// viewport 800 and child at y -900, the result is 1000 - 100 - 400 = 500, which is then
    /// clamped to the range 0 to 1200.
    /// </summary>
    private void CenterOnChild(RectTransform child)
    {
        if (child == null)
        {
            ScrollRect.verticalNormalizedPosition = 1f;
            return;
        }


        float contentHeight = group.GetComponent<RectTransform>().sizeDelta.y;
        float aPosY = -child.anchoredPosition.y;
        float cPosY = contentHeight - aPosY;


        var newPosition = new Vector2(0, ((contentHeight / 2) + ((contentHeight / 2) - cPosY) - screenRect.sizeDelta.y + (screenRect.sizeDelta.y / 2)));
        if (newPosition.y < 0)
            newPosition.y = 0;

        if (newPosition.y > contentHeight - screenRect.sizeDelta.y)
            newPosition.y = contentHeight - screenRect.sizeDelta.y;

        group.GetComponent<RectTransform>().anchoredPosition = newPosition;
    }

    [ExEventHandler(typeof(AchievementEvents.OnStartNewStage))]
    public void OnClickGetAwardItem(AchievementEvents.OnStartNewStage e)
    {
        // Stages skipped in Init have no panel to refresh.
        if (panels.ContainsKey(e.stage.achievementData))
            panels[e.stage.achievementData].Init(e.stage, false, false);
    }

    [ExEvent.ExEventHandler(typeof(AchievementEvents.OnCloseAwardWindow))]
    public void OnCloseAwardWindow(AchievementEvents.OnCloseAwardWindow e)
    {
        if (panels.ContainsKey(e.achievement))
            panels[e.achievement].Init(true, true);
    }
}
