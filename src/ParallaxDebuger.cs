/*
 * Logs every frame this object's name and its distance to camera.
 */
using UnityEngine;

public class ParallaxDebuger : MonoBehaviour
{
    public Transform camera;

    private void Update()
    {
        Debug.Log(gameObject.name + " " + Vector3.Distance(transform.position, camera.position));
    }
}
