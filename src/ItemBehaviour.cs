/*
 * Handles one dug-up world item, which holds either collectible data set by Init or a usable
 * AbstractItem set by InitAsUseable. The state property moves the Rigidbody2D between sleeping
 * underground and awake, while IsContainded switches between kinematic physics and gravity and
 * turns the pickup trigger off or on. Each Pickup method stops running coroutines and starts
 * FlyOutCoroutine, which plays the shared fly animation and a flight that depends on the item's
 * kind. PostFlyOut then credits the item and passes its save record to the deletable list. Light
 * and unlimited-energy flags together decide when ShowUniversal and HideUniversal play the show
 * and hide clips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Events;

[System.Serializable]
public class ItemBehaviour : MonoBehaviour, IGuidObject
{
    #region GetterSetters
    /// <summary>
    /// Set by Init. When it is non-null, its guid, collection, price and task flag take precedence
    /// over the usable item and over this object's own components.
    /// </summary>
    public LocationItemData iteminside { get; protected set; }

    protected DBDateItem dbData;
    /// <summary>
    /// Save record. Save creates it on first use, and PostFlyOut hands it to
    /// DBController.AddToDeletableList once the item is collected.
    /// </summary>
    public DBDateItem DbData { get => dbData; set => dbData = value; }


    public GameObject SellAnimationCost;
    public SpriteRenderer SpriteRenderer;
    public GameObject PickupTrigger;

    public bool IsUseableItem = false;
    public AbstractItem useableItem = null;
    public TextMesh countText;
    /// <summary>
    /// Block that holds the item, recorded by SetIsContainedTrue.
    /// </summary>
    public FilledBlockController inBlock = null;

    /// <summary>
    /// When true, the state setter puts the sprite on the "Map" sorting layer while Underground and
    /// on "Items" otherwise. InitAsUseable turns it on for ActionScrollBehaviour items.
    /// </summary>
    public bool setItemLayerWhenDig = false;

    /// <summary>
    /// Filled on first lookup, and only when neither collectible data nor a usable item is present.
    /// </summary>
    GuidForObject cachedGuid;
    ItemLightTrigger trigger;
    /// <summary>
    /// Lookup order is collectible data first, then the usable item, then this object's own
    /// GuidForObject component, which is cached after the first GetComponent call.
    /// </summary>
    public GuidForObject GuidForObject
    {
        get
        {
            if(iteminside != null)
            {
                return iteminside.GuidForObject;
            }
            if (useableItem != null)
            {
                return useableItem.GuidForObject;
            }
            if (cachedGuid == null)
            {
                cachedGuid = GetComponent<GuidForObject>();
            }
            return cachedGuid;
        }

    }
    void Start() {
        // The item's Animation lives on the sprite child, not on this object, and is also fetched
        // lazily elsewhere because HideUniversal does nothing without it.
        Animation = SpriteRenderer.GetComponent<Animation>();
        trigger = SpriteRenderer.gameObject.AddComponent<ItemLightTrigger>();
    }
    /// <summary>
    /// Resolves the guid through UseableItemController. If the guid is unknown, the method returns
    /// with the item left uninitialised.
    /// </summary>
    public void InitAsUseable(string guid)
    {
        GameObject item = Singleton<UseableItemController>.Instance.GetItem(guid);
        if (item == null)
        {
            return;
        }
        InitAsUseable(item.GetComponent<AbstractItem>());
    }
    /// <summary>
    /// Stored only. The label updates when EnableText is called, and Save and PostFlyOut read the
    /// value.
    /// </summary>
    public void SetCount(int count)
    {
        this.Count = count;
    }

    /// <summary>
    /// Defaults to 1. Crystal and gold items add this amount when they land, and Save writes it to
    /// the record.
    /// </summary>
    private int Count = 1;
    public void EnableText()
    {
        // The label appears only for stacks: a count of 1 leaves it hidden, and a count of 3 shows
        // "3".
        if (countText != null && Count > 1)
        {
            countText.gameObject.SetActive(true);
            countText.text = Count.ToString();
        }
    }
    /// <summary>
    /// Sets the icon and object name from the usable item. It then subscribes energy scrolls to
    /// unlimited-energy changes and reshapes the BoxCollider2D by item kind: scrolls keep their
    /// size but move down to offset -0.04 and switch layers when dug, while other usable items are
    /// flattened to height 0.02 at zero offset.
    /// </summary>
    public void InitAsUseable(AbstractItem item)
    {
        useableItem = item;
        SpriteRenderer.sprite = item.GetIcon();
        name = item.name;
        if (item != null)
        {
            ActionScrollBehaviour energyItem = item as ActionScrollBehaviour;
            // Only action scrolls with the ENERGY flag react to unlimited energy, hiding while it
            // is on.
            if (energyItem != null && energyItem.type.HasFlag(ActionScrollBehaviour.ActionScrollTypes.ENERGY))
            {
                UnlimEnergyDepend = true;
                // If unlimited energy is already on, the item hides at once. Animation is fetched
                // here because HideUniversal returns early when it is null, and force zeroes the
                // sprite scale without waiting for the clip.
                if (EnergyController.IsUnlimEnergyEnabled)
                {
                    ShowedByEnergy = false;
                    Animation = SpriteRenderer.GetComponent<Animation>();
                    HideUniversal(true);
                }
                // OnDestroy removes this handler because UnlimEnergyDepend is set.
                EnergyController.OnUnlimEnergyChange += OnUnlimEnergyChange;
            }
            else
            {
                UnlimEnergyDepend = true;
            }
        }
        BoxCollider2D colliderEx = GetComponent<BoxCollider2D>();
        // Uses UnityEngine.Object's implicit bool conversion, so this is true only when the item
        // is an ActionScrollBehaviour.
        if (item as ActionScrollBehaviour)
        {
            colliderEx.offset = new Vector2(colliderEx.offset.x, -0.04f);
            setItemLayerWhenDig = true;
        }
        else
        {
            colliderEx.size = new Vector2(colliderEx.size.x, 0.02f);
            colliderEx.offset = new Vector2(colliderEx.offset.x, -0.00f);
        }
    }
    /// <summary>
    /// Falls back to the GuidForObject property, which can resolve to the usable item's guid.
    /// </summary>
    public Guid ItemGUID
    {
        get
        {
            if (iteminside != null)
            {
                return iteminside.GuidForObject.ItemGUID;
            }
            else
            {
                return GuidForObject.ItemGUID;
            }
        }
    }
    /// <summary>
    /// Unlike ItemGUID, the fallback here reads this object's own GuidForObject component directly.
    /// CheckAndSetBackGround and PostFlyOut use this string.
    /// </summary>
    public string ItemGUIDString
    {
        get
        {
            if (iteminside != null)
            {
                return iteminside.GuidForObject.ItemGUIDString;
            }
            else
            {
                return GetComponent<GuidForObject>().ItemGUIDString;
            }
        }
    }
    /// <summary>
    /// Base values. Derived classes may override them, and key items are otherwise recognised by
    /// type checks against KeyBehaviour.
    /// </summary>
    public virtual bool IsSimple
    {
        get
        {
            return true;
        }
    }
    public virtual bool IsKey
    {
        get
        {
            return false;
        }
    }


    /// <summary>
    /// InWorld is an alias with the same value as Underground, so any comparison treats the two as
    /// equal.
    /// </summary>
    public enum ItemState
    {
        Underground,
        IsDisapperaring,
        Disappeared,
        Free,
        IsFlyingToBag,
        InBag,
        IsSelling,
        InWorld = Underground
    };
    public ItemState _state = ItemState.Underground;
    /// <summary>
    /// Side effects depend on the transition. Leaving Underground wakes the body, re-shows an item
    /// that light had hidden and stops LightController tracking. Entering Underground puts the body
    /// to sleep.
    /// </summary>
    public ItemState state
    {
        get
        {
            return _state;
        }
        set
        {
            // Compares the old value before assignment, so the wake-up runs once per exit from
            // Underground. Setting Underground again triggers nothing here.
            if (_state == ItemState.Underground && value != ItemState.Underground)
            {
                RigidBody.WakeUp();

                if (!ShowedByLight)
                {
                    ShowByVisible();
                }

                if (Singleton<LightController>.Instance != null)
                    Singleton<LightController>.Instance.StopLookOnItem(this);
            }
            _state = value;

            if (setItemLayerWhenDig)
            {
                // Reads the new state, so Free, InBag and every other state put the sprite on
                // "Items".
                SpriteRenderer.sortingLayerName = state == ItemState.Underground ? "Map" : "Items";
            }

            if(_state == ItemState.Underground)
            {
                RigidBody.Sleep();
            }
        }
    }
    public bool isPortalItem = false;
    public bool isCrystalItem = false;
    public bool isGoldItem = false;
    public bool isRollBallItem = false;
    Rigidbody2D _rigidBody;
    private List<GameObject> bgGoList;
    public bool haveBg = false;
    Transform bg;

    const int FLYOUT_FRAME_COUNT = 225;
    const float FLYOUT_TIME = 0.5f;
    /// <summary>
    /// Remembered for the flight and reset to 0 by PostFlyOut.
    /// </summary>
    float pickupBagBarValue = 0.0f;
    /// <summary>
    /// OnCenterFlyAnimation sets this and moveToBag, and UniversalFlyCoroutine consumes them each
    /// frame.
    /// </summary>
    bool wasCenterAnimation = false;
    bool moveToBag = false;
    bool animBlock = false;
    /// <summary>
    /// Keeps UniversalFlyCoroutine looping, even after the animation stops, until TargetBagMove
    /// clears it.
    /// </summary>
    bool readyMove = false;
    #endregion

    /// <summary>
    /// Rise time for the first bounce in ToGoldCoroutine, used to derive the rise speed.
    /// </summary>
    const float TOGOLD_FLYUP_TIME = 0.15f;
    const float TOGOLD_SCALE_TIME = 0.15f;

    /// <summary>
    /// Items start contained: kinematic, no gravity, asleep and with the pickup trigger off. They
    /// draw at sorting order 27. An object without a BoxCollider2D returns early and keeps its
    /// default collider settings and collision mode.
    /// </summary>
    void Awake()
    {
        IsContainded = true;
        SpriteRenderer.sortingOrder = 27;
        BoxCollider2D colliderEx = GetComponent<BoxCollider2D>();
        if (colliderEx == null)
        {
            return;
        }
        colliderEx.size = new Vector2(0.50f, 0.1f);
        RigidBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        if (!RigidBody.isKinematic)
        {
            RigidBody.isKinematic = true;
            RigidBody.isKinematic = false;
        }
    }

    /// <summary>
    /// Raised by PostFlyOut only for items whose data has a collection. Handlers receive null event
    /// arguments.
    /// </summary>
    protected event EventHandler CheckAchievment;
    protected void RaiseCheckAchievment()
    {
        if (CheckAchievment != null)
            CheckAchievment(this, null);
    }

    private Rigidbody2D RigidBody
    {
        get
        {
            // Cached after the first GetComponent call, so the lookup happens once per object.
            return _rigidBody ?? (_rigidBody = GetComponent<Rigidbody2D>());
        }
    }

    /// <summary>
    /// Derived from isKinematic, so any code that changes kinematic mode also changes this value.
    /// </summary>
    public bool IsContainded
    {
        get
        {
            return RigidBody.isKinematic == true;
        }
        private set
        {
            // Setting true freezes the item in place and hides the pickup trigger. Setting false
            // restores gravity 1 so the item can fall and be picked up.
            if (value)
            {
                RigidBody.Sleep();
                RigidBody.gravityScale = 0.0f;
                RigidBody.isKinematic = true;
                PickupTrigger.SetActive(false);
            }
            else
            {
                RigidBody.WakeUp();
                RigidBody.gravityScale = 1.0f;
                RigidBody.isKinematic = false;
                PickupTrigger.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Null for usable items and for items with no collectible data.
    /// </summary>
    public Collection AchievmentGroup
    {
        get
        {
            if (iteminside != null)
            {
                return iteminside.collection;
            }
            return null;
        }
    }

    /// <summary>
    /// Releases the item from its block. With checkValue the call does nothing when the item is
    /// already free. With wakeUpRigidbody and the item still Underground, the state moves to Free
    /// through the setter, which also stops light tracking. Otherwise the state is left as it was.
    /// </summary>
    public void SetIsContainedFalse(bool wakeUpRigidbody = true, bool checkValue = false)
    {
        if (checkValue && !IsContainded)
        {
            return;
        }
        IsContainded = false;
        if (wakeUpRigidbody && state == ItemState.Underground)
        {
            state = ItemState.Free;
        }
    }

    /// <summary>
    /// Freezes the item and records which block contains it.
    /// </summary>
    public void SetIsContainedTrue(FilledBlockController block)
    {
        IsContainded = true;
        inBlock = block;
    }

    /// <summary>
    /// Фон вокруг новых сокровищ
    /// </summary>
    void CheckAndSetBackGround()
    {
        // Items that already have a background, and usable, crystal, ball and gold items, only
        // play the plain find sound.
        if (haveBg || IsUseableItem || isCrystalItem || isRollBallItem || isGoldItem)
        {
            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND, false);
            return;
        }

        if (this is KeyBehaviour)
        {
            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND, false);
            return;
        }

        // Collectible data with no collection counts as an ordinary find.
        if (iteminside != null && iteminside.collection == null)
        {
            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND, false);
            return;
        }

        // Linear scan of ItemsController.items by guid string. The collection background appears
        // only while the item is not yet recorded as collected.
        if (Singleton<ItemsController>.Instance.items.Any(behaviour => behaviour.GuidForObject.ItemGUIDString.Equals(ItemGUIDString) )
            && !Singleton<CollectionController>.Instance.IsItemCollected(ItemGUIDString))
        {
            SetAchievBackground();
            SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
            return;
        }

        if (isPortalItem)
        {
            // SetPortalBackground plays NEW_OBJECT_FIND itself, so this branch has no sound call
            // of its own.
            SetPortalBackground();
        }
        else
        {
            SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
            return;
        }

    }

    /// <summary>
    /// Builds the record on first call, using the usable item's guid and USEABLE type for usable
    /// items and the collection guid otherwise. State and Count are refreshed on every call, but
    /// DBController.AddObject is called only when the position differs from the stored one.
    /// </summary>
    public virtual void Save()
    {
        if (dbData == null)
        {
            dbData = new DBDateItem();
            dbData.Guid = IsUseableItem ? useableItem.ItemGUID.ToString() : ItemGUIDString;
            dbData.ItemType = IsUseableItem ? ItemsTypes.USEABLE : ItemsTypes.COLLECTION;
            dbData.State = state;
        }

        dbData.State = state;
        dbData.Count = Count;
        // Exact float comparison. An item saved twice without moving has its record fields updated
        // but is not passed to AddObject again.
        if (transform.position.x == dbData.PositionX && transform.position.y == dbData.PositionY)
        {
            return;
        }

        dbData.PositionX = transform.position.x;
        dbData.PositionY = transform.position.y;

        Singleton<DBController>.Instance.AddObject(dbData);
    }

    /// <summary>
    /// Instantiates a three-level hierarchy under the sprite (background, top, text). It is marked
    /// haveBg and listed in bgGoList so DisableBg can hide it later.
    /// </summary>
    void SetPortalBackground()
    {
        haveBg = true;
        if (bgGoList == null)
        {
            bgGoList = new List<GameObject>();
        }
        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
        bg = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialTeleport).transform;
        Transform t = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialTeleportTop).transform;
        Transform td = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialTeleportTopText).transform;
        bg.SetParent(this.SpriteRenderer.transform);
        t.SetParent(bg.transform);
        td.SetParent(t);

        // The background starts at zero scale so that FlyOutCoroutine can grow it with
        // BGScaleChangeCoroutine.
        bg.localScale = Vector3.zero;
        t.localScale = new Vector3(1f, 1f, 1f);
        td.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        bg.localPosition = new Vector3(0f, 0f, 0f);
        t.localPosition = new Vector3(0f, 0.45f, 0f);
        td.localPosition = new Vector3(0.012f, -0.019f, 0f);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        t.localRotation = Quaternion.Euler(Vector3.zero);
        td.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(t.gameObject);
        bgGoList.Add(td.gameObject);
    }

    /// <summary>
    /// t advances by deltaTime times the rate, so the default rate 5 finishes in about 0.2 s and
    /// rate 10 in about 0.1 s. Vector3.Lerp clamps t, so the last frame lands exactly on the end
    /// scale.
    /// </summary>
    IEnumerator BGScaleChangeCoroutine(Vector3 start, Vector3 end, float? timeUse = null)
    {
        float t = 0.0f;
        float time = timeUse.HasValue ? timeUse.Value : 5f;
        while (t < 1.0f)
        {
            t += Time.deltaTime * time;
            bg.localScale = Vector3.Lerp(start, end, t);
            yield return 0f;
        }
    }

    /// <summary>
    /// Same layout and bookkeeping as the portal background, using the quest prefabs.
    /// </summary>
    void SetQuestBackground()
    {
        haveBg = true;
        if (bgGoList == null)
        {
            bgGoList = new List<GameObject>();
        }
        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
        bg = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialQuest).transform;
        Transform t = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialQuestTop).transform;
        Transform td = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialQuestTopText).transform;
        bg.SetParent(this.SpriteRenderer.transform);
        t.SetParent(bg.transform);
        td.SetParent(t);

        bg.localScale = Vector3.zero;
        t.localScale = new Vector3(1f, 1f, 1f);
        td.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        bg.localPosition = new Vector3(0f, 0f, 0f);
        t.localPosition = new Vector3(0f, 0.45f, 0f);
        td.localPosition = new Vector3(0.012f, -0.019f, 0f);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        t.localRotation = Quaternion.Euler(Vector3.zero);
        td.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(t.gameObject);
        bgGoList.Add(td.gameObject);
    }

    void SetAchievBackground()
    {
        // Guard so that a second find cannot stack another set of background objects.
        if (haveBg)
        {
            return;
        }
        if (bgGoList == null)
            bgGoList = new List<GameObject>();
        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
        haveBg = true;
        bg = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialCollection).transform;
        Transform t = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialCollectionTop).transform;
        Transform td = GameObject.Instantiate(Singleton<ItemsController>.Instance.specialCollectionTopText).transform;
        bg.SetParent(this.SpriteRenderer.transform);
        t.SetParent(bg.transform);
        td.SetParent(t);

        bg.localScale = Vector3.zero;
        t.localScale = new Vector3(1f, 1f, 1f);
        td.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        bg.localPosition = new Vector3(0f, 0f, 0f);
        t.localPosition = new Vector3(0f, 0.45f, 0f);
        td.localPosition = new Vector3(0.012f, -0.019f, 0f);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        t.localRotation = Quaternion.Euler(Vector3.zero);
        td.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(t.gameObject);
        bgGoList.Add(td.gameObject);
    }

    void OnDestroy()
    {
        // Only items that subscribed in InitAsUseable unsubscribe here.
        if (UnlimEnergyDepend)
        {
            EnergyController.OnUnlimEnergyChange -= OnUnlimEnergyChange;
        }
    }

    /// <summary>
    /// Animation on the sprite child. Start assigns it, and InitAsUseable and UniversalFlyCoroutine
    /// also fill it when needed.
    /// </summary>
    public Animation Animation;

    void OnDisable()
    {
    }

    [Obsolete]
    IEnumerator DisappearCoroutine()
    {
        state = ItemState.IsDisapperaring;
        float scale = transform.localScale.x;
        // Shrinks by 0.05 per frame, so an item at scale 1 takes 20 frames to reach 0.
        while (scale != 0.0f)
        {
            scale = Mathf.Max(0.0f, scale - 0.05f);
            transform.localScale = new Vector3(scale, scale, 1);
            yield return null;
        }
        state = ItemState.Disappeared;
    }
    /// <summary>
    /// Goes through the property so that the transition side effects apply.
    /// </summary>
    public void SetState(ItemState state)
    {
        this.state = state;
    }

    /// <summary>
    /// Sequence: mark as flying, choose the sound and background, play the shared fly animation,
    /// then fly to the sticker for the item's kind. PostFlyOut runs last, after the chosen flight
    /// has finished.
    /// </summary>
    IEnumerator FlyOutCoroutine(Vector2 start, Vector2 end, float bagBarValue, CrystalController crystals = null, bool questItem = false)
    {
        state = ItemState.IsFlyingToBag;
        pickupBagBarValue = bagBarValue;
        CheckAndSetBackGround();
        if (haveBg && bg != null)
        {
            // Grows the highlight background from zero to full size at the default rate while the
            // fly animation starts.
            StartCoroutine(BGScaleChangeCoroutine(Vector3.zero, new Vector3(1f, 1f, 1f)));
        }
        if (this is KeyBehaviour || isCrystalItem || isRollBallItem || isGoldItem)
        {
            SoundsController.instance.PlaySoundSecondary(AudioTypes.NEW_OBJECT_FLY);
        }

        // Adds a component to the sprite that refers back to this item. OnCenterFlyAnimation is
        // the public entry point that sets the flags UniversalFlyCoroutine waits on.
        SpriteRenderer.gameObject.AddComponent<ItemBehaviourAnimationTrigger>().itemBehaviour = this;
        yield return StartCoroutine(UniversalFlyCoroutine());
        if (isGoldItem)
        {
            yield return StartCoroutine(FlyToQuestStickerCoroutine(Singleton<MoneyController>.Instance.FlyGoldTarget, new Vector3(0.05f, -0.25f)));
        }
        else if (isCrystalItem)
        {
            yield return StartCoroutine(FlyToQuestStickerCoroutine(Singleton<CrystalController>.Instance.FlyCrystalTarget, new Vector3(0.05f, -0.25f)));
        }
        else if (isRollBallItem)
        {
            RollController.instance.sticker.gameObject.SetActive(true);
            yield return StartCoroutine(FlyToQuestStickerCoroutine(RollController.instance.sticker.transform, new Vector3(0.05f, -0.2f)));
        }
        else if (isPortalItem)
        {
            yield return StartCoroutine(FlyToPortalStickerCoroutine());
        }
        else if (this is KeyBehaviour)
        {
            yield return StartCoroutine(FlyToKeyStickerCoroutine());
        }
        else if (iteminside != null && iteminside.isTaskItem)
        {
            // Yielding the enumerator itself makes Unity run it as a nested coroutine, just as the
            // StartCoroutine calls above do.
            yield return FlyToTaskStickerCoroutine(Singleton<TaskLocationController>.Instance.stickerinProgress.transform, new Vector3(0.05f, -0.2f));
        }

        PostFlyOut(bagBarValue, crystals, questItem);
    }

    /// <summary>
    /// Enables the portal sticker, plays the fly sound and moves the sprite onto the UI layer at
    /// order 40. It then finishes after one frame without moving the item.
    /// </summary>
    IEnumerator FlyToPortalStickerCoroutine()
    {
        if (isPortalItem)
        {
            Singleton<PortalController>.Instance.EnableSticker();
        }

        SoundsController.instance.PlaySoundSecondary(AudioTypes.NEW_OBJECT_FLY);
        animBlock = true;
        GameObject go = Singleton<PortalController>.Instance.sticker.gameObject;
        Transform end = go.transform;
        Vector3 start = transform.position;
        Vector3 startScale = go.transform.localScale;
        Vector3 endScale = go.transform.localScale / 3;
        SpriteRenderer.sortingLayerName = "UI";
        SpriteRenderer.sortingOrder = 40;
        yield return null;
    }

    /// <summary>
    /// Moves at about 6 units per second. The duration is recomputed each frame from the target's
    /// current position, so a moving sticker is still reached. At a distance of 3 the flight takes
    /// 0.5 s and the item shrinks to a fifth of its scale. At distance 0 the step becomes infinite,
    /// which ends the loop on the first frame.
    /// </summary>
    IEnumerator FlyToTaskStickerCoroutine(Transform target, Vector3 offset)
    {
        animBlock = true;
        Vector3 start = transform.position;
        Vector3 startScale = transform.localScale;
        Vector3 endScale = transform.localScale / 5;
        SpriteRenderer.sortingLayerName = "UI";
        SpriteRenderer.sortingOrder = 40;
        float time = 0.0f;
        float t = Vector3.Distance(start, target.position) / 6;
        while (time < 1.0f)
        {
            t = Vector3.Distance(start, target.position) / 6;
            time += Time.deltaTime / t;
            transform.position = Vector3.Lerp(start, target.position + offset, time);
            transform.localScale = Vector3.Lerp(startScale, endScale, time);
            // Breaking here skips one extra frame wait after arrival.
            if (time >= 1.0f) break;
            yield return null;
        }
    }

    /// <summary>
    /// Flies to the key sticker at about 8 units per second, aiming at offsetFly below it. The
    /// scale runs from the sticker's own scale to a third of it, not from the item's. After arrival
    /// the sticker is asked to show the key.
    /// </summary>
    protected IEnumerator FlyToKeyStickerCoroutine()
    {
        animBlock = true;
        GameObject go = Singleton<InventoryItemsController>.Instance.keySticker.gameObject;
        Transform end = go.transform;
        Vector3 start = transform.position;
        Vector3 startScale = go.transform.localScale;
        Vector3 endScale = go.transform.localScale / 3;
        SpriteRenderer.sortingLayerName = "UI";
        SpriteRenderer.sortingOrder = 40;
        float time = 0.0f;
        float t = Vector3.Distance(start, end.position) / 8;
        while (time < 1.0f)
        {
            t = Vector3.Distance(start, end.position) / 8;
            time += Time.deltaTime / t;
            transform.position = Vector3.Lerp(start, end.position + offsetFly, time);
            transform.localScale = Vector3.Lerp(startScale, endScale, time);
            yield return null;
        }
        Singleton<InventoryItemsController>.Instance.keySticker.TryShowKey();
        yield break;
    }

    /// <summary>
    /// Same timing and shrink as the task flight, at 6 units per second down to a fifth of the
    /// scale. FlyOutCoroutine uses it for the gold, crystal and roll-ball targets with their own
    /// offsets.
    /// </summary>
    IEnumerator FlyToQuestStickerCoroutine(Transform target, Vector3 offset)
    {
        animBlock = true;
        Vector3 start = transform.position;
        Vector3 startScale = transform.localScale;
        Vector3 endScale = transform.localScale / 5;
        SpriteRenderer.sortingLayerName = "UI";
        SpriteRenderer.sortingOrder = 40;
        float time = 0.0f;
        float t = Vector3.Distance(start, target.position) / 6;
        while (time < 1.0f)
        {
            t = Vector3.Distance(start, target.position) / 6;
            time += Time.deltaTime / t;
            transform.position = Vector3.Lerp(start, target.position + offset, time);
            transform.localScale = Vector3.Lerp(startScale, endScale, time);
            if (time >= 1.0f) break;
            yield return null;
        }
    }


    /// <summary>
    /// Sets the flags that UniversalFlyCoroutine consumes on its next frame.
    /// </summary>
    public void OnCenterFlyAnimation()
    {
        wasCenterAnimation = true;
        moveToBag = true;
    }

    /// <summary>
    /// Resets scale and rotation and plays "GetItemAnim". Only plain collectibles that are not task
    /// items get readyMove, so they keep waiting until the flag set by OnCenterFlyAnimation sends
    /// them to the bag. Special kinds stop the animation and leave at that same signal. Usable
    /// items simply wait for the animation to end.
    /// </summary>
    IEnumerator UniversalFlyCoroutine()
    {
        animBlock = true;
        transform.localScale = new Vector3(1f, 1f, 1f);
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        if (Animation == null)
        {
            Animation = SpriteRenderer.GetComponent<Animation>();
        }

        Animation.Play("GetItemAnim");

        if (!isGoldItem && !isCrystalItem && !isRollBallItem && !isPortalItem && !(this is KeyBehaviour) && !IsUseableItem)
        {
            if (iteminside == null || !iteminside.isTaskItem)
            {
                readyMove = true;
            }
        }
        do
        {
            if (wasCenterAnimation)
            {
                wasCenterAnimation = false;
                if (haveBg && bg != null)
                {
                    // The highlight background shrinks away at rate 10, about 0.1 s.
                    StartCoroutine(BGScaleChangeCoroutine(new Vector3(1f, 1f, 1f), Vector3.zero, 10.0f));
                }
                if (isPortalItem || this is KeyBehaviour || isCrystalItem || isGoldItem || isRollBallItem || (iteminside != null && iteminside.isTaskItem))
                {
                    Animation.Stop();
                    break;
                }
                if (readyMove && moveToBag && !IsUseableItem)
                {
                    Animation.Stop();
                    yield return TargetBagMove();
                }
            }
            yield return null;
        } while (readyMove || Animation.isPlaying);
        // Plain collectibles and usable items hide their sprite object after the flight. Special
        // kinds and task items stay visible for their sticker flight.
        if (!isPortalItem && !(this is KeyBehaviour) && !isGoldItem && !isCrystalItem && !isRollBallItem)
        {
            if (iteminside == null || !iteminside.isTaskItem)
            {
                Animation.gameObject.SetActive(false);
            }
        }
        yield break;
    }

    /// <summary>
    /// Re-reads the bag position each frame and advances 0.04 after every frame, so the move takes
    /// about 25 frames. The last drawn position is about 0.96 of the way, because pos is checked
    /// after the increment.
    /// </summary>
    IEnumerator TargetBagMove()
    {
        Vector3 startPosition = transform.position;
        float pos = 0;
        while (pos < 1.0f)
        {
            transform.position = Vector3.Lerp(startPosition, Singleton<BagController>.Instance.BagBar.transform.position, pos);
            yield return null;
            pos += 0.04f;
        }
        readyMove = false;
        moveToBag = false;
        yield break;
    }


    /// <summary>
    /// Credits the item by kind, and the first match in order wins. Crystal and gold items add
    /// Count. Task items notify TaskLocationController. Roll balls notify RollController. Portal
    /// parts go to PortalController. Usable items are bought for free. Each of these destroys the
    /// object and returns early.
    /// </summary>
    void PostFlyOut(float bagBarValue, CrystalController crystals, bool questItem)
    {
        // Tutorial progress is reported before any branch, so every kind counts.
        if (LevelController.ISTutorialStarted())
        {
            TutorialController.OnDigItem(ItemGUIDString);
        }
        PickupTrigger.GetComponent<ItemPickupTrigger>().SetValue(false);
        if (isCrystalItem)
        {
            Singleton<CrystalController>.Instance.AddCrystals(Count);
            pickupBagBarValue = 0;
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            Singleton<ItemsController>.Instance.Items.Remove(this);
            Singleton<LightController>.Instance.StopLookOnItem(this);
            GameObject.Destroy(gameObject);
            return;
        }
        else if (isGoldItem)
        {
            Singleton<MoneyController>.Instance.AddMoney(Count);
            pickupBagBarValue = 0;
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            Singleton<ItemsController>.Instance.Items.Remove(this);
            Singleton<LightController>.Instance.StopLookOnItem(this);
            GameObject.Destroy(gameObject);
            return;
        }
        else if (iteminside != null && iteminside.isTaskItem)
        {
            Singleton<TaskLocationController>.Instance.OnGetTaskItem();
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            GameObject.Destroy(gameObject);
            return;
        }
        else if (isRollBallItem)
        {
            RollController.instance.OnGetBall();
            pickupBagBarValue = 0;
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            Singleton<LightController>.Instance.StopLookOnItem(this);
            Singleton<ItemsController>.Instance.Items.Remove(this);
            GameObject.Destroy(gameObject);
            return;
        }
        else if (isPortalItem)
        {
            Singleton<PortalController>.Instance.CollectPart(this);
            pickupBagBarValue = 0;
            Singleton<ItemsController>.Instance.Items.Remove(this);
            GameObject.Destroy(gameObject);
            return;
        }
        else if (IsUseableItem)
        {
            // Usable items are granted through IBuyAble.OnBuy(true) and leave the useable item
            // list.
            pickupBagBarValue = 0;
            (useableItem as IBuyAble).OnBuy(true);
            Singleton<ItemsController>.Instance.useableItemsBehaviour.Remove(this);
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            GameObject.Destroy(gameObject);
            return;
        }
        else if (this is KeyBehaviour)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        else
        {
            // Plain collectibles become one crystal if a CrystalController was passed. Otherwise,
            // unless questItem is set, they update the bag and deactivate. A quest item stays
            // active.
            if (crystals != null)
            {
                crystals.AddCrystals(1);
                GameObject.Destroy(gameObject);
            }
            else if (!questItem)
            {
                Singleton<BagController>.Instance.UpdateBag();
                gameObject.SetActive(false);
            }
        }
        // Only plain collectibles reach this point. The record becomes deletable, and collection
        // items raise CheckAchievment.
        state = ItemState.InBag;
        Singleton<DBController>.Instance.AddToDeletableList(dbData);
        if (this is KeyBehaviour)
        {
            GameObject.Destroy(gameObject);
        }
        else if (iteminside != null && iteminside.collection != null)
        {
            RaiseCheckAchievment();
        }
        pickupBagBarValue = 0;
    }

    /// <summary>
    /// Scale peaks at 1 at the midpoint and falls off on both sides. With a start-to-end distance
    /// of 4 (half 2), d = 3 gives 2/3 = 0.667 and d = 1 gives 1/2 = 0.5, reaching 0 at the end. It
    /// runs only while the state is IsFlyingToBag.
    /// </summary>
    IEnumerator FlyOutScaleCoroutine(Vector3 start, Vector3 end)
    {
        float distance = (start - end).magnitude;
        float halfDistance = distance * 0.5f;
        while (state == ItemState.IsFlyingToBag)
        {
            float d = (transform.position - end).magnitude;
            float scale = 0.0f;
            if (d < halfDistance)
            {
                scale = d / halfDistance;
            }
            else
            {
                scale = halfDistance / d;
            }
            transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }
    }

    /// <summary>
    /// Sell animation at the dog's position: a bounce, then a price label that grows while the
    /// sprite shrinks, a 0.5 s pause, a money credit and destruction of the object.
    /// </summary>
    IEnumerator ToGoldCoroutine()
    {
        state = ItemState.IsSelling;
        Vector3 start = DogBehaviour.instance.transform.position;
        Vector3 end = start + Vector3.up / 2;

        if (SoundsController.instance != null)
        {
            SoundsController.instance.PlaySoundUI(AudioTypes.GOLD_GET);
        }

        if (SpriteRenderer != null)
        {
            SpriteRenderer.gameObject.SetActive(true);
            SpriteRenderer.color = Color.white;
            SpriteRenderer.transform.localPosition = Vector3.zero;
            SpriteRenderer.transform.localScale = Vector3.one;
            SpriteRenderer.sortingLayerName = "Player";
            SpriteRenderer.sortingOrder = -1;
        }
        else
        {
            Debug.LogException(new NullReferenceException("ToGoldCoroutine null sprite " + gameObject));
        }

        transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        transform.rotation = Quaternion.identity;
        transform.position = start;

        float bounceEndY = end.y + 0.3f;
        // end is 0.5 above start, so bounceEndY - start.y = 0.8 and the speed is 0.8 / 0.15, about
        // 5.33 units per second.
        float speed = (bounceEndY - start.y) / TOGOLD_FLYUP_TIME;
        float startTime = Time.time;
        float startY = transform.position.y;

        // Three moves: up to 0.1 above end at full speed, down to end at half speed, then back up
        // to 0.1 above end at half speed. Assigning a Vector2 also sets z to 0.
        while (transform.position.y < end.y + 0.1f)
        {
            transform.position = new Vector2(transform.position.x, startY + speed * (Time.time - startTime));
            yield return null;
        }

        startTime = Time.time;
        startY = transform.position.y;
        while (transform.position.y > end.y)
        {
            transform.position = new Vector2(transform.position.x, startY - speed / 2 * (Time.time - startTime));
            yield return null;
        }

        startTime = Time.time;
        startY = transform.position.y;
        while (transform.position.y < end.y + 0.1f)
        {
            transform.position = new Vector2(transform.position.x, startY + speed / 2 * (Time.time - startTime));
            yield return null;
        }

        if (SellAnimationCost != null)
        {
            SellAnimationCost.SetActive(true);
            SellAnimationCost.transform.position = transform.position;
            SellAnimationCost.transform.localScale = Vector3.zero;
            try
            {
                // The shown price is price times the sell modifier, truncated to int. For example,
                // price 10 with modifier 1.5 shows 15. Any failure is logged and the animation
                // continues.
                SellAnimationCost.transform.Search("Text").gameObject.GetComponent<TextMesh>().text = ((int)(iteminside.price * Singleton<BuffController>.Instance.GetSellItemGoldModify())).ToString();
            }
            catch (Exception)
            {
                Debug.LogException(new NullReferenceException("Text Component null sprite " + gameObject));
            }
        }
        else
        {
            Debug.LogException(new NullReferenceException("SellAnimationCost null sprite " + gameObject));
        }

        float scaleSpeed = 7.0f;
        startTime = Time.time;
        // The label grows at 7 per second and stops at 1.5 after about 0.21 s. The sprite starts
        // at 1.5 and shrinks at 14 per second, clamped to 0 after about 0.11 s.
        while (SellAnimationCost != null && SpriteRenderer != null && SellAnimationCost.transform.localScale.x < 1.5)
        {
            float calcScale = scaleSpeed * (Time.time - startTime);
            float revScale = 1.5f - scaleSpeed * 2.0f * (Time.time - startTime);
            if (revScale <= 0.0f)
            {
                revScale = 0f;
            }

            SpriteRenderer.transform.localScale = new Vector3(revScale, revScale, revScale);
            SellAnimationCost.transform.localScale = new Vector3(calcScale, calcScale, calcScale);
            yield return null;
        }

        if (SellAnimationCost == null)
        {
            Debug.LogException(new NullReferenceException("SellAnimationCost null sprite " + gameObject));
        }

        if (SpriteRenderer == null)
        {
            Debug.LogException(new NullReferenceException("ToGoldCoroutine null sprite " + gameObject));
        }

        if (Singleton<BuffController>.Instance == null)
        {
            Debug.LogException(new NullReferenceException("BuffController null " + gameObject));
        }

        yield return new WaitForSeconds(0.5f);
        if (SellAnimationCost != null)
            SellAnimationCost.SetActive(false);
        // Credits the same truncated amount that the label shows.
        Singleton<MoneyController>.Instance.AddMoneyWithoutSound((int)(iteminside.price * Singleton<BuffController>.Instance.GetSellItemGoldModify()));
        GameObject.Destroy(gameObject);
    }

    bool sellAnim = false;
    /// <summary>
    /// Set by InitAsUseable so that OnDestroy knows to unsubscribe.
    /// </summary>
    bool UnlimEnergyDepend;
    public void OnSellEnd()
    {
        sellAnim = false;
    }

    /// <summary>
    /// Marks the item Free and bobs the sprite by ±0.02 with a period of 2π/5, about 1.26 s. The
    /// position updates every 0.1 s, so the motion moves in steps. It runs until something calls
    /// StopAllCoroutines.
    /// </summary>
    IEnumerator WaitForPickupCoroutine()
    {
        state = ItemState.Free;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        Vector3 defaultPosition = SpriteRenderer.transform.localPosition;
        Vector3 currentPosition = SpriteRenderer.transform.localPosition;
        while (true)
        {
            float delta = Mathf.Sin(Time.time * 5.0f) * 0.02f;
            currentPosition.y = defaultPosition.y + delta;
            SpriteRenderer.transform.localPosition = currentPosition;
            yield return new WaitForSeconds(0.1f);
        }
    }


    float NOSPACE_JUMP_TIME = 0.3f;
    float NOSPACE_UP_DELTA = 0.2f;
    IEnumerator NoSpaceInBagCoroutine()
    {
        transform.localScale = Vector3.one;
        SpriteRenderer.transform.localPosition = Vector3.zero;

        float startTime = Time.time;
        // 0.2 / 0.15 gives about 1.33 units per second: a 0.15 s rise to 0.2 up, then a 0.15 s
        // fall.
        float speed = NOSPACE_UP_DELTA / (NOSPACE_JUMP_TIME / 2.0f);
        float endTime = startTime + NOSPACE_JUMP_TIME / 2.0f;
        Vector3 position = SpriteRenderer.transform.localPosition;

        while (Time.time < endTime)
        {
            Vector3 pos = position;
            pos.y += speed * (Time.time - startTime);
            SpriteRenderer.transform.localPosition = pos;
            yield return null;
        }

        startTime = Time.time;
        endTime = startTime + NOSPACE_JUMP_TIME / 2.0f;
        Vector3 topPosition = SpriteRenderer.transform.localPosition;
        while (Time.time < endTime)
        {
            Vector3 pos = topPosition;
            pos.y -= speed * (Time.time - startTime);
            SpriteRenderer.transform.localPosition = pos;
            yield return null;
        }

        // Snaps back to the start so that timing drift cannot leave the sprite offset before
        // bobbing resumes.
        SpriteRenderer.transform.localPosition = position;

        StartCoroutine(WaitForPickupCoroutine());

        yield break;
    }

    public void NoSpaceInBag()
    {
        SoundsController.instance.PlaySoundSecondary(AudioTypes.FULL_BAG);
        StatsController.instance.ShowBag();
        // Stops the bob or any flight that is running before the jump starts.
        StopAllCoroutines();
        StartCoroutine(NoSpaceInBagCoroutine());
    }

    public void WaitForPickup()
    {
        StopAllCoroutines();
        StartCoroutine(WaitForPickupCoroutine());
    }

    public void Disappear()
    {
        StopAllCoroutines();
        // Leaving Underground through the setter wakes the body and stops light tracking.
        state = ItemState.Disappeared;
    }

    /// <summary>
    /// Each pickup variant reactivates the object, freezes its physics and restarts the flight. The
    /// variants differ only in the bag value and crystal target passed on.
    /// </summary>
    public void PickupAsItem(Vector2 start, Vector2 end, BagController bag, float bagBarValue)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, bagBarValue));
    }

    public void PickupAsCrystal(Vector2 start, Vector2 end, CrystalController crystals)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, 0, crystals));
    }

    public void PickupAsQuest(Vector2 start, Vector2 end)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, 0));
    }

    /// <summary>
    /// Returns the enumerator without starting it, so the caller must run it. Coroutines already
    /// running on this item are stopped first.
    /// </summary>
    public IEnumerator ToGoldAsCoroutine()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        return ToGoldCoroutine();
    }

    /// <summary>
    /// The trigger is hidden before the query. The result comes from
    /// ItemPickupTrigger.OnTriggerBool, or false if the trigger has no such component.
    /// </summary>
    public bool PickupAndDisableTrigger()
    {
        ItemPickupTrigger t = PickupTrigger.GetComponent<ItemPickupTrigger>();
        PickupTrigger.SetActive(false);
        if (t != null)
        {
            return t.OnTriggerBool();
        }
        return false;
    }


    /// <summary>
    /// Only deactivates the background objects. It does not destroy them, and they stay in
    /// bgGoList.
    /// </summary>
    public void DisableBg()
    {
        if (haveBg)
        {
            haveBg = false;
            bgGoList.ForEach(o => o.SetActive(false));
        }
    }

    public int GetCount()
    {
        return Count;
    }

    #region Скрытие объектов во тьме
    /// <summary>
    /// Showed is the current visual state. The item is shown only when both ShowedByLight and
    /// ShowedByEnergy are true.
    /// </summary>
    public bool Showed = true;
    public bool ShowedByLight = true;
    public bool ShowedByEnergy = true;
    public void HideByVisible()
    {
        ShowedByLight = false;
        HideUniversal();
    }
    public void ShowByVisible()
    {
        ShowedByLight = true;
        ShowUniversal();
    }

    /// <summary>
    /// b true means unlimited energy is on, which hides the item. The guard skips calls that would
    /// not change anything: with ShowedByEnergy true, b false returns at once, while b true hides
    /// the item.
    /// </summary>
    void OnUnlimEnergyChange(bool b)
    {
        if (ShowedByEnergy != b) return;
        ShowedByEnergy = !b;
        if (ShowedByEnergy)
        {
            ShowUniversal();
        }
        else
        {
            HideUniversal();
        }
    }

    /// <summary>
    /// Does nothing if the item is already hidden or has no Animation. With force, the sprite scale
    /// drops to zero at once instead of waiting for the clip. The hide clip is added from
    /// ItemsController the first time it is needed.
    /// </summary>
    void HideUniversal(bool force = false)
    {
        if (!Showed) return;
        if (Animation == null) return;
        if (force)
        {
            Showed = false;
            SpriteRenderer.transform.localScale = Vector3.zero;
        }
        if (Animation["HideByLight"] == null)
        {
            Animation.AddClip(Singleton<ItemsController>.Instance.hideByLightAnim, "HideByLight");
        }
        Animation.clip = Animation["HideByLight"].clip;
        Animation.Play();
        Showed = false;
    }

    void ShowUniversal()
    {
        // Both conditions must allow showing. Without an Animation the item stops light tracking
        // and stays marked hidden.
        if (Showed) return;
        if (!ShowedByLight || !ShowedByEnergy)
        {
            return;
        }
        if (Animation == null)
        {
            Singleton<LightController>.Instance.StopLookOnItem(this);
            return;
        }
        if (Animation["ShowByLight"] == null)
        {
            Animation.AddClip(Singleton<ItemsController>.Instance.showByLightAnim, "ShowByLight");
        }
        Animation.clip = Animation["ShowByLight"].clip;
        Animation.Play();
        Showed = true;
    }
    #endregion

    /// <summary>
    /// Null data leaves the current sprite unchanged.
    /// </summary>
    public void Init(LocationItemData item)
    {
        iteminside = item;
        if (item != null)
        {
            SpriteRenderer.sprite = item.icon;
        }
    }

    /// <summary>
    /// Shared offset below the key sticker that FlyToKeyStickerCoroutine aims at.
    /// </summary>
    static Vector3 offsetFly = new Vector3(0, -0.25f);
}
