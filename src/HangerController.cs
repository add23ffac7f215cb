/*
 * A wear shop hanger item, followed by a button that forwards its press to the shop. Init shows
 * the given wear's icon and keeps the sprite's aspect. Each frame the hanger fades with its
 * horizontal distance from ControllerTransform and plays the scroll sound when that distance
 * changes sign, and scroll direction changes from the shop controller play swing animations.
 * InitGameobject moves the content and base objects under the shared container at the hanger's
 * position, and enabling or disabling the hanger switches its content with it.
 */
using System;
using UnityEngine;
using Spine;
using UnityEngine.UI;

public class HangerController : MonoBehaviour
{
    public enum HangerDirection
    {
        None,Left,Right 
    }

    public WearShopController controller;
    public Transform ControllerTransform;
    public Animation skeleton;
    public string AnimLeft;
    public string AnimRight;
    public string AnimLeftOut;
    public string AnimRightOut;
    public string AnimLeftOut2;
    public string AnimRightOut2;
    private HangerDirection direction;

    public Image icon;
    public AspectRatioFitter iconFitter;

    public WearBehaviour WearBehaviour;

    public Transform hangersContentContainer;
    public GameObject hangerContent;
    public GameObject hangerBaseRigidbody;
    private string NextAnim;
    private bool wasSounded = false;

    private float lastPos;

    public float maxDistance = 50;
    public CanvasGroup SpriteRenderer;
    private HangerDirection lastDirection;

    private void Awake()
    {
        // The handlers are attached once in Awake, so controller and its spanner must be set
        // before the object wakes.
        controller.OnChangeScrollDirection += ControllerOnOnChangeScrollDirection;
        controller.spanner.OnFinishAutoScroll += OnEndDrag;
    }

    private string currentAnim = string.Empty;
    public void InitGameobject()
    {
        // Content and base are reparented to the container, so they no longer move with the hanger
        // and are only placed at its position here.
        hangerContent.transform.SetParent(hangersContentContainer);
        hangerContent.transform.position = transform.position;

        hangerBaseRigidbody.transform.SetParent(hangersContentContainer);
        hangerBaseRigidbody.transform.position = transform.position;

    }

    public void Init(WearBehaviour wear)
    {
        this.WearBehaviour = wear;
        icon.sprite = wear.GetIcon();
        // Aspect is width over height of the sprite bounds, so a sprite 2 units wide and 4 high
        // gives 0.5.
        iconFitter.aspectRatio = icon.sprite.bounds.size.x/icon.sprite.bounds.size.y;
    }

    void OnEnable()
    {
        wasSounded = false;
        // Seeding lastPos from the current distance keeps the first Update after enabling from
        // reading a crossing.
        lastPos = ControllerTransform.position.x - transform.position.x;

        hangerContent.SetActive(true);
    }

    void OnDisable()
    {
        hangerContent.SetActive(false);
    }

    void Update()
    {
        float dist = ControllerTransform.position.x - transform.position.x;

        float alpha = SpriteRenderer.alpha;
        if (Mathf.Abs(dist) > maxDistance)
        {
            alpha = 0.5f;
        }
        else
        {
            // Example with maxDistance 50: a distance of 25 gives Lerp(1, 0.5, 0.5) = 0.75, and
            // from 50 outward the alpha stays 0.5.
            alpha = Mathf.Lerp(1f, 0.5f, Mathf.Abs(dist)/maxDistance);
        }

        SpriteRenderer.alpha = alpha;

        // A crossing is a sign change between two frames; a frame landing exactly on 0 counts as
        // neither side, so passing through 0 plays no sound.
        if (lastPos > 0 && dist < 0 || lastPos < 0 && dist > 0)
        {
            if (!wasSounded)
            {
                SoundsController.instance.PlaySound(AudioTypes.CUSTOMIZATION_SCROLL, false);
                wasSounded = true;
            }
        }
        else
        {
            // The frame after a crossing sees the same sign again and clears the flag, so each
            // crossing sounds once.
            wasSounded = false;
        }
        lastPos = dist;
    }

    public void Tap()
    {
        Singleton<WearShopController>.Instance.OnTap(this);
    }

    private void ControllerOnOnChangeScrollDirection(HangerDirection direction)
    {
        string tempAnim = string.Empty;
        switch (direction)
        {
            // Scrolling left plays the right swing and scrolling right plays the left one.
            case HangerDirection.Left:
                tempAnim = AnimRight;
                break;
            case HangerDirection.Right:
                tempAnim = AnimLeft;
                break;
            case HangerDirection.None:
                // On stop, the out animation mirrors the last swing; if nothing has swung since
                // the last stop, nothing plays and lastDirection is kept.
                if (lastDirection == HangerDirection.Right)
                {
                    skeleton.Play(AnimLeftOut);
                    lastDirection = direction;
                }
                else if (lastDirection == HangerDirection.Left)
                {
                    skeleton.Play(AnimRightOut);
                    lastDirection = direction;
                }
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }

        skeleton.Play(tempAnim);
        lastDirection = direction;
    }

    private void OnEndDrag(int i)
    {
    }

    void StateOnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {

    }
}

public class WearShopBottomButton : MonoBehaviour
{
    public WearShopController wearShop;
    public void Change()
    {
        // Forwards the bottom button press to the wear shop.
        wearShop.OnBottomButtonChange();
    }

    public void Disable()
    {
        // Hides only this button's own object.
        gameObject.SetActive(false);
    }
}
