/*
 * Turns itself off in Start. Its Update, which measures the change in Target's absolute x since
 * the last frame and scales it by Parallax, runs only once something enables the component again.
 */
using System;
using UnityEngine;

public class ParallaxBehaviour : MonoBehaviour
{
    public Transform Target;

    public float Parallax = 100f;

    private float parallaxK;

    private Camera mainCamera;

    private float lastPos;

    private float lastCamPos;

    public float offsetX;

    private DateTime startTime = UnbiasedTime.UtcNow();

    private void Start()
    {
        enabled = false;
    }

    private void Update()
    {
        Vector3 localPosition = transform.localPosition;
        startTime = UnbiasedTime.UtcNow();
        float shift = Mathf.Abs(lastCamPos) - Mathf.Abs(Target.transform.position.x);
        lastCamPos = Target.position.x;
        localPosition.x -= shift * Parallax;
    }
}
