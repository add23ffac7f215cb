/*
 * Runs one inventory slot: Init shows an item's icon, or hides the icon and count when there is no
 * data or item. Touch pointer events highlight the slot or mark it to shrink, and Update eases its
 * scale between 0.6 and 0.8. During the tutorial the item getter returns the tutorial's tnt.
 * TempInitForTutorial shows only the slot flagged as the tnt container, and RefreshAfterTutorial
 * rebuilds from the data saved by Init. Blocking visuals and the price label position are switched
 * by SetBlocked and SetBlockedObjectsToDown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{

    public Text lblCount;
    public Image icon;
    public bool isContainerForTutorialTnt,isTutorialNow;
    private AbstractItem _item;

    public AbstractItem item
    {
        get
        {
            // While the tutorial runs, every reader of item sees the tutorial tnt, whatever _item
            // holds, so click checks use it; CheckSide reads _item directly instead.
            if (isTutorialNow)
            {
                return IngameTutorial.instance.tnt;
            }
            return _item;
        }
        set { _item = value; }
    }
    public Image bgImage,bgLightImage;
    public Transform parentLeft, parentDown;
    public GameObject blockedPrice;
    public AspectRatioFitter aspectRatioFitter;

    public int slotNumber;
    private ItemData currentData;
    private bool smallSize;
    private float sizeModify;
    private void OnEnable()
    {
        sizeModify = 1f;
    }

    public void CheckSide()
    {
        if (_item is RocketBehaviour)
        {
            // Mirrors the icon on X for a rocket when the dog faces left, so the icon matches the
            // dog's direction.
            icon.transform.localScale = DogBehaviour.instance.IsFacingRight() ? new Vector3(1f, 1f) : new Vector3(-1, 1);
        }
        else
        {
            icon.transform.localScale = new Vector3(1, 1);
        }
    }

    public GameObject[] blockedObjects;

    public void Init(ItemData data) 
    {
        // Stored before the null check, so RefreshAfterTutorial can restore an empty slot as well
        // as a filled one.
        currentData = data;
        if (data == null || data.item == null)
        {
            icon.gameObject.SetActive (false);
            lblCount.gameObject.SetActive (false);
            item = null;
            return;
        }
        item = data.item;

        icon.gameObject.SetActive (true);
        lblCount.gameObject.SetActive (false);
        // The count text is updated but the label stays hidden.
        lblCount.text = data.count.ToString();
        Sprite sprite = data.item.GetIcon ();
        icon.sprite = sprite;
        // Fits the image box to the sprite's shape; for example, bounds of 2 by 1 give an aspect
        // ratio of 2.
        float aspectRatio = sprite.bounds.size.x / sprite.bounds.size.y;
        aspectRatioFitter.aspectRatio = aspectRatio;
    }

    public void TempInitForTutorial()
    {
        isTutorialNow = true;
        if (isContainerForTutorialTnt)
        {
            icon.gameObject.SetActive(true);
            lblCount.gameObject.SetActive(false);
            lblCount.text = 1.ToString();
            Sprite sprite = IngameTutorial.instance.tnt.GetIcon();
            icon.sprite = sprite;
            float aspectRatio = sprite.bounds.size.x / sprite.bounds.size.y;
            aspectRatioFitter.aspectRatio = aspectRatio;
        }
        else
        {
            // Every slot other than the tnt container is deactivated entirely for the tutorial.
            gameObject.SetActive(false);
            icon.gameObject.SetActive(false);
            lblCount.gameObject.SetActive(false);
        }
    }

    public void RefreshAfterTutorial() 
    {
        isTutorialNow = false;
        gameObject.SetActive(true);
        // Re-runs Init with the data saved before the tutorial, so the slot shows its real item
        // again.
        Init(currentData);
    }

    public void Clear ()
    {
        // Only the visuals are hidden; item and currentData keep their values.
        icon.gameObject.SetActive (false);
        lblCount.gameObject.SetActive (false);
    }

    public void Update()
    {
        if (smallSize)
        {
            // The scale moves 1 unit per second of unscaled time, so it still animates when
            // Time.timeScale is 0, and the full 0.6 to 0.8 swing takes 0.2 s.
            sizeModify -= Time.unscaledDeltaTime;
        }
        else
        {
            sizeModify += Time.unscaledDeltaTime;
        }

        // OnEnable sets the value to 1, so the first Update clamps it straight to 0.8 unless the
        // slot is shrinking.
        if (sizeModify < 0.6f)
        {
            sizeModify = 0.6f;
        }
        if (sizeModify > 0.8f)
        {
            sizeModify = 0.8f;
        }
        transform.localScale = Vector3.one * sizeModify;
    }

    #region IPointerEnterHandler implementation

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Returns when there are no active touches, so mouse pointer events have no effect here.
        if (Input.touchCount == 0)
        {
            return;
        }
        if (Singleton<InventoryItemsController>.Instance.IsBlocked(slotNumber))
        {
            return;
        }
        if (item == null)
        {
            smallSize = true;
            EnableLight(false);
            return;
        }
        // A clickable item lights the slot but leaves smallSize as it was; an empty slot or an
        // unclickable item shrinks it with no light.
        if (item.CanClick())
        {
            EnableLight(true);
        }
        else
        {
            smallSize = true;
            EnableLight(false);
        }

    }

    private void OnDisable()
    {
        EnableLight(false);
    }

    void EnableLight(bool value)
    {
        // The light can turn on only while TouchBehaviour.PRESSURE_TOUCH is true.
        value &= TouchBehaviour.PRESSURE_TOUCH;
        Color newColor = bgImage.color;
        newColor.a = value ? 0 : 1;
        bgLightImage.enabled = value;
    }

    #endregion

    #region IPointerExitHandler implementation

    public void OnPointerExit(PointerEventData eventData)
    {
        smallSize = false;
        EnableLight(false);
    }

    #endregion   

    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press is handled like a hover, and a release like an exit, so the highlight follows
        // the finger.
        OnPointerEnter(eventData);
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(PointerEventData eventData)
    {
        OnPointerExit(eventData);    
    }

    #endregion

    public void SetBlocked(bool b)
    {
        for (int i = 0; i < blockedObjects.Length; i++)
        {
            blockedObjects[i].SetActive(b);
        }
    }

    public void SetBlockedObjectsToDown(bool enable)
    {
        if (blockedPrice == null)
        {
            return;
        }
        // Moves the price label under one of two anchors and resets its local position and scale
        // so it sits exactly at that anchor's origin.
        blockedPrice.transform.SetParent(enable ? parentDown : parentLeft);
        blockedPrice.transform.localPosition = Vector3.zero;
        blockedPrice.transform.localScale = Vector3.one;
    }
}
