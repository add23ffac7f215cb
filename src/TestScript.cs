/*
 * Logs a message whenever this component is enabled or disabled.
 */
using UnityEngine;

public class TestScript : MonoBehaviour
{
    void OnEnable()
    {
        Debug.Log("Active");
    }

    void OnDisable()
    {
        Debug.Log("Disable(");
    }
}
