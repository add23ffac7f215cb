/*
 * Force-closes a sticker when movement changes to running: the KeysSticker if one is assigned,
 * otherwise the ToggleAnimation.
 */
using UnityEngine;

public class StickerRunCloser : MonoBehaviour {    

    public KeysSticker sticker;
    public ToggleAnimation animation;
	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Any state other than Run is ignored.
    /// </summary>
    void InstanceOnOnStateChange(MovementState movementState)
    {
        if (movementState == MovementState.Run)
        {
            if (sticker != null)
            {
                sticker.ForceClose();
            }
            else
            {
                animation.ForceClose();
            }
        }
    }
}
