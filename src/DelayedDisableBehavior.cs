/*
 * Deactivates its GameObject a set number of seconds after every enable.
 */
using UnityEngine;

public class DelayedDisableBehavior : MonoBehaviour {
    public float time;

    void OnEnable() {
        Invoke("Disable", time);
    }

    public void Disable() {
        gameObject.SetActive(false);
    }

}
