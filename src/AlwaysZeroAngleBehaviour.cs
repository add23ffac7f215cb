/*
 * Resets the RectTransform's world rotation to identity every frame, which cancels any rotation
 * inherited from its parents.
 */
using UnityEngine;

public class AlwaysZeroAngleBehaviour: MonoBehaviour
{
    private static Quaternion angle = Quaternion.Euler(0,0,0);

    private RectTransform rect;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    void Update()
    {
        rect.rotation = angle;
    }
}
