/*
 * One item icon on a collection shelf. Init shows the sprite at native size, centred and dimmed;
 * SetActive later tints it white for collected items or 60%-alpha black otherwise. An item whose
 * GUID is in CollectionController.newItems starts at scale zero. When it first comes on screen
 * vertically, its GUID moves from newItems to oldItems, collectionChanged is set and a bounce
 * plays.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CollectionShelfItem : MonoBehaviour
{
    public Image image;
    public AspectRatioFitter ratioFitter;
    public LocationItemData item;
    public bool checkVisible;


    public void SetActive(bool value)
    {   
        
        if (value)
        {
            image.color = Color.white;
        }
        else
        {
            var col = Color.black; col.a = 0.6f;
            image.color = col;
        }
    }
    
    public void Init(LocationItemData item)
    {
        this.item = item;
        image.sprite = item.icon;
        ratioFitter.aspectRatio = image.sprite.bounds.size.x / image.sprite.bounds.size.y;
        // The aspect ratio is stored but the fitter is disabled, so SetNativeSize sets the size.
        ratioFitter.enabled = false;
        image.SetNativeSize();
        image.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        image.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        image.transform.localPosition = Vector3.zero;
		var col = Color.black; col.a = 0.24f;
		image.color = col;
        // OnEnable is called directly so the new-item check runs even when the object is already
        // active.
        this.OnEnable();
    }

    void OnEnable()
    {
        if (item == null)
        {
            return;
        }

        var id = item.GuidForObject.ItemGUIDString;
        
        if (Singleton<CollectionController>.Instance.newItems.Contains(id))
        {
            checkVisible = true;
            image.transform.localScale = Vector3.zero;
        }
        else
        {
            checkVisible = false;
        }
    }
    
    void Update()
    {
        // The bounce starts only while the GUID is still in newItems.
        if ( checkVisible && IsVisible() && Singleton<CollectionController>.Instance.newItems.Contains(item.GuidForObject.ItemGUIDString))
        {
            StartBounce();
        }
    }

    void StartBounce()
    {
        Singleton<CollectionController>.Instance.newItems.Remove(item.GuidForObject.ItemGUIDString);
        Singleton<CollectionController>.Instance.oldItems.Add(item.GuidForObject.ItemGUIDString);
        Singleton<CollectionController>.Instance.collectionChanged = true;

        StartCoroutine(Bounce());
        checkVisible = false;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        // Full scale is restored on disable, so an interrupted bounce or an unseen new item is not
        // left small.
        image.transform.localScale = Vector3.one;
    }
    
    /// <summary>
    /// The first loop grows the scale from 0 to 1.2 in about 0.5 s, since t rises by 2 per second.
    /// The second loop eases from 1.2 to 1. Lerp clamps t, so the scale stays at 1 until the object
    /// is disabled.
    /// </summary>
    IEnumerator Bounce()
    {
        float scale = 0;
        
        while (true)
        {
            if (scale >= 1)
            {
                break;
            }

            image.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 1.2f, scale);
            scale += Time.deltaTime * 2;
            yield return null;
        }

        scale = 0;
        
        while (true)
        {
            image.transform.localScale = Vector3.Lerp( Vector3.one * 1.2f,Vector3.one, scale);
            scale += Time.deltaTime * 2;
            yield return null;
        }
    }
    
    bool IsVisible()
    {
        var pos = Camera.main.WorldToViewportPoint(transform.position);
        // Only the vertical viewport position counts, strictly between 0 and 1.
        return pos.y > 0 && pos.y < 1;
    }
}
