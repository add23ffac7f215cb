using System.Collections;
using UnityEngine;

/// <summary>
/// One sticker button at the kennel (revive, timer, upgrade, wear, sleep, eat). Show activates it
/// and plays the show clip; Hide plays the hide clip and deactivates it when the clip ends (at once
/// without the clip). animation also plays "RespButtonBlink" for DeathContoller.
/// </summary>
public class KennelSticker : MonoBehaviour
{
    private const string SHOW_CLIP = "universalShow";
    private const string HIDE_CLIP = "universalHide";

    public Animation animation;

    private Coroutine hiding;

    public void Show()
    {
        if (hiding != null)
        {
            StopCoroutine(hiding);
            hiding = null;
        }
        gameObject.SetActive(true);
        if (animation != null)
            animation.Play(SHOW_CLIP);
    }

    public void Hide()
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }
        if (hiding != null)
            return;
        hiding = StartCoroutine(HideCoroutine());
    }

    private IEnumerator HideCoroutine()
    {
        if (animation != null && animation.Play(HIDE_CLIP))
        {
            while (animation.isPlaying)
                yield return null;
        }
        hiding = null;
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        hiding = null;
    }
}
