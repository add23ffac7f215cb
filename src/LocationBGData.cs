/*
 * Background layout of a location. packagePositions holds the ground "packages" on the surface,
 * each as x = left edge and y = right edge in world x.
 */
using UnityEngine;

public class LocationBGData : MonoBehaviour
{
    public Vector2[] packagePositions;
}
