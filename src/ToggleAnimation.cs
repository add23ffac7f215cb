/*
 * A sticker that opens and closes by clicking: Toggle plays the "In" clip when closed and "Out"
 * when open. ForceClose closes it at once (StickerRunCloser uses it when the dog runs).
 */
using UnityEngine;

public class ToggleAnimation : MonoBehaviour
{
    public Animation animation;
    public string inClip = "In";
    public string outClip = "Out";

    private bool opened;

    public void Toggle()
    {
        opened = !opened;
        animation.Play(opened ? inClip : outClip);
    }

    public void ForceClose()
    {
        if (!opened)
            return;
        opened = false;
        animation.Play(outClip);
        // Jumps to the end of the clip so the sticker is closed this frame.
        animation[outClip].time = animation[outClip].length;
        animation.Sample();
    }
}
