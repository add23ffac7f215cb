/*
 * Popup that shows a won item: its icon and count. Shown for a daily bonus, bought crystals, a
 * ball bought or earned for the wheel (ShowAsGetBall), and the wheel's prize. When it shows the
 * prize of the open roll window's wheel, the spin costs a ball and the prize is given at once, and
 * the wheel gets new content when the popup goes away. RollWindowController calls OnDisable itself
 * when the wheel stopped on an empty slot: the spin then costs a ball and the wheel is refilled.
 */
using UnityEngine;
using UnityEngine.UI;

public class RollAwardScreen : MonoBehaviour
{
    public Image icon;
    public Text count;
    public Sprite ballSprite;
    public Animation anim;

    private enum ShowMode
    {
        None,
        Award,
        Ball,
        Roll
    }

    private ShowMode mode = ShowMode.None;

    public void Show(Sprite sprite, int count)
    {
        int slot = GetRollSlot(sprite, count);
        if (slot >= 0)
        {
            var window = Singleton<RollWindowController>.Instance;
            var entry = window.content[slot];
            RollController.instance.UseBall();
            entry.item.OnGetByRoll(entry.count, true);
            Open(sprite, count, ShowMode.Roll);
        }
        else
        {
            Open(sprite, count, ShowMode.Award);
        }
    }

    public void ShowAsGetBall()
    {
        Open(ballSprite, 1, ShowMode.Ball);
    }

    public void CloseWindow(bool force)
    {
        CancelInvoke("Disable");
        if (force || anim == null || anim.GetClip("Out") == null || !gameObject.activeInHierarchy)
        {
            Disable();
            return;
        }
        anim.Play("Out");
        Invoke("Disable", anim.GetClip("Out").length);
    }

    /// <summary>
    /// Also called by RollWindowController when the wheel stopped on an empty slot.
    /// </summary>
    public void OnDisable()
    {
        var shown = mode;
        mode = ShowMode.None;
        var window = Singleton<RollWindowController>.Instance;
        if (shown == ShowMode.Roll)
        {
            RefillWheel(window);
        }
        else if (shown == ShowMode.None && IsRollWindowOpen(window)
                 && window.content != null && window.winSlot >= 0 && window.winSlot < window.content.Length
                 && window.content[window.winSlot].item == null)
        {
            RollController.instance.UseBall();
            RefillWheel(window);
        }
    }

    private void Open(Sprite sprite, int value, ShowMode showMode)
    {
        CancelInvoke("Disable");
        mode = showMode;
        icon.sprite = sprite;
        count.text = value.ToString();
        count.gameObject.SetActive(value > 1 || showMode != ShowMode.Ball);
        gameObject.SetActive(true);
        if (anim != null && anim.GetClip("In") != null)
            anim.Play("In");
        SoundsController.instance.PlaySoundUI(AudioTypes.GET_REWARD, 0f);
    }

    private void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The slot of the open roll window's wheel this icon and count were won from, or -1 when the
    /// popup is not showing a wheel prize.
    /// </summary>
    private int GetRollSlot(Sprite sprite, int value)
    {
        var window = Singleton<RollWindowController>.Instance;
        if (!IsRollWindowOpen(window) || window.AwardScreen != this || window.content == null)
            return -1;
        if (Singleton<DonatPopup>.Instance != null && Singleton<DonatPopup>.Instance.gameObject.activeInHierarchy)
            return -1;

        int found = -1;
        for (int i = 0; i < window.content.Length && i < window.slots.Length; i++)
        {
            var entry = window.content[i];
            if (entry.item == null || entry.count != value || window.slots[i].sprite != sprite)
                continue;
            if (i == window.winSlot)
                return i;
            if (found < 0)
                found = i;
        }
        return found;
    }

    private static bool IsRollWindowOpen(RollWindowController window)
    {
        return window != null && window.gameObject.activeInHierarchy;
    }

    private static void RefillWheel(RollWindowController window)
    {
        if (window == null)
            return;
        window.GenerateContent();
        window.UpdateWinSlot();
        if (window.gameObject.activeInHierarchy)
            window.UpdateInfo();
    }
}
