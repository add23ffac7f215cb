/*
 * Rotates the object every frame by speed degrees per second, measured in unscaled time.
 */
using UnityEngine;

public class AlwaysRotate: MonoBehaviour
{
    public Vector3 speed;

    void Update()
    {
        // Unscaled delta time keeps the rotation going while the time scale is 0.
        gameObject.transform.localRotation = Quaternion.Euler(gameObject.transform.localRotation.eulerAngles + speed *Time.unscaledDeltaTime);
    }
}
