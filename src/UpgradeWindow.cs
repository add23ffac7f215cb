/*
 * Upgrade window that registers itself as the singleton when constructed. Show is ignored while
 * ItemPanelController.blockAnything is set and notifies the tutorial. ContinueShow activates the
 * window, plays In and shows the panels. Hide hides the panels, ContinueHide plays Out, and
 * OnHideWindow deactivates it through OnHide.
 */
using System.Collections.Generic;

using SmartLocalization;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

public class UpgradeWindow : AbstractWindow<UpgradeWindow>
{
    public Animation windowAnimator;
    public Animation closeButtonAnimator;

    public List<UpgradeWindowPanel> panels;


    public void Idle()
    {
        windowAnimator.Play("Idle");
    }

    public override void Show()
    {
        if(ItemPanelController.blockAnything)
            return;
        base.Show();

        if(IngameTutorial.instance != null)
            IngameTutorial.instance.OnLearnByButton();
    }

    public override void Hide()
    {
        base.Hide();

        panels.ForEach(panel => panel.Hide());
    }

    public void ContinueHide()
    {
        windowAnimator.Play("Out");
        closeButtonAnimator.Play("Out");
    }

    public void OnHideWindow()
    {
        OnHide();
    }

    protected override void OnForceClose()
    {
        base.OnForceClose();
    }

    public override void OnHide()
    {
        gameObject.SetActive(false);
        base.OnHide();
    }

    protected override void ContinueShow()
    {
        gameObject.SetActive(true);
        windowAnimator.Play("In");
        closeButtonAnimator.Play("In");
        panels.ForEach(panel => panel.Show());
    }

    public UpgradeWindow()
    {
        // Runs when Unity constructs the component, before Awake.
        Singleton<UpgradeWindow>.Instance = this;
    }
}
