/*
 * Sets a flag after the camera's first render; later renders return at once.
 */
using UnityEngine;


public class SplashCamera : MonoBehaviour
{
    public SplashController splash;

    private bool start;

    private void OnPostRender()
    {
        if (start)
        {
            return;
        }
        start = true;
    }
}
