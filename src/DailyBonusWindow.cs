/*
 * Shows the daily bonus popup. ContinueShow generates the award through
 * DailyBonusController.instance, fills in the icon and count, and plays the Spine and button In
 * animations. GetBonus claims the award and starts the Out animations. When the Spine Out
 * animation ends, the handler set up in Start deactivates the window and calls OnHide.
 */
using Spine;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusWindow : AbstractWindow<DailyBonusWindow>
{ // рутовый скрипт В сцене. Так как подразумевает О ЖИЗНИ В сцене.
    public Spine.Unity.SkeletonAnimation animation;
    public Animation okButtonAnimation;
    public string[] disableSlots;

    public Animator item1Animator;
    public Animator item2Animator;

    public Image item1;

    public Text item1Count;

    public PanelAnchorer anchorer;
    public Image bgImage;

    private void Start()
    {
        // Only the end of the Out animation hides the window; the end of any other animation is
        // ignored.
        animation.state.End += (state) =>
        {
            if (state.Animation.Name == "Out")
            {
                gameObject.SetActive(false);
                OnHide();
            }
        };
    }

    public void Hide()
    {
        base.Hide(); // по сути УСТАРЕВШАЯ система воплнения анимации.
        animation.state.SetAnimation(0, "Out", false);
        okButtonAnimation.Play("Out");
    }

    protected override void ContinueShow()
    {
        if (animation.state == null)
        {
            animation.Initialize(true);
        }

        foreach (var disableSlotName in disableSlots)
        {
            var slot = animation.skeleton.FindSlot(disableSlotName);
        }

        // Must come before Init, because GetItem and GetItemCount read the award record this
        // creates.
        DailyBonusController.instance.CheckAndMaybeGenerateBonus();
        Init();

        gameObject.SetActive(true);
        animation.state.SetAnimation(0, "In", false);
        okButtonAnimation.Play("In");
        // Advances the Spine state and skeleton once and forces a canvas layout pass, so layout is
        // current before the anchorer runs and the background is resized.
        animation.state.Update(Time.deltaTime);
        animation.Update();
        Canvas.ForceUpdateCanvases();
        anchorer.Update();
        bgImage.rectTransform.sizeDelta = new Vector2(640, 1136);
    }

    void Init()
    {
        var item = DailyBonusController.instance.GetItem();
        item1.sprite = item.GetIcon();
        // Sets the fitter's ratio to the sprite's width over its height; a sprite 2 units wide and
        // 1 high gives 2, so the icon keeps its shape.
        item1.GetComponent<AspectRatioFitter>().aspectRatio = item1.sprite.bounds.size.x / item1.sprite.bounds.size.y;
        item1Count.text = DailyBonusController.instance.GetItemCount().ToString();
    }

    /// <summary>
    /// Hides the window and the OK button at once, without the Out animation or OnHide.
    /// </summary>
    public void Disable()
    {
        Debug.Log("Disable");
        gameObject.SetActive(false);
        okButtonAnimation.gameObject.SetActive(false);
    }

    public void GetBonus()
    {
        DailyBonusController.instance.OnGetBonus();
        Hide();
    }
}
