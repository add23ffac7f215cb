/*
 * The comics gallery opened by the COMICSES world button. On show each entry whose comics was
 * already seen (PlayerPrefs "comics_" + number, the key the comics set when played) is unlocked;
 * an entry's button replays its comics through ComicsController. Hide plays the window out and
 * the close finishes after the clip.
 */
using UnityEngine;

public class LevelChangeWindow : AbstractWindow<LevelChangeWindow>
{
    public Animation animation;
    public ComicsWindowsElement[] elements;

    private const float CLOSE_TIME = 0.3f;

    protected override void ContinueShow()
    {
        gameObject.SetActive(true);
        foreach (ComicsWindowsElement element in elements)
        {
            if (element != null && PlayerPrefs.HasKey("comics_" + (element.comicsIndex + 1)))
                element.SetEnableState();
        }
        if (animation != null)
            animation.Play("In");
    }

    public override void Hide()
    {
        base.Hide();
        if (animation != null)
            animation.Play("Out");
        CancelInvoke("Disable");
        Invoke("Disable", CLOSE_TIME);
    }

    protected override void OnForceClose()
    {
        CancelInvoke("Disable");
        base.OnForceClose();
    }

    void Disable()
    {
        OnHide();
        gameObject.SetActive(false);
    }
}
