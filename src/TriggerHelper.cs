using System;
using UnityEngine;

/// <summary>
/// Forwards the trigger messages of its collider to whoever listens.
/// </summary>
public class TriggerHelper : MonoBehaviour
{
    public Action<Collider2D> OnEnter;
    public Action<Collider2D> OnExit;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (OnEnter != null)
            OnEnter(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (OnExit != null)
            OnExit(other);
    }
}
