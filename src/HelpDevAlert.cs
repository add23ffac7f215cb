/*
 * Popup alert. When shown, it plays a sound, fades its background in and plays its Show animation;
 * after four seconds it tries to reverse the animation and fade out. The closing flag blocks both
 * Close and CloseWindow until ChangeClosing clears it. Show sets that flag, so the timed close
 * does nothing unless ChangeClosing runs first. waitClose lets CloseWindow run only once per
 * enabling.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HelpDevAlert : MonoBehaviour
{
    public Image bg;

    public Animation animator;

    private bool _closing = false;

    bool waitClose = true;

    void OnEnable()
    {
        waitClose = true;
        // Moving the alert to the end of its parent's children draws it above its siblings.
        transform.SetAsLastSibling();
    }
    #region METHODS

    public void Show()
    {
        SoundsController.instance.PlaySoundUI(AudioTypes.ROULETTE_AWARD, 0f);
        gameObject.SetActive(true);
        closing = true;
        
        animator["Show"].speed = 2f;
        animator.Play("Show");
        animator["Show"].speed = 2f;
        // Restarts the clip from its first frame at double forward speed.
        animator["Show"].time = 0;
        StartCoroutine(CloseEnumerator());
        StartCoroutine(ColorEnumerator(true));
    }

    /// <summary>
    /// Changes the background alpha by deltaTime each frame, about one unit per second. Going up,
    /// it stops once alpha exceeds 0.7, so it can overshoot: 0.69 plus 0.03 gives 0.72. Going down,
    /// it can end slightly below zero.
    /// </summary>
    IEnumerator ColorEnumerator(bool up)
    {
        while (true)
        {
            Color color = bg.color;
            if (up)
            {
                if (bg.color.a > 0.7f)
                    break;
                color.a += Time.deltaTime;
            }
            else
            {
                if (bg.color.a <= 0)
                    break;
                color.a -= Time.deltaTime;
            }
            bg.color = color;
            yield return null;
        }
    }

    IEnumerator CloseEnumerator()
    {
        yield return new WaitForSeconds(4);
        CloseWindow (false);
    }

    public void ChangeClosing()
    {
        closing = false;
    }

    bool closing
    {
        get
        {
            return _closing;
        }
        set
        {
            _closing = value;
        }
    }

    public void Close()
    {
        if (closing)
            return;
        gameObject.SetActive(false);
    }

    public void CloseWindow(bool force)
    {
        if (closing)
            return;
        // waitClose is reset only in OnEnable.
        if (!waitClose)
            return;
        waitClose = false;
        closing = true;
        
        // Stops the pending timed close and any fade still running before the reverse starts.
        StopAllCoroutines();
        if (force)
        {
            gameObject.SetActive(false);
            return;
        }
        StartCoroutine(ColorEnumerator(false));
        
        // A negative speed, starting from the clip's end, plays Show backwards at double speed.
        animator["Show"].speed = -2f;
        animator["Show"].time = (animator["Show"].length);
        animator.Play("Show");
    }
    #endregion
}
