/*
 * Animates a pair of pause buttons that swap halfway through a Click clip. A click toggles the
 * pause panel and plays Click. Past half the clip's length, this button hides and secondButton
 * shows, carrying on the clip from the same time.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseButtonController : MonoBehaviour
{
    public Animation animation;

    public PauseButtonController secondButton;

    public Image image;

    public PausePanel panel;

    /// <summary>
    /// Shared by both buttons. Once one swaps and clears it, the other, whose clip is also past
    /// halfway, doesn't swap back.
    /// </summary>
    public static bool change;

    public void OnIconChange()
    {
        if (change)
        {
            gameObject.SetActive(false);
            secondButton.gameObject.SetActive(true);
            change = false;
            // Time is copied both before and after Play, so the shown button carries on from where
            // this one reached.
            secondButton.animation["Click"].time = animation["Click"].time;
            secondButton.animation.Play("Click");
            secondButton.animation["Click"].time = animation["Click"].time;
        }
    }

    public void OnIconChangeForce()
    {
        gameObject.SetActive(false);
        secondButton.gameObject.SetActive(true);
        secondButton.transform.GetChild(0).localScale = Vector3.one;
    }

    private void Update()
    {
        if (animation.isPlaying)
        {
            // Legacy Animation advances with scaled time, so while the game is paused the clip is
            // moved on by unscaled time by hand.
            if (Time.timeScale == 0f)
            {
                animation[animation.clip.name].time += Time.unscaledDeltaTime;
            }
            if (animation.clip.name.Equals("Click") && animation["Click"].time >= animation["Click"].length / 2f)
            {
                OnIconChange();
            }
        }
    }

    public void OnClick()
    {
        if (!panel.anim.isPlaying)
        {
            change = true;
            animation.clip = animation["Click"].clip;
            animation["Click"].time = 0f;
            animation.Play("Click");
            if (panel.pauseGO.activeSelf)
            {
                panel.Close(false);
            }
            else
            {
                panel.ShowPause(false);
            }
        }
    }

    public void OnClickForce()
    {
        change = true;
        animation["Click"].time = 0f;
        animation.Play("Click");
    }
}
