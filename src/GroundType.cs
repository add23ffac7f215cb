using UnityEngine;

/// <summary>
/// The art of a ground layer.
/// </summary>
public class GroundType : MonoBehaviour
{
    public Sprite mainSprite;
}
