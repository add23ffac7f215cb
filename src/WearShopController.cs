/*
 * Runs the wear shop: a vertical scroll of hangers for one wear slot, three slot buttons, a Spine
 * dog that previews the centred item, and a bottom button that buys, puts on or takes off that
 * item. Hangers are pooled: children of the scroll content are parked under trashContainer and
 * reused by GetReadyHanger before anything is instantiated. Init appends new hangers behind the
 * old ones, snaps to them, and ClearAfterInit recycles the old ones. When auto-scroll finishes,
 * InitElem previews the item and prepares OnButtonChange. WearController's OnWearChange updates
 * the dog and the slot icons through InstanceOnOnWearChange.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Attachment = Spine.Attachment;
using System.Collections;



public class WearShopController : AbstractWindow<WearShopController> {
    public Animator animator;
    public const string ANIMATION_OPEN = "";
    /// <summary>
    /// Despite the name, this holds In, the clip played when the animator, slots, close button and
    /// bottom button appear.
    /// </summary>
    public const string ANIMATION_CLOSE = "In";
    public Spine.Unity.SkeletonAnimation dog;
    public RectTransform content;
    public Animation bottomButton;

    public DragSnapperTwo spanner;
    public bool startSnap;


    /// <summary>
    /// Starting at MinValue lets the first click pass the 0.7 s debounce in BottomButtonClick.
    /// </summary>
    DateTime lastClickDate = DateTime.MinValue;
    public GameObject[] slotsBg;
    public GameObject[] slotsBgLights;
    public Image lslot;
    public Image mslot;
    public Image rslot;
    public Sprite lsSlotEmptyIcon;
    public Sprite msSlotEmptyIcon;
    public Sprite rsSlotEmptyIcon;

    public Animation closeButton;
    public Text description;

    bool scrollButtonClick;

    public ScrollRect scroller;

    private Vector2 lastVelocity = Vector2.zero;
    private float lastScrollPosition = 0;
    /// <summary>
    /// The last reported scroll direction; LateUpdate raises OnChangeScrollDirection only when it
    /// changes.
    /// </summary>
    private HangerController.HangerDirection direction = HangerController.HangerDirection.None;

    public event Action OnEndDrag;






    public event Action<HangerController.HangerDirection> OnChangeScrollDirection;

    private void OnDestroy() {
        // Drops all subscribers so nothing keeps a reference to the destroyed window.
        OnEndDrag = null;
        OnChangeScrollDirection = null;
    }

    /// <summary>
    /// The bottom button layout waiting to be applied; it runs once and is then cleared by
    /// OnBottomButtonChange, or run directly on the first InitElem.
    /// </summary>
    Action OnButtonChange;

    private WearController wearController;


    private List<WearBehaviour> activeWears = new List<WearBehaviour>();
    /// <summary>
    /// Keyed by the slot's ToString; holds the attachment a slot had before a wear's disableIfUsing
    /// list hid it, so it can be restored when that wear comes off.
    /// </summary>
    private Dictionary<string, Attachment> disabledSlots = new Dictionary<string, Attachment>();
    /// <summary>
    /// Set again on enable and in Disable, so the first item previewed after opening gets its
    /// buttons without the Change animation.
    /// </summary>
    private bool firstButtonInit = true;

    public override void OnEnable() {
        base.OnEnable();
        animator.Play(ANIMATION_CLOSE);
        // InitElem is added on every enable, and HideHangers is where it is removed again. Buttons
        // stay blocked until OnBottomButtonChange unblocks them.
        spanner.OnFinishAutoScroll += InitElem;
        firstButtonInit = true;
        BlockButtons();
    }


    public WearShopController() {
        // Assigns the singleton from the constructor, so Instance is set when the object is
        // created.
        Singleton<WearShopController>.Instance = this;
    }


    void Awake() {
        wearController = Singleton<WearController>.Instance;
        slotsAnimation.gameObject.SetActive(false);
        // The pools are created here, so Awake must run before any hanger is requested.
        readyHangers = new List<HangerController>();
        readyNullHangers = new List<GameObject>();
    }


    private void OnHideUnity(bool isUnityShown) {
    }

    private void OnInitComplete() {
    }

    void Start() {
        scroller.onValueChanged.AddListener(OnScroll);

        dog.gameObject.SetActive(false);
        // Resets the dog to its initial skin and Idle, then applies every used wear through
        // SetWear, which sets the slot icons and the attachments.
        dog.skeleton.SetSkin(dog.initialSkinName);
        dog.state.SetAnimation(0, "Idle", true);

        wearController.OnWearChange += InstanceOnOnWearChange;
        OnChangeScrollDirection += DisableCenterElemSlot;
        wearController.GetUsedWears().ForEach(SetWear);
        // Slots still without an icon after the worn items are applied get their empty icon.
        if (mslot.sprite == null) {
            mslot.sprite = msSlotEmptyIcon;
        }
        if (lslot.sprite == null) {
            lslot.sprite = lsSlotEmptyIcon;
        }
        if (rslot.sprite == null) {
            rslot.sprite = rsSlotEmptyIcon;
        }

        lslot.gameObject.SetActive(true);
        mslot.gameObject.SetActive(true);
        rslot.gameObject.SetActive(true);

        lslot.transform.localScale = new Vector3(.75f, .75f, 1);
        mslot.transform.localScale = new Vector3(.75f, .75f, 1);
        rslot.transform.localScale = new Vector3(.75f, .75f, 1);

        // The aspect ratio is computed after the empty icons are assigned, so the fallback of 1
        // applies only when the empty icon itself is missing.
        var aspect = mslot.sprite == null ? 1 : mslot.sprite.rect.width / mslot.sprite.rect.height;
        mslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;

        aspect = lslot.sprite == null ? 1 : lslot.sprite.rect.width / lslot.sprite.rect.height;
        lslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;

        aspect = rslot.sprite == null ? 1 : rslot.sprite.rect.width / rslot.sprite.rect.height;
        rslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;
    }

    public void ShowBottomButton() {
        bottomButton.gameObject.SetActive(true);
        Debug.LogWarning(bottomButton.GetClipCount());
        Debug.LogWarning(bottomButton.GetClip(ANIMATION_CLOSE));
        bottomButton.Play(ANIMATION_CLOSE);
    }

    public void BottomButtonClick() {
        // Ignored while buttons are blocked, within 0.7 s of the last accepted click (measured
        // with UnbiasedTime), or while the snapper is still moving.
        if (ButtonsIsBlocked())
            return;
        if ((UnbiasedTime.UtcNow() - lastClickDate).TotalSeconds < 0.7f)
            return;
        if (scroller.GetComponent<DragSnapperTwo>().snapping)
            return;
        lastClickDate = UnbiasedTime.UtcNow();
        // Acts on the hanger at the spanner's current index; an empty hanger there has no
        // HangerController.
        ActionForWear(scroller.content.transform.GetChild(spanner.ReturnCurrentItem()).GetComponent<HangerController>().WearBehaviour);
    }

    public void ShowDog() {
        dog.gameObject.SetActive(true);
        FixEars();
    }


    public void DisableDog() {
        dog.gameObject.SetActive(false);
    }


    protected override void OnForceClose() {
        SoundsController.instance.OnWindoworPauseClose(false);
        DisableDog();
        description.text = string.Empty;
        itemName.text = string.Empty;
        centerCellBG.gameObject.SetActive(false);

        List<GameObject> temp = new List<GameObject>();
        for (int i = 0; i < scroller.content.childCount; i++) {
            temp.Add(scroller.content.GetChild(i).gameObject);
        }

        // Every content child is parked and split by pool: children without a HangerController are
        // empty hangers, the rest are wear hangers.
        temp.ForEach(go => {
            var h = go.GetComponent<HangerController>();
            if (h == null) {
                readyNullHangers.Add(go);
            }
            else {
                readyHangers.Add(h);
            }
            go.gameObject.SetActive(false);
            go.transform.SetParent(trashContainer);
        });
        // Forces a layout pass so the content reflects the removed children at once.
        Canvas.ForceUpdateCanvases();
    }

    public void ShowSlots() {
        
        slotsAnimation.gameObject.SetActive(true);
        slotsAnimation.Play(ANIMATION_CLOSE);
    }

    public void DisableSlots() {
        slotsAnimation.Play("Out");
    }

    public Animation slotsAnimation;
    public GameObject hangerPrefab;
    public GameObject emptyHangerPrefab;
    private int elementToDelete;
    public WearSlot firstSlot;
    private WearSlot currentSlot;
    public SpriteRenderer centerCellBG;
    public Transform trashContainer;


    private List<HangerController> readyHangers;
    private List<GameObject> readyNullHangers;

    private bool blockButton = false;

    public Text itemName;

    public void SlotClick(WearSlot slot) {
        if (ButtonsIsBlocked())
            return;

        if (slot == null)
            return;
        // Clicking the slot that is already shown does nothing.
        if (slot == currentSlot)
            return;

        string anim = string.Empty;

        // The slot name picks which background and light (0, 1 or 2) are shown and which push clip
        // plays; any name other than the first two uses index 2.
        if (slot.slot.Equals("HatTop")) {
            anim = "1SlotPush";
            slotsBg[0].SetActive(true);
            slotsBgLights[0].SetActive(true);
            slotsBg[1].SetActive(false);
            slotsBgLights[1].SetActive(false);
            slotsBg[2].SetActive(false);
            slotsBgLights[2].SetActive(false);
        }
        else if (slot.slot.Equals("Thor_png/Bag")) {
            anim = "2SlotPush";
            slotsBg[0].SetActive(false);
            slotsBgLights[0].SetActive(false);
            slotsBg[1].SetActive(true);
            slotsBgLights[1].SetActive(true);
            slotsBg[2].SetActive(false);
            slotsBgLights[2].SetActive(false);
        }
        else {
            anim = "3SlotPush";
            slotsBg[0].SetActive(false);
            slotsBgLights[0].SetActive(false);
            slotsBg[1].SetActive(false);
            slotsBgLights[1].SetActive(false);
            slotsBg[2].SetActive(true);
            slotsBgLights[2].SetActive(true);
        }
        slotsAnimation.Play(anim);
        Init(slot);
    }

    private void HorizontalScrollSnapOnOnScrollFinish(int i) {

        Debug.Log("HoryzontalSCrollSnapOn");

        if (OnEndDrag != null)
            OnEndDrag();
        var go = content.GetChild(i).GetComponent<HangerController>();
    }

    private void OnScroll(Vector2 v) {
        // While the centre highlight is shown and the scroll is moving (speed at least 0.002), the
        // highlight fades toward 0. The coroutine is started by name so the StopCoroutine call can
        // cancel a fade already running.
        if (centerCellBG.gameObject.activeInHierarchy && Vector2.Distance(scroller.velocity, Vector2.zero) >= 0.002f) {
            StopCoroutine("CenterLightCoroutine");
            StartCoroutine("CenterLightCoroutine", 0f);
        }
    }

    private void DisableCenterElemSlot(HangerController.HangerDirection hangerDirection) {


    }

    void LateUpdate() {

        // Compares the scroll position with last frame. A change under 0.00005 reports None, an
        // increase over 0.001 reports Right and a decrease over 0.001 reports Left. For example,
        // 0.500 to 0.502 is a change of 0.002, so Right is reported. Changes between the two
        // thresholds keep the current direction.
        if (Math.Abs(lastScrollPosition - scroller.verticalNormalizedPosition) < 0.00005f && direction != HangerController.HangerDirection.None) {
            direction = HangerController.HangerDirection.None;
            if (OnChangeScrollDirection != null) {
                OnChangeScrollDirection(direction);
            }
        }
        if (lastScrollPosition < scroller.verticalNormalizedPosition && Math.Abs(lastScrollPosition - scroller.verticalNormalizedPosition) > 0.001f &&
            direction != HangerController.HangerDirection.Right) {
            direction = HangerController.HangerDirection.Right;
            if (OnChangeScrollDirection != null) {
                OnChangeScrollDirection(direction);
            }
        }
        if (lastScrollPosition > scroller.verticalNormalizedPosition && Math.Abs(lastScrollPosition - scroller.verticalNormalizedPosition) > 0.001f &&
            direction != HangerController.HangerDirection.Left) {
            direction = HangerController.HangerDirection.Left;
            if (OnChangeScrollDirection != null) {
                OnChangeScrollDirection(direction);
            }
        }
        // Stored at the end so the next frame compares against this frame's position.
        lastScrollPosition = scroller.verticalNormalizedPosition;
    }

    public void Close() {
        Hide();
    }
    public override void Hide() {
        base.Hide();
        description.text = string.Empty;
        itemName.text = string.Empty;
        centerCellBG.gameObject.SetActive(false);
        // Calls the snapper's drag-begin handler with no event data as part of closing.
        spanner.OnBeginDrag(null);
        animator.Play("Out");
        slotsAnimation.Play("Out");
        bottomButton.Play("Out");
        closeButton.Play("Out");
        // Buttons are blocked after the close starts; OnEnable blocks them again on the next open.
        BlockButtons();
    }

    protected override void ContinueShow() {
        // Forgets the previous preview, so the first SetTempItem after opening has nothing to
        // undo.
        settedCurrentChoiseWear = null;
        gameObject.SetActive(true);

        // Advances the animator by one frame so the state played in OnEnable is applied now.
        animator.Update(Time.deltaTime);
        closeButton.Play(ANIMATION_CLOSE);
    }

    /// <summary>
    /// Has the parameters of a Spine complete handler; it deactivates the window and arms
    /// firstButtonInit for the next open.
    /// </summary>
    public void Disable(Spine.AnimationState state, int trackIndex, int loopCount) {
        gameObject.SetActive(false);
        firstButtonInit = true;
    }

    public void OnBottomButtonChange() {
        // When no layout is pending the buttons stay blocked.
        if (OnButtonChange == null)
            return;
        OnButtonChange();
        OnButtonChange = null;
        UnBlockButtons();
    }

    private int currentChoisedElement = 0;

    private WearBehaviour settedCurrentChoiseWear;
    private WearBehaviour currentWearInited;

    public void ActionForWear(WearBehaviour wearBehaviour) {
        var state = wearController.GetStateOfWear(wearBehaviour);
        switch (state) {
            case WearState.NotSold:
                {
                    // Quest-only wears cannot be bought here.
                    if (wearBehaviour.onlyQuestAvailable)
                        return;

                    ICurrencyController controller = null;
                    switch (wearBehaviour.GetBuyAbleParams().Currency) {
                        case BuyAbleItem.CurrencyType.Gold:
                            controller = Singleton<MoneyController>.Instance;
                            break;
                        case BuyAbleItem.CurrencyType.Crystal:
                            controller = Singleton<CrystalController>.Instance;
                            break;
                        case BuyAbleItem.CurrencyType.Real:
                            // Real-money wears return at once, skipping the FixEars call at the
                            // end.
                            return;

                    }
                    var cost = wearBehaviour.GetBuyAbleParams().Cost;
                    // A currency with no case leaves controller null and falls through to the
                    // alert branch.
                    if (controller != null && controller.CanBuy(cost)) {
                        controller.Buy(cost);
                        wearController.SetWearAsBoughtAndPutOn(wearBehaviour);
                        const string NAME_EVENT = "BUY_ITEM";
                        var eventParams = new Hashtable {
                            {"Name", wearBehaviour.gameObject.name},
                            {"Type", "Wear"},
                            {"Price", wearBehaviour.GetBuyAbleParams().Cost},
                            {"Currency", wearBehaviour.GetBuyAbleParams().Currency}
                        };
                        GameCenterController.ReportEvent(NAME_EVENT, eventParams);
                        InitElem(wearBehaviour);

                    }
                    else {
                        // A gold shortfall opens the not-enough-gold alert; any other currency
                        // opens the DonatPopup instead.
                        if (wearBehaviour.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Gold)
                            InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotGold(wearBehaviour);
                        else
                            Singleton<DonatPopup>.Instance.ForceShow(DonatType.DONAT);
                    }
                    break;
                }

            // Sold and Used swap on each press; the new state goes through WearController, whose
            // OnWearChange event updates the dog.
            case WearState.Sold:
                wearController.SetWearState(wearBehaviour.ItemGUID.ToString(), WearState.Used, true);
                InitElem(wearBehaviour);
                break;

            case WearState.Used:
                wearController.SetWearState(wearBehaviour.ItemGUID.ToString(), WearState.Sold, true);
                InitElem(wearBehaviour);
                break;
        }

        // state holds the value from before the action, so ears are worked out without the preview
        // when an item was just taken off.
        FixEars(DogAnimations.Idle, (state == WearState.Used) ? true : false);
    }

    private void SetWearToSlot(WearBehaviour wear, bool disable = false) {
        // Returns unless the wear is in use or disable is set, so a preview of an unowned or
        // unused wear never changes the slot icons.
        if (!wearController.GetUsedWears().Contains(wear) && !disable) {
            return;
        }
        var slot = GetSlot(wear);
        var icon = disable ? null : wear.GetIcon();
        // Disabling clears the icon with an aspect ratio of 1, and the empty icon is then put in
        // its place.
        var aspect = disable ? 1 : icon.rect.width / icon.rect.height;
        if (slot.Equals("HatTop")) {
            lslot.sprite = icon;
            lslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;

            if (lslot.sprite == null) {
                lslot.sprite = lsSlotEmptyIcon;
            }
            aspect = lslot.sprite == null ? 1 : lslot.sprite.rect.width / lslot.sprite.rect.height;
            lslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;
        }
        else if (slot.Equals("Thor_png/Bag")) {
            mslot.sprite = icon;
            mslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;

            if (mslot.sprite == null) {
                mslot.sprite = msSlotEmptyIcon;
            }
            aspect = mslot.sprite == null ? 1 : mslot.sprite.rect.width / mslot.sprite.rect.height;
            mslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;
        }
        else {
            // The third slot takes its icon from WearController's current accessory wear, not from
            // the wear passed in.
            var wearBehaviour = Singleton<WearController>.Instance.GetCurrentWearOfAccessuareSlot();
            rslot.sprite = wearBehaviour == null ? null : wearBehaviour.icon;

            aspect = rslot.sprite == null ? 1 : rslot.sprite.rect.width / rslot.sprite.rect.height;
            rslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;
            if (rslot.sprite == null) {
                rslot.sprite = rsSlotEmptyIcon;
            }
            aspect = rslot.sprite == null ? 1 : rslot.sprite.rect.width / rslot.sprite.rect.height;
            rslot.GetComponent<AspectRatioFitter>().aspectRatio = aspect;
        }
    }

    private void SetWear(WearBehaviour wear) {
        SetWearToSlot(wear);
        // activeWears holds each wear once, however many times it is applied.
        if (!activeWears.Contains(wear)) {
            activeWears.Add(wear);
        }
        var attachments = new List<Attachment>();
        dog.skeleton.skin.FindAttachmentsForSlot(dog.skeleton.FindSlotIndex(GetSlot(wear)), attachments);

        var slot = dog.skeleton.FindSlot(GetSlot(wear));
        if (slot == null || !attachments.Any()) {
            return;
        }
        // Picks the current skin's attachment whose Name equals wear.attach; when there is none
        // the slot is emptied. Nothing changes when the slot is missing or the skin has no
        // attachments for it.
        slot.Attachment = attachments.FirstOrDefault(attachment => attachment.Name.Equals(wear.attach));
        if (wear.haveBackSprite) {
            SetAttach(wear.slot.backSlot, wear.backAttach);
        }
        else if (!string.IsNullOrEmpty(wear.slot.backSlot)) {
            SetAttach(wear.slot.backSlot, null);
        }
        foreach (var slots in wear.disableIfUsing) {
            var sl = dog.skeleton.FindSlot(slots);
            if (sl == null)
                continue;
            // Only the first wear to hide a slot records its attachment, so the stored value stays
            // the original one.
            if (disabledSlots.ContainsKey(sl.ToString()))
                continue;
            disabledSlots.Add(sl.ToString(), sl.Attachment);
            sl.Attachment = null;
        }
        FixEars();
    }

    private void InstanceOnOnWearChange(string guid, WearState oldState, WearState newState) {
        var wear = Singleton<WearController>.Instance.GetWearBehaviour(guid);

        // Leaving Used always clears that slot's icon, even when the new state is also Used.
        if (oldState == WearState.Used) {
            SetWearToSlot(wear, true);
        }

        if (oldState == WearState.Used && newState != WearState.Used) {
            if (activeWears.Contains(wear)) {
                activeWears.Remove(wear);
            }
            // Restores the default attachment, clears the back part and then puts back every slot
            // this wear had hidden.
            SetAttach(GetSlot(wear), wear.defaultSlotAttach);
            if (wear.haveBackSprite) {
                SetAttach(wear.slot.backSlot, null);
            }
            foreach (var slots in wear.disableIfUsing) {
                var sl = dog.skeleton.FindSlot(slots);
                if (sl == null)
                    continue;
                if (disabledSlots.ContainsKey(sl.ToString())) {
                    sl.Attachment = disabledSlots[sl.ToString()];
                }

                // The key is removed after restoring, so a later wear can record the slot again.
                if (disabledSlots.ContainsKey(sl.ToString())) {
                    disabledSlots.Remove(sl.ToString());
                }
            }
        }
        // Also called directly by SetTempItem and ClearTempItem with made-up states, so previews
        // change the dog without changing any stored wear state.
        if (oldState != WearState.Used && newState == WearState.Used) {
            SetWear(wear);
        }
    }

    private string GetSlot(WearBehaviour wear) {
        // overridedSlot replaces the slot's own name whenever overrideSlot is set.
        return wear.overrideSlot ? wear.overridedSlot : wear.slot.slot;
    }

    private void SetAttach(string slot, string attach) {
        var attachments = new List<Attachment>();
        dog.skeleton.skin.FindAttachmentsForSlot(dog.skeleton.FindSlotIndex(slot), attachments);
        var s = dog.skeleton.FindSlot(slot);
        if (s == null || !attachments.Any()) {
            return;
        }
        // A null or unknown attach name matches nothing, so the slot is emptied.
        s.Attachment = attachments.FirstOrDefault(attachment => attachment.Name.Equals(attach));
    }

    private void Disabless() {
        gameObject.SetActive(false);
        OnHide();
    }

    private void Init(WearSlot slot, bool maxSpeed = false) {
        currentSlot = slot;
        // Equals the number of children after the two empty hangers below are added, so
        // ClearAfterInit later recycles the old children plus those two empty hangers. For
        // example, 5 old children give 7; with 4 items the content grows to 11, the snap goes to
        // index 7, and after clearing the 4 items sit at 0 to 3.
        elementToDelete = scroller.content.childCount + 2;
        GetReadyHanger(null);
        GetReadyHanger(null);
        var curCount = scroller.content.childCount;
        var items = wearController.GetWearsBySlot(slot);
        items.ForEach(GetReadyHanger);

        Canvas.ForceUpdateCanvases();
        spanner.ScrollPermament(currentChoisedElement);
        Canvas.ForceUpdateCanvases();
        // Only the newly appended children are initialised, and all of them are wear hangers.
        for (int i = curCount; i < scroller.content.childCount; i++) {
            scroller.content.GetChild(i).GetComponent<HangerController>().InitGameobject();
        }

        spanner.startSnapTarget = curCount;
        spanner.startSnap = true;
        spanner.maxSpeed = maxSpeed;
        // Blocks buttons until ClearAfterInit; ClearAfterInit unsubscribes itself, so it runs once
        // per Init.
        scrollButtonClick = true;
        spanner.OnFinishAutoScroll += ClearAfterInit;

        lastVelocity = Vector2.zero;
        lastScrollPosition = scroller.verticalNormalizedPosition;

        StopCoroutine("CenterLightCoroutine");
        StartCoroutine("CenterLightCoroutine", 0f);
    }

    public void StartShowHangers() {
        // The first show uses firstSlot; later shows recycle all current children and rebuild the
        // slot shown last, at max speed.
        if (currentSlot == null)
            Init(firstSlot, true);
        else {

            List<GameObject> temp = new List<GameObject>();
            for (int i = 0; i < scroller.content.childCount; i++) {
                temp.Add(scroller.content.GetChild(i).gameObject);
            }

            temp.ForEach(go => {
                var h = go.GetComponent<HangerController>();
                if (h == null) {
                    readyNullHangers.Add(go);
                }
                else {
                    readyHangers.Add(h);
                }
                go.gameObject.SetActive(false);
                go.transform.SetParent(trashContainer);
            });
            Canvas.ForceUpdateCanvases();
            Init(currentSlot, true);
        }
    }


    public void HideHangers() {
        var curp = spanner.ReturnCurrentItem();
        // Appends two empty hangers and snaps to the last child, so the items scroll out of view.
        // InitElem is unsubscribed so landing on an empty hanger does not start a preview.
        GetReadyHanger(null);
        GetReadyHanger(null);
        Canvas.ForceUpdateCanvases();
        spanner.ScrollPermament(curp);
        Canvas.ForceUpdateCanvases();
        spanner.startSnapTarget = scroller.content.transform.childCount - 1;
        spanner.startSnap = true;
        spanner.maxSpeed = true;
        lastVelocity = Vector2.zero;
        lastScrollPosition = scroller.verticalNormalizedPosition;
        spanner.OnFinishAutoScroll -= InitElem;
    }


    private void ClearAfterInit(int elsToDel) {
        scrollButtonClick = false;
        currentChoisedElement = 0;
        spanner.OnFinishAutoScroll -= ClearAfterInit;

        var temp = new List<GameObject>();
        // The event argument is ignored; the count set in Init decides how many leading children
        // are recycled.
        for (int i = 0; i < elementToDelete; i++) {
            temp.Add(scroller.content.GetChild(i).gameObject);
        }
        temp.ForEach(go => {
            var h = go.GetComponent<HangerController>();
            if (h == null) {
                readyNullHangers.Add(go);
            }
            else {
                readyHangers.Add(h);
            }
            go.gameObject.SetActive(false);
            go.transform.SetParent(trashContainer);
        });
        Canvas.ForceUpdateCanvases();
        // After the old children are removed the new items start at index 0, so the snapper jumps
        // there and the highlight fades in.
        spanner.ScrollPermament(0);
        lastVelocity = Vector2.zero;
        lastScrollPosition = scroller.verticalNormalizedPosition;
        Canvas.ForceUpdateCanvases();
        StartCoroutine("CenterLightCoroutine", 1f);
    }

    IEnumerator CenterLightCoroutine(float endVal) {
        var curVal = centerCellBG.color.a;
        float t = 0;
        if (endVal == 0) {
            // Starts the fade part-way so it continues from the current alpha. For a fade to 1
            // from alpha 0.4, t starts at 0.4 and the rest takes 0.3 s at a rate of 2 per second.
            t = 1 - (curVal / 1f);
        }
        else {
            t = curVal / endVal;
        }
        while (t < 1) {
            t += Time.deltaTime / 0.5f;
            var newCol = centerCellBG.color;
            newCol.a = Mathf.Lerp(0, endVal, t);
            centerCellBG.color = newCol;
            yield return 0f;
        }
    }


    public override void OnDisable() {
        base.OnDisable();
        centerCellBG.gameObject.SetActive(false);
        lastScrollPosition = scroller.verticalNormalizedPosition;
        bottomButton.gameObject.SetActive(false);
        // Undoes any preview so the dog shows only the wears really in use.
        ClearTempItem();
    }

    private void GetReadyHanger(WearBehaviour wear) {
        if (wear != null) {
            // Reuses the oldest pooled hanger of the matching kind and removes it from the pool; a
            // new one is instantiated only when that pool is empty.
            if (readyHangers.Any()) {
                var hang = readyHangers.FirstOrDefault();
                hang.Init(wear);
                hang.transform.SetParent(content);
                hang.transform.localScale = new Vector3(1, 1, 1);
                hang.gameObject.SetActive(true);
                readyHangers.RemoveAt(0);
                // Moves the hanger's content onto the hanger's own position.
                hang.hangerContent.transform.position = hang.transform.position;

                return;
            }
        }
        else {
            if (readyNullHangers.Any()) {
                var hang = readyNullHangers.FirstOrDefault();
                hang.transform.SetParent(content);
                hang.transform.localScale = new Vector3(1, 1, 1);
                hang.gameObject.SetActive(true);
                readyNullHangers.RemoveAt(0);

                return;
            }
        }

        CreateHangerObject(wear);
    }

    private void CreateHangerObject(WearBehaviour wear) {
        // A null wear produces an empty hanger without a HangerController.
        var go = Instantiate(wear != null ? hangerPrefab : emptyHangerPrefab);
        go.transform.SetParent(content);
        go.transform.localScale = new Vector3(1, 1, 1);
        go.SetActive(true);
        if (wear != null) {
            go.GetComponent<HangerController>().Init(wear);
            go.GetComponent<HangerController>().hangerContent.transform.position = go.transform.position;
        }
    }

    private bool ButtonsIsBlocked() {
        // Buttons are unavailable while blocked by the bottom button animation or while an Init
        // snap is in progress.
        return blockButton || scrollButtonClick;
    }

    public void BlockButtons() {
        blockButton = true;
    }

    public void UnBlockButtons() {
        blockButton = false;
    }

    private void InitElem(int ele) {
        // Out-of-range indexes are ignored. A valid index is recorded even when it points at an
        // empty hanger, which is then skipped.
        if (scroller.content.transform.childCount <= ele || ele < 0 || scroller.content.transform.childCount <= 0) {
            return;
        }
        currentChoisedElement = ele;
        var child = scroller.content.transform.GetChild(ele).GetComponent<HangerController>();
        if (child == null) {
            return;
        }
        InitElem(child.WearBehaviour);
    }

    private void ClearTempItem() {
        // Unity's bool conversion makes this false for both null and destroyed objects, so there
        // is nothing to undo.
        if (!settedCurrentChoiseWear) {
            return;
        }
        // A previewed wear that is now really in use stays on.
        if (wearController.GetUsedWears().Any(behaviour => behaviour == settedCurrentChoiseWear)) {
            settedCurrentChoiseWear = null;
        }
        if (settedCurrentChoiseWear != null) {
            // Otherwise the used wear of the same RealSlot is reapplied, or that slot's attachment
            // is cleared when nothing there is in use.
            var item = wearController.GetUsedWears().FirstOrDefault(behaviour => behaviour.RealSlot == settedCurrentChoiseWear.RealSlot);
            if (item) {
                InstanceOnOnWearChange(item.ItemGUID.ToString(), WearState.Sold, WearState.Used);
            }
            else {
                SetAttach(settedCurrentChoiseWear.RealSlot, null);
            }
        }
        FixEars();
    }

    private void SetTempItem(WearBehaviour wear) {
        if (wear == settedCurrentChoiseWear) {
            return;
        }
        // A previous preview that has since been put on is simply forgotten, with nothing to undo.
        if (settedCurrentChoiseWear != null && wearController.GetUsedWears().Any(behaviour => behaviour == settedCurrentChoiseWear)) {
            settedCurrentChoiseWear = null;
        }
        if (settedCurrentChoiseWear != null) {
            // Previewing in a different slot first takes the old preview off, then reapplies
            // whatever is really worn in the old preview's slot.
            if (wear.RealSlot != settedCurrentChoiseWear.RealSlot) {
                InstanceOnOnWearChange(settedCurrentChoiseWear.ItemGUID.ToString(), WearState.Used, WearState.Sold);
            }
            var item = wearController.GetUsedWears().FirstOrDefault(behaviour => behaviour.RealSlot == settedCurrentChoiseWear.RealSlot);
            if (item) {
                InstanceOnOnWearChange(item.ItemGUID.ToString(), WearState.Sold, WearState.Used);
            }
        }
        settedCurrentChoiseWear = wear;
        // The new preview goes on through SetWear, which changes the dog but not the slot icon,
        // because SetWearToSlot returns early for wears not in use.
        InstanceOnOnWearChange(wear.ItemGUID.ToString(), WearState.Sold, WearState.Used);
        FixEars();

    }

    private void InitElem(WearBehaviour wear) {

        SetTempItem(wear);
        currentWearInited = wear;

        StopCoroutine("CenterLightCoroutine");
        StartCoroutine("CenterLightCoroutine", 1f);
        itemName.text = LanguageManager.Instance.GetTextValue(wear.name);
        description.text = LanguageManager.Instance.GetTextValue(wear.buff.description);


        switch (wearController.GetStateOfWear(wear)) {
            // Each state stores a button layout in OnButtonChange instead of applying it at once,
            // so the layout can change mid-animation.
            case WearState.NotSold:
                OnButtonChange = () => {
                    BotBtnShare.SetActive(false);
                    var questable = wear.onlyQuestAvailable;
                    // Quest-only wears show the Out button and the quest label; others show Buy
                    // with their price.
                    BotBtnBuy.SetActive(questable ? false : true);
                    BotBtnPut.SetActive(false);
                    BotBtnOut.SetActive(questable ? true : false);
                    BotBtnMoneyAttach.SetActive(questable ? false : true);
                    buyPriceTextMesh.gameObject.SetActive(questable ? false : true);
                    if (!questable) {
                        buyPriceTextMesh.text = wear.GetBuyAbleParams().Cost.ToString();
                        // Crystal prices show the crystal icon; every other currency, Real
                        // included, shows the gold icon.
                        if (wear.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Crystal) {
                            priceCurrency.sprite = Singleton<CrystalController>.Instance.Icon;
                        }
                        else {
                            priceCurrency.sprite = Singleton<MoneyController>.Instance.Icon;
                        }
                    }

                    else {
                        removeWearText.SetActive(false);
                    }
                    onlyQuestPriceTextMesh.SetActive(wear.onlyQuestAvailable);
                };
                break;

            case WearState.Sold:
                OnButtonChange = () => {
                    BotBtnShare.SetActive(false);
                    BotBtnBuy.SetActive(false);
                    BotBtnPut.SetActive(true);
                    BotBtnOut.SetActive(false);
                    BotBtnMoneyAttach.SetActive(false);
                    buyPriceTextMesh.gameObject.SetActive(false);
                };
                break;
            case WearState.Used:
                OnButtonChange = () => {
                    BotBtnShare.SetActive(false);
                    onlyQuestPriceTextMesh.SetActive(false);
                    onlySharePriceTextMesh.SetActive(false);
                    removeWearText.SetActive(true);
                    BotBtnBuy.SetActive(false);
                    BotBtnPut.SetActive(false);
                    BotBtnOut.SetActive(true);
                    BotBtnMoneyAttach.SetActive(false);
                    buyPriceTextMesh.gameObject.SetActive(false);
                };
                break;
        }
        // The first init after opening applies the layout directly. Later ones play Change and
        // block buttons until the animation calls OnBottomButtonChange.
        if (firstButtonInit) {
            OnButtonChange();
            firstButtonInit = false;
        }
        else {
            bottomButton.Play("Change");
            BlockButtons();
        }
    }

    public GameObject BotBtnBuy;
    public GameObject BotBtnPut;
    public GameObject BotBtnOut;
    public GameObject BotBtnMoneyAttach;
    public GameObject BotBtnShare;
    public TextMesh buyPriceTextMesh;
    public SpriteRenderer priceCurrency;

    public GameObject onlyQuestPriceTextMesh;
    public GameObject onlySharePriceTextMesh;
    public GameObject removeWearText;

    public void OnTap(HangerController hangerController) {
        // Snaps to the tapped hanger by its position among the content children, at normal speed.
        spanner.startSnapTarget = hangerController.transform.GetSiblingIndex();
        spanner.startSnap = true;
        spanner.maxSpeed = false;
    }

    public void RefreshCurrentItemInit() {
        if (currentWearInited != null) {
            InitElem(currentWearInited);
        }
    }

    public void FixEars(DogAnimations anim = DogAnimations.Idle, bool ignoreCurrentItem = false) {
        // No ear change happens during the Dig, DigDown and EatIdle animations.
        if (anim == DogAnimations.Dig || anim == DogAnimations.DigDown || anim == DogAnimations.EatIdle) {
            return;
        }

        bool need = Singleton<WearController>.Instance.GetUsedWears().Any(behaviour => behaviour.disableEars);
        // A HatTop preview adds its own flag. If a used wear already fills HatTop, the preview
        // replaces it, so the preview's flag alone decides. For example, a worn hat that hides
        // ears with a preview that does not leaves the ears shown. ignoreCurrentItem skips the
        // preview entirely.
        if (settedCurrentChoiseWear != null && !ignoreCurrentItem && settedCurrentChoiseWear.RealSlot == "HatTop") {
            need |= settedCurrentChoiseWear.disableEars;
            if (need && Singleton<WearController>.Instance.GetUsedWears().Any(behaviour => behaviour.RealSlot == settedCurrentChoiseWear.RealSlot)) {
                need = settedCurrentChoiseWear.disableEars;
            }
        }
        if (!need) {
            var rightEar = dog.skeleton.FindSlot("Thor_png/rEar");
            var leftEar = dog.skeleton.FindSlot("Thor_png/lEar");

            var rightAttachments = new List<Attachment>();
            var leftAttachments = new List<Attachment>();

            var skin = dog.skeleton.skin;
            if (rightEar != null && leftEar != null) {
                skin.FindAttachmentsForSlot(dog.skeleton.FindSlotIndex(rightEar.ToString()), rightAttachments);
                skin.FindAttachmentsForSlot(dog.skeleton.FindSlotIndex(leftEar.ToString()), leftAttachments);

                // Shown ears use the first attachment the current skin has for each ear slot, and
                // only when both slots exist.
                rightEar.Attachment = rightAttachments.FirstOrDefault();
                leftEar.Attachment = leftAttachments.FirstOrDefault();
            }
        }
        else if (need) {
            var rightEar = dog.skeleton.FindSlot("Thor_png/rEar");
            var leftEar = dog.skeleton.FindSlot("Thor_png/lEar");
            rightEar.Attachment = null;
            leftEar.Attachment = null;
        }
    }
}
