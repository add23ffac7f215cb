/*
 * Icons are kept by ItemGUIDString in icons, so each key shows one icon. Icons added with animate
 * wait hidden in waiting until TryShowKey reveals them all and opens the sticker. RemoveKey
 * destroys a key's icon; when the last one goes, the sticker snaps closed and deactivates. The
 * opened flag keeps Open from replaying the In clip until ForceClose resets it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD sticker with the icons of the keys in the bag. A picked-up key's icon appears when the
/// flying key reaches the sticker (TryShowKey); the sticker opens to show a new key and closes at
/// once when the dog runs.
/// </summary>
public class KeysSticker : MonoBehaviour
{
    public Image keyIconPrefab;
    public Transform content;
    public Animation stickerAnimation;
    public string inClip = "In";
    public string outClip = "Out";

    /// <summary>
    /// One icon per key GUID; a second AddKey for the same key is ignored.
    /// </summary>
    private readonly Dictionary<string, Image> icons = new Dictionary<string, Image>();
    /// <summary>
    /// Icons created hidden that TryShowKey will show together.
    /// </summary>
    private readonly List<Image> waiting = new List<Image>();
    private bool opened;

    public void AddKey(KeyBehaviour key)
    {
        AddKey(key, false);
    }

    public void AddKey(KeyBehaviour key, bool animate)
    {
        if (key == null || icons.ContainsKey(key.ItemGUIDString))
        {
            return;
        }

        Image icon = Instantiate(keyIconPrefab, content);
        icon.sprite = key.stickerSprite;
        icons.Add(key.ItemGUIDString, icon);
        if (animate)
        {
            // Hidden until the flying key reaches the sticker.
            icon.gameObject.SetActive(false);
            waiting.Add(icon);
        }
        else
        {
            icon.gameObject.SetActive(true);
        }
    }

    public void TryShowKey()
    {
        if (waiting.Count == 0)
        {
            return;
        }

        foreach (Image icon in waiting)
        {
            if (icon != null)
            {
                icon.gameObject.SetActive(true);
            }
        }

        // Cleared so a later TryShowKey with nothing new neither shows icons again nor reopens.
        waiting.Clear();
        Open();
    }

    public void RemoveKey(KeyBehaviour key)
    {
        Image icon;
        if (key == null || !icons.TryGetValue(key.ItemGUIDString, out icon))
        {
            return;
        }

        icons.Remove(key.ItemGUIDString);
        // Also dropped from waiting, so TryShowKey never activates a destroyed icon.
        waiting.Remove(icon);
        Destroy(icon.gameObject);
        if (icons.Count == 0)
        {
            ForceClose();
            gameObject.SetActive(false);
        }
    }

    private void Open()
    {
        if (opened || stickerAnimation == null)
        {
            return;
        }

        opened = true;
        stickerAnimation.Play(inClip);
    }

    public void ForceClose()
    {
        if (!opened)
        {
            return;
        }

        // Cleared even with no animation, so the next Open can play In.
        opened = false;
        if (stickerAnimation == null)
        {
            return;
        }

        stickerAnimation.Play(outClip);
        // Jumping Out to its end and sampling applies the closed pose in this frame instead of
        // animating it.
        stickerAnimation[outClip].time = stickerAnimation[outClip].length;
        stickerAnimation.Sample();
    }
}
