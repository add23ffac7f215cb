using System.Collections.Generic;
using UnityEngine;

public class AbstractLocationData : MonoBehaviour {

    public int Width;
    public int Height;
    public LocationGraphicPack graphicPack;
    public string SceneName;
    public int[] colorPositions;
    public GroundLayer[] layers;
    public DinoData[] dinos;
    public int SaveID;
    public bool sleepAfterGenerate;

    /// <summary>
    /// Location to connect with the current one.
    /// </summary>
    public AbstractLocationData nextLocation;
    public LocationBGData bgData;
    /// <summary>
    /// Position of the first(spawn) block in the location
    /// </summary>
    public Vector2 startPosition;
    /// <summary>
    /// Position of the block which looks like a kennel
    /// </summary>
    public Vector2 positionInKennel;
    public ItemData[] defaultItemsChest;
    public ItemData[] defaultItemsInventory;
    /// <summary>
    /// Is the current location should be additive to the original one
    /// </summary>
    public bool IsAdditiveLocation = false;
    /// <summary>
    /// In case of additive location this is a final destination with reserved points.
    /// </summary>
    public ChestBehaviour additiveChest = null;
    public List<ItemBehaviour> partsPrefabs;

    public Color[] levelColors = { new Color(215f / 255f, 163f / 255f, 107f / 255f, 1), new Color(190f/255f,136f/255f,85f/255f, 1), new Color(149f/255f,99f/255f,51f/255f, 1), new Color(149f / 255f, 99f / 255f, 51f / 255f, 1) };
    public Vector4 levelRange;
}
