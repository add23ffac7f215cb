/*
 * Builds the shop window's list of buyable items and drives its Spine skeleton through the "In",
 * "Idle" and "Out" animations. Init groups items by title, then walks sortedTitleList in order,
 * adding a section title row followed by one ShopElement per item. Named Spine animation events
 * are routed through StateOnEvent to show or hide the item container, end the show phase, or
 * deactivate the window. The elements list is shared by OnEnable (re-initialising rows),
 * HideAllDescriptions (collapsing rows) and FillBillingProducts (writing store prices).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Event = Spine.Event;

public class NewShopController :AbstractWindow<NewShopController> {
    public SkeletonAnimation animator;
    public VerticalLayoutGroup container;
    public GameObject titlePrefab;
    public GameObject elementPrefab;
    public BagPanel bagPanel;
    public Animator closeButton;
    public RectTransform scrollRectTransform;
    public List<string> slotsToDisable;

    /// <summary>
    /// Every ShopElement made by CreateElement, in creation order; FillBillingProducts searches it
    /// by store ID.
    /// </summary>
    private List<ShopElement> elements = new List<ShopElement>();
    /// <summary>
    /// True from ContinueShow until the ShowEnd event; ScrollerFixator keeps looping while it stays
    /// true.
    /// </summary>
    private bool isShowing = false;
    public GameObject[] titles;
    public List<GameObject> titlesList;
    public Animator closeButtonAnim;
    public ProgressBarController shopProgressBar;
    public ScrollRect ScrollRect;
    public List<string> sortedTitleList;
    public ShopWorkerCharacterController character;

    /// <summary>
    /// Registers the instance at construction so ShopElement's
    /// Singleton&lt;NewShopController&gt;.Instance lookups resolve to this window.
    /// </summary>
    public NewShopController() { Singleton<NewShopController>.Instance = this; }

    /// <summary>
    /// Re-runs Init on every row so bought labels and prices match the current inventory each time
    /// the window is enabled.
    /// </summary>
    public override void OnEnable() {
        base.OnEnable();
        foreach (ShopElement shopElement in elements) {
            shopElement.Reinit();
        }
    }

    private void Start() {
        animator.state.Event += StateOnEvent;
        // Each name must match a slot in the skeleton; clearing the attachment stops that slot
        // from being drawn.
        slotsToDisable.ForEach(s=> { animator.skeleton.FindSlot(s).Attachment = null; });
        Init();
    }

    void Update() {
        // While track 0 plays "In", the list is pinned to its top (normalized position 1) every
        // frame.
        if (animator != null && animator.state != null && animator.state.GetCurrent(0) != null&&animator.state.GetCurrent(0).Animation.name=="In") {
            ScrollRect.verticalNormalizedPosition = 1;
        }
    }

    void EnableTitles() {
        for (int i = 0; i < titles.Length; i++) {
            titles[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Event names come from the skeleton's animation data; names other than these four are
    /// ignored.
    /// </summary>
    private void StateOnEvent(TrackEntry trackEntry, Event _event) {
        if ("DisableContent".Equals(_event.Data.Name)) DisableContent();
        if ("EnableContent".Equals(_event.Data.Name)) EnableContent();
        if ("ShowEnd".Equals(_event.Data.Name)) ShowEnd();
        if ("DisableWindow".Equals(_event.Data.Name)) Disable();
    }

    public void ShowEnd() {
        isShowing = false;
        animator.loop = true;
        animator.state.SetAnimation(0,"Idle",false);
    }

    /// <summary>
    /// Forces the vertical scrollbar to 0 every 0.1 seconds until isShowing becomes false.
    /// </summary>
    IEnumerator ScrollerFixator() {
        var verticalScrollbar = ScrollRect.verticalScrollbar;
        while (isShowing) {
            verticalScrollbar.value = 0;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Closes without waiting for animations: "Out" is set and the state is advanced by its full
    /// duration so the skeleton lands on its last frame, and the close button Animator is advanced
    /// by 2 seconds, before the container and titles are hidden.
    /// </summary>
    protected override void OnForceClose() {
        SoundsController.instance.OnWindoworPauseClose(false);
        HideAllDescriptions(true);

        closeButton.Play("Out");
        animator.state.SetAnimation(0, "Out", false);
        animator.LateUpdate();
        animator.state.Update(animator.state.GetCurrent(0).Animation.Duration);
        DisableContent();
        closeButton.Update(2);

        container.gameObject.SetActive(false);
        Canvas.ForceUpdateCanvases();

        for (int i = 0; i < titles.Length; i++) {
            titles[i].gameObject.SetActive(false);
        }

        InterfaceController.instance.UniversalAlertWindow.ForceDisable();
    }

    /// <summary>
    /// Requests made while "In" or "Out" is the current animation are ignored, so a running
    /// transition is not restarted; Disable runs when a "DisableWindow" event fires.
    /// </summary>
    public override void Hide() {
        if (animator.AnimationName != null) {
            if (animator.AnimationName.Equals("Out") || animator.AnimationName.Equals("In")) return;
        }
        base.Hide();
        
        closeButton.Play("Out");
        animator.state.SetAnimation(0, "Out", false);
        bagPanel.Hide();
    }

    /// <summary>
    /// The base pause handling runs only when the app is pausing and neither an ad nor a purchase
    /// is in progress.
    /// </summary>
    public override void OnApplicationPause(bool val) {
        if (val == false) return;
        if (InGameAdController.IsADShowing() || BillingController.PurchaseNow) return;
        base.OnApplicationPause(val);
    }

    /// <summary>
    /// Titles are enabled 0.1 seconds later through Invoke by method name, so EnableTitles must
    /// keep its name.
    /// </summary>
    protected override void ContinueShow() {
        
        Invoke("EnableTitles", 0.1f);
        
        if (animator.state == null) gameObject.SetActive(true);
        closeButton.Play("In");
        animator.state.SetAnimation(0, "In", false);
        // Updating the skeleton and its state by one frame here applies the first "In" pose
        // immediately instead of on the next frame.
        animator.Update();
        animator.LateUpdate();
        animator.state.Update(Time.deltaTime);
        gameObject.SetActive(true);
        bagPanel.Show();
        isShowing = true;
        closeButtonAnim.Update(Time.deltaTime);
        closeButton.Update(Time.deltaTime);
        Canvas.ForceUpdateCanvases();
        gameObject.SetActive(true);
        Canvas.ForceUpdateCanvases();
    }

    public void Disable() {
        gameObject.SetActive(false);
        OnHide();
    }

    /// <summary>
    /// Example: items titled "A", "B", "A" with sortedTitleList ["B", "A", "C"] give title B with
    /// its item, then title A with both items sorted by sortingOrder; C is skipped because it has
    /// no items, and titles absent from sortedTitleList never appear.
    /// </summary>
    public void Init() {
        Dictionary<string, List<AbstractItem>> itemsDictionary = new Dictionary<string, List<AbstractItem>>();
        Singleton<InventoryItemsController>.Instance.GetBuyableItems().ToList().ForEach(item => {
            if (!itemsDictionary.ContainsKey(item.title)) {
                itemsDictionary.Add(item.title,new List<AbstractItem>());
            }
            itemsDictionary[item.title].Add(item);
        });

        for (int i = 0; i < sortedTitleList.Count; i++) {
            if (!itemsDictionary.ContainsKey(sortedTitleList[i])) continue;
            itemsDictionary[sortedTitleList[i]].Sort((item, abstractItem) => item.sortingOrder.CompareTo(abstractItem.sortingOrder));
            var items = itemsDictionary[sortedTitleList[i]];
            var titleView = CreateSectionTitle(sortedTitleList[i]);
            items.ForEach((CreateElement));
        }
        
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// The title string is used as a localization key on the prefab's first child; scale is reset
    /// to 1 after reparenting into the layout group.
    /// </summary>
    private GameObject CreateSectionTitle(string title) {
        GameObject gameObject = Instantiate(titlePrefab);
        gameObject.transform.GetChild(0).gameObject.AddComponent<SmartLocalization.Editor.LocalizedText>().SetKey(title);
        
        gameObject.transform.SetParent(container.transform);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        gameObject.SetActive(true);
        titlesList.Add(gameObject);
        return gameObject;
    }

    public void Open() {
        Show();
    }

    /// <summary>
    /// force is passed to every row: true collapses instantly, false collapses through each row's
    /// animated ClickPanel.
    /// </summary>
    public void HideAllDescriptions(bool force = false) {
        
        elements.ForEach(element=>element.HideIfOpened(force));
    }

    private void CreateElement(AbstractItem element) {
        GameObject gameObject = Instantiate(elementPrefab);
        Transform transform = gameObject.transform;
        transform.SetParent(container.transform);
        transform.localScale = new Vector3(1, 1, 1);
        ShopElement shopElement = gameObject.GetComponent<ShopElement>();
        gameObject.SetActive(true);
        shopElement.Init(element);
        elements.Add(shopElement);
    }

    /// <summary>
    /// Titles are reactivated and moved back to local origin before open rows are collapsed with
    /// animation.
    /// </summary>
    public void EnableContent() {
        container.gameObject.SetActive(true);
        for (int i = 0; i < titles.Length; i++) {
            titles[i].gameObject.SetActive(true);
            titles[i].transform.localPosition = Vector3.zero;
        }
        HideAllDescriptions();
    }

    public void DisableContent() {
        container.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each product is matched to the first element whose item's storeID equals its
    /// ProductIdentifier; products with no match are skipped, and a null or empty array returns
    /// before any title is touched.
    /// </summary>
    public void FillBillingProducts(VoxelBusters.NativePlugins.BillingProduct[] regProductsList) {
        ShopElement tempElem = null;
        if (regProductsList == null || regProductsList.Length == 0) return;
        for (int i = 0; i < regProductsList.Length; i++) {
            tempElem = elements.FirstOrDefault(element=>element.item.storeID.Equals(regProductsList[i].ProductIdentifier));
            if (tempElem != null) tempElem.SetBillingInfo(regProductsList[i]);
        }

        for (int i = 0; i < titles.Length; i++) {
            titlesList[i].gameObject.SetActive(true);
        }
        LogOutputHandler.HandleLog("FillBillingProducts Finish, titles is enabled", LogType.Exception);

    }
}
