/*
 * Keeps target's active state matching this object: it is switched on in OnEnable, off in
 * OnDisable, and copied at Start.
 */
using UnityEngine;

public class ObjectActiveDubler : MonoBehaviour
{
    public GameObject target;

    private void Start()
    {
        target.SetActive(gameObject.activeInHierarchy);
    }

    private void OnEnable()
    {
        target.SetActive(true);
    }

    private void OnDisable()
    {
        target.SetActive(false);
    }
}
