/*
 * Base class for scene objects that something else can destroy by calling Break.
 */
using UnityEngine;

public abstract class BreakableMonoBehaviour : MonoBehaviour
{
    public abstract void Break();
}
