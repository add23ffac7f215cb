/*
 * The HUD and window manager. Windows register while they are open (RegisterOpenedValue) and count
 * for IsAnyWindowsOpened; OnOpenWindow / OnCloseWindow fire when the game goes from no window to
 * some window and back. The pause panel is no window: a drag under it resumes the game and moves
 * the dog, and its closing (OnPause) brings the HUD panels back. It shows and
 * hides the top and bottom HUD panels (the bool makes the change immediate instead of animated),
 * pools the world action buttons, points the first-sticker arrow and opens windows asked for by
 * name through UIEvents.ShowWindow. The inspector references are set in the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using UnityEngine;

public class InterfaceController : EventBehaviour
{
    public static InterfaceController instance;

    public Canvas mainUiCanvas;
    public Canvas popupCanvas;
    public Transform uiArrowsParent;

    public InterfacePanel topPanel;
    public InterfacePanel downPanel;
    /// <summary>
    /// HUD elements hidden while the dog is dead.
    /// </summary>
    public GameObject[] backGroundElements;

    public UniversalAlertWindow UniversalAlertWindow;
    public NoGoldCloudBehaviour noGoldCloud;
    public RollAwardScreen awardScreen;
    public BeaconFlagBehaviour stickerTutorialArrow;

    public WorldButton worldButtonPrefab;
    public Transform worldButtonsPool;
    public List<WorldButtonSettings> worldButtonSettings = new List<WorldButtonSettings>();

    public event Action OnOpenWindow;
    public event Action OnCloseWindow;

    private readonly List<GameObject> openedWindows = new List<GameObject>();
    private readonly List<WorldButton> freeWorldButtons = new List<WorldButton>();
    private bool topShown = true;
    private bool downShown = true;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public bool IsAnyWindowsOpened()
    {
        openedWindows.RemoveAll(window => window == null);
        return openedWindows.Count > 0;
    }

    public void RegisterOpenedValue(GameObject window, bool opened)
    {
        bool wasOpened = IsAnyWindowsOpened();
        if (opened)
        {
            if (!openedWindows.Contains(window))
                openedWindows.Add(window);
        }
        else
        {
            openedWindows.Remove(window);
        }
        RaiseChange(wasOpened);
    }

    public void OnPause(bool value)
    {
        if (!value && !IsAnyWindowsOpened())
        {
            TopPanelShow(true);
            DownPanelShow(true);
        }
    }

    private void RaiseChange(bool wasOpened)
    {
        bool isOpened = IsAnyWindowsOpened();
        if (isOpened == wasOpened)
            return;
        if (isOpened)
        {
            if (OnOpenWindow != null)
                OnOpenWindow();
        }
        else if (OnCloseWindow != null)
        {
            OnCloseWindow();
        }
    }

    /// <summary>
    /// Comics start over the game: every open window is closed at once.
    /// </summary>
    public void OnChangeWindows()
    {
        foreach (GameObject window in openedWindows.ToList())
        {
            if (window == null)
                continue;
            window.SendMessage("OnForceClose", SendMessageOptions.DontRequireReceiver);
            window.SetActive(false);
            RegisterOpenedValue(window, false);
        }
        if (!IsAnyWindowsOpened())
        {
            TopPanelShow(true);
            DownPanelShow(true);
        }
    }

    /// <summary>
    /// A HUD panel finished its hide animation; if every window closed meanwhile, the panels come
    /// back.
    /// </summary>
    public void OnAnimationFinish()
    {
        if (IsAnyWindowsOpened())
            return;
        TopPanelShow(false);
        DownPanelShow(false);
    }

    public void TopPanelShow(bool immediate)
    {
        if (topShown)
            return;
        topShown = true;
        SetPanel(topPanel, true, immediate);
    }

    public void TopPanelHide(bool immediate)
    {
        if (!topShown)
            return;
        topShown = false;
        SetPanel(topPanel, false, immediate);
    }

    public void DownPanelShow(bool immediate)
    {
        if (downShown)
            return;
        downShown = true;
        SetPanel(downPanel, true, immediate);
    }

    public void DownPanelHide(bool immediate)
    {
        if (!downShown)
            return;
        downShown = false;
        SetPanel(downPanel, false, immediate);
    }

    private void SetPanel(InterfacePanel panel, bool show, bool immediate)
    {
        if (panel == null)
            return;
        panel.StopListen();
        if (panel.animator == null)
        {
            panel.gameObject.SetActive(show);
            return;
        }
        string state = show ? "Show" : "Hide";
        if (immediate)
        {
            panel.animator.Play(state, 0, 1f);
            panel.animator.Update(0f);
            return;
        }
        panel.animator.Play(state, 0, 0f);
        if (!show)
            panel.StartListen();
    }

    /// <summary>
    /// Shows or hides the HUD background elements; the given one, if any, is left as it is.
    /// </summary>
    public void SetActiveBackGroundElements(bool active, GameObject except)
    {
        if (backGroundElements == null)
            return;
        foreach (GameObject element in backGroundElements)
        {
            if (element != null && element != except)
                element.SetActive(active);
        }
    }

    public WorldButton GetWorldButton()
    {
        freeWorldButtons.RemoveAll(button => button == null);
        WorldButton result;
        if (freeWorldButtons.Count > 0)
        {
            result = freeWorldButtons[freeWorldButtons.Count - 1];
            freeWorldButtons.RemoveAt(freeWorldButtons.Count - 1);
        }
        else
        {
            result = Instantiate(worldButtonPrefab);
        }
        result.gameObject.SetActive(true);
        return result;
    }

    public void DisableWorldButton(WorldButton button)
    {
        if (button == null)
            return;
        button.gameObject.SetActive(false);
        button.transform.SetParent(worldButtonsPool != null ? worldButtonsPool : transform, false);
        if (!freeWorldButtons.Contains(button))
            freeWorldButtons.Add(button);
    }

    public WorldButtonSettings GetSettingsForType(WorldButtonsTypes type)
    {
        return worldButtonSettings.FirstOrDefault(settings => settings != null && settings.type == type);
    }

    /// <summary>
    /// Points the screen-edge arrow at the sticker of the first-sticker tutorial.
    /// </summary>
    public void ShowTutorialArrow(StickerTutorial sticker)
    {
        if (stickerTutorialArrow == null || sticker == null)
            return;
        stickerTutorialArrow.Parent = sticker.gameObject;
        stickerTutorialArrow.gameObject.SetActive(true);
    }

    [ExEventHandler(typeof(UIEvents.ShowWindow))]
    public void ShowWindow(UIEvents.ShowWindow e)
    {
        if (string.IsNullOrEmpty(e.window))
            return;
        foreach (Canvas canvas in new[] { popupCanvas, mainUiCanvas })
        {
            if (canvas == null)
                continue;
            Transform window = canvas.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == e.window);
            if (window == null)
                continue;
            // Closed windows are inactive and get no messages, so Show is called directly.
            foreach (MonoBehaviour behaviour in window.GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo show = behaviour.GetType().GetMethod("Show", Type.EmptyTypes);
                if (show != null)
                {
                    show.Invoke(behaviour, null);
                    return;
                }
            }
        }
        Debug.LogWarning("No window named " + e.window);
    }
}
