/*
 * Deactivates a target object only when the Animator is playing in the chosen direction.
 */
using UnityEngine;

public class AnimSpeedDisabled : MonoBehaviour {

    public bool posAnim = false;

    public Animator Animator;

    public GameObject go;
	
    public void Disable()
    {
        // When posAnim is true, only forward playback (speed > 0) disables the target; otherwise
        // only reverse playback does. A speed of 0 never disables it.
        if(posAnim&&Animator.speed > 0)
            go.SetActive(false);
        if (!posAnim&&Animator.speed < 0)
            go.SetActive(false);
    }
}
