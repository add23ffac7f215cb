/*
 * Holds Dino sprites, a size, random X and Y position borders and a save ID.
 */
using UnityEngine;

public class DinoData : MonoBehaviour
{
    public Sprite[] Dino;
    public int Height;
    public int Width;
    public IVector2 positionXRandomBorders;
    public IVector2 positionYRandomBorders;
    public int SaveID;
}
