/*
 * One item slot in a collection panel. It swaps between the placeholder sprite captured in Awake
 * and the item sprite given by SetItem, and re-runs ImageAutoScaler after each swap.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CollectionItemBehaviour : MonoBehaviour
{
    public Image Item;
    public GameObject Light;

    [HideInInspector]
    public Guid Guid;

    private Sprite defaultSprite;
    private Sprite itemSprite;

    private ImageAutoScaler scaler;

    private bool _collected;
    /// <summary>
    /// Setting false turns the light off and restores the placeholder. Setting true shows the item
    /// sprite and leaves the light unchanged, since CheckHasAllItems in the panel is what lights
    /// it.
    /// </summary>
    [HideInInspector]
    public bool Collected
    {
        get
        {
            return _collected;
        }
        set
        {
            if (!value)
            {
                Light.SetActive(false);
                if (defaultSprite)
                {
                    Item.sprite = defaultSprite;
                    scaler.Scale();
                }
            }
            else
            {
                if (itemSprite)
                {
                    Item.sprite = itemSprite;
                    scaler.Scale();
                }
            }
            _collected = value;
        }
    }

    void Awake()
    {
        // Whatever sprite the Image holds when the object wakes becomes the placeholder for
        // uncollected state.
        defaultSprite = Item.sprite;
        scaler = Item.GetComponent<ImageAutoScaler>();
    }

    public void SetItem(Sprite sprite, Guid guid)
    {
        itemSprite = sprite;
        Guid = guid;
    }
}
