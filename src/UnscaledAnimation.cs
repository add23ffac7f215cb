/*
 * Advances the Spine skeleton by real elapsed time while timeScale is zero.
 */
using UnityEngine;
using Spine.Unity;

public class UnscaledAnimation : MonoBehaviour {

    public SkeletonAnimation animation;

    void Update() {
        if(Time.timeScale == 0) {
            animation.Update(Time.unscaledDeltaTime);
        }
    }
}
