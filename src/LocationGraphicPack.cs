/*
 * Groups the sprites and background colour that give a location its look. The fields are set in
 * the Unity Inspector, where Header attributes add Stones and TopBackground headings and Tooltip
 * texts appear on hover.
 */
using UnityEngine;

public class LocationGraphicPack : MonoBehaviour {
   
   
    public Sprite[] DarkSprites;
    public Sprite[] SideBorders;

    public Color BgColor;

    public Sprite[] BordersBetweenLayers;

    /// <summary>
    /// CornerLeft and CornerRight carry the same tooltip text, so the Inspector shows one shared
    /// description for both.
    /// </summary>
    [Tooltip("Внутренние углы слева/справа")]
    public Sprite CornerLeft;
    
    [Tooltip("Внутренние углы слева/справа")]
    public Sprite CornerRight;
    
    [Tooltip("Внешний угол, который связывает 2 SideBorders")]
    public Sprite CornerOut;
    
    [Tooltip("Небольшой полукруглый выступ при копании")]
    public Sprite CornerEnd;

    [Header("Stones")]

    [Tooltip("Круглые разбивающиеся камни")]
    public Sprite[] RoundStones;

    [Tooltip("Неразрушающиеся после падения камни")]
    public Sprite[] UndestroyableDropStone;

    [Tooltip("Простые квадратные камни")]
    public Sprite[] SquareStones;

    [Tooltip("Админ камни")]
    public Sprite[] AdminStones;

    [Tooltip("Мелкие камни под камнем")]
    public Sprite[] DecorationForBlock;

    [Header("TopBackground")]

    [Tooltip("Трава над тайлом (упорядоченно)")]
    public Sprite[] TopGrassSprites;

    /// <summary>
    /// The hole, grass and thicket sprites below have no header of their own, so the Inspector
    /// lists them under the TopBackground heading.
    /// </summary>
    public Sprite LeftHoleSprite;
    public Sprite RightHoleSprite;

    public Sprite SingleHoleSprite;
    public Sprite FullHoleSprite;

    public Sprite leftDigGrass;
    public Sprite rightDigGrass;

    public Sprite leftHoleGrass;
    public Sprite rightHoleGrass;

    public Sprite Thicket;
    

}
