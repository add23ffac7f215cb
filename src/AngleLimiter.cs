/*
 * Each LateUpdate clamps the RectTransform's local Z rotation to 300–360° or 0–60°; whenever it
 * clamps, the height is set to topBorder.
 */
using UnityEngine;

public class AngleLimiter : MonoBehaviour
{
    public RectTransform  RectTransform;
    public float topBorder = 250f;

    void Start()
    {

    }
    void LateUpdate()
    {
        Vector3 euler = RectTransform.transform.localRotation.eulerAngles;
        // Euler Z is read in 0–360, so 90° snaps to 60° and 250° snaps to 300°; exactly 180° falls
        // in this first band.
        if (euler.z > 60f && euler.z <= 180f)
        {
            RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, topBorder);
            euler.z = 60f;
        }
        if (euler.z > 180f && euler.z <= 300f)
        {
            RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, topBorder);
            euler.z = 300f;
        }

        RectTransform.transform.localRotation = Quaternion.Euler(euler);
    }
}
