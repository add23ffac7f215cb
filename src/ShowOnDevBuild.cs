/*
 * Keeps this object active only in development builds and hides it otherwise.
 */
using UnityEngine;

public class ShowOnDevBuild : MonoBehaviour
{

    private void Awake()
    {
        gameObject.SetActive(Debug.isDebugBuild);
    }
}
