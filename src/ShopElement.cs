/*
 * Shows one shop row for an AbstractItem: icon, currency sprite, localized name and description,
 * price and a bought/buy button state. Buy passes the purchase to InventoryItemsController and
 * turns its exceptions into an alert or a donation popup. ClickPanel expands or collapses the row
 * by tweening its layout height in coroutines, and it collapses the other rows through
 * NewShopController first. Every frame Update hides the row's objects and raycast targets while it
 * lies outside the scroll viewport and plays a scroll sound when its y position changes sign.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class ShopElement : MonoBehaviour {
    /// <summary>
    /// Set by Init; a null item is stored and Init returns early.
    /// </summary>
    [HideInInspector]
    public AbstractItem item;
    public Image icon;
    public Image currency;
    public AspectRatioFitter icon_fitter;
    public AspectRatioFitter currency_fitter;
    public Animator animator;
    public Text lbl_description;
    public Text lbl_name;
    public Text lbl_price;
    private LocalizedText lbl_description_loc;
    private LocalizedText lbl_name_loc;
    private LocalizedText lbl_textbutton_loc;
    public Button elementButtonOpened;
    public float heightInCloseState;
    public float heightInOpenedState;
    public LayoutElement layoutElement;
    public Text textButton;
    public bool test = false;
    public Image[] raycastImages;
    public Image buttonImage;
    /// <summary>
    /// Whether the row is expanded; it decides the animator state, the open button's
    /// interactability and the target height.
    /// </summary>
    private bool opened = false;
    public Sprite crystallSprite;
    public Sprite readSprite;
    private bool wasSounded;
    public float soundYPos;
    /// <summary>
    /// Y position from the previous frame, used by Update to detect a sign change.
    /// </summary>
    private float lastPos;
    public List<GameObject> hideObjects;
    /// <summary>
    /// True while the row lies outside the viewport band and its objects and raycasts are off.
    /// </summary>
    private bool hided = false;

    void Awake() {
        opened = false;
        elementButtonOpened.interactable = opened;
    }

    void OnEnable() {
        // Restarts the buy button animation at normalized time 0 so it matches opened after
        // re-enabling.
        animator.Play(opened ? "BuyOpen" : "BuyClose", 0, 0);
        lastPos = transform.position.y;
    }

    /// <summary>
    /// LocalizedText components are added only when missing, so repeated calls through Reinit
    /// update keys instead of stacking components.
    /// </summary>
    public void Init(AbstractItem item) {
        this.item = item;
        if (item == null) return;
        BuyAbleItem buyAble = item.GetBuyAbleParams();

        if (lbl_textbutton_loc == null) {
            lbl_textbutton_loc = textButton.gameObject.AddComponent<LocalizedText>();
            lbl_textbutton_loc.SetKey("UI.Shop.BuyButton");


        }

        if (item is BeaconBehaviour) {
            BeaconBehaviour beacon = item as BeaconBehaviour;
            // A beacon counts as bought when any inventory slot holds an item with the same GUID
            // string or any beacon listed by UseableItemController has it; then the label becomes
            // "Bought" and the button background turns fully transparent.
            if (Singleton<InventoryItemsController>.Instance.inventoryItems.Any(pair=>pair.Value.item!=null&&pair.Value.item.GuidForObject.ItemGUIDString.Equals(beacon.ItemGUIDString))||Singleton<UseableItemController>.Instance.GetBeaconsList().Any(behaviour=>behaviour.ItemGUIDString.Equals(beacon.ItemGUIDString))) {
                lbl_textbutton_loc.SetKey("UI.Shop.BoughtButton");
                textButton.transform.parent.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            }
        } else if (item is MasterKey) {
            lbl_textbutton_loc.SetKey("UI.Shop.BuyButton");
            // A bought master key also stops its button image from receiving clicks.
            if (Singleton<InventoryItemsController>.Instance.IsMasterKeyWasBought()) {
                lbl_textbutton_loc.SetKey("UI.Shop.BoughtButton");
                textButton.transform.parent.GetComponent<Image>().color = new Color(0, 0, 0, 0);
                buttonImage.raycastTarget = false;
            }
            else {
                lbl_textbutton_loc.SetKey("UI.Shop.BuyButton");
            }
        }

        icon.sprite = item.GetIcon();
        if (icon.sprite != null) {
            Vector3 nativeSize = icon.sprite.bounds.size;
            // Aspect comes from sprite bounds; a 2 by 1 sprite gives 2.
            icon_fitter.aspectRatio = nativeSize.x / nativeSize.y;
        }

        // Crystal and Real pick their sprites; other currencies keep whatever sprite the currency
        // image already has.
        if (buyAble.Currency == BuyAbleItem.CurrencyType.Crystal) {
            currency.sprite = crystallSprite;
            currency_fitter.aspectRatio = currency.sprite.bounds.size.x / currency.sprite.bounds.size.y;
        }
        else if (buyAble.Currency == BuyAbleItem.CurrencyType.Real) {
            currency.sprite = readSprite;
            currency_fitter.aspectRatio = currency.sprite.bounds.size.x / currency.sprite.bounds.size.y;
        }

        currency_fitter.aspectRatio = currency.sprite.bounds.size.x / currency.sprite.bounds.size.y;
        
        if (lbl_description_loc == null) {
            lbl_description_loc = lbl_description.gameObject.AddComponent<LocalizedText>();
            var description = buyAble.description;
            // The description key is derived from the name key, so "X.Name.Y" becomes "X.Descr.Y".
            description = item.Name.Replace(".Name.", ".Descr.");
            lbl_description_loc.SetKey(description);
        }

        lbl_name.text = LanguageManager.Instance.GetTextValue(item.Name);
        if (lbl_name_loc == null) {
            lbl_name_loc = lbl_name.gameObject.AddComponent<LocalizedText>();
            lbl_name_loc.SetKey(item.Name);
        }

        if (item is TNTBehaviour) {
            // The TNT price is rounded up after the buff modifier: cost 10 with modifier 0.85
            // gives 8.5, shown as 9.
            lbl_price.text = Mathf.CeilToInt(buyAble.Cost * Singleton<BuffController>.Instance.GetTNTPriceModify()).ToString();
        }
        else {
            lbl_price.text = buyAble.Cost.ToString();
        }
    }

    public void Reinit() { Init(item); }

    /// <summary>
    /// An owned beacon returns with no purchase, animation or sound. Every failure path replays the
    /// button animation and returns before the buy sound, so the sound plays only after BuyItem
    /// succeeds.
    /// </summary>
    public void Buy() {
        
        if (item is BeaconBehaviour) {
            BeaconBehaviour beacon = item as BeaconBehaviour;
            if (Singleton<InventoryItemsController>.Instance.inventoryItems.Any(pair=>pair.Value.item!=null&&pair.Value.item.GuidForObject.ItemGUIDString.Equals(beacon.ItemGUIDString))||Singleton<UseableItemController>.Instance.GetBeaconsList().Any(behaviour=>behaviour.ItemGUIDString.Equals(beacon.ItemGUIDString))) {
                return;
            }
        }

        try {
            Singleton<InventoryItemsController>.Instance.BuyItem(item);
            animator.Play(opened ? "BuyOpen" : "BuyClose", 0, 0);
            if (item is BeaconBehaviour) {
                BeaconBehaviour beacon = item as BeaconBehaviour;
                if (
                    Singleton<InventoryItemsController>.Instance.inventoryItems.Any(pair => pair.Value.item != null && pair.Value.item.GuidForObject.ItemGUIDString.Equals(beacon.ItemGUIDString))
                    || Singleton<UseableItemController>.Instance.GetBeaconsList().Any(behaviour => behaviour.ItemGUIDString.Equals(beacon.ItemGUIDString))
                    ) {
                    // Text is set directly from LanguageManager here, while Init sets the
                    // LocalizedText key.
                    textButton.text = LanguageManager.Instance.GetTextValue("UI.Shop.BoughtButton");
                    textButton.transform.parent.GetComponent<Image>().color = new Color(0, 0, 0, 0);
                }
            } else if (item is MasterKey)
            {
                textButton.text = LanguageManager.Instance.GetTextValue("UI.Shop.BuyButton");
                if (Singleton<InventoryItemsController>.Instance.IsMasterKeyWasBought()) {
                    textButton.text = LanguageManager.Instance.GetTextValue("UI.Shop.BoughtButton");
                    textButton.transform.parent.GetComponent<Image>().color = new Color(0, 0, 0, 0);
                    buttonImage.raycastTarget = false;
                }
            }
        }
        catch (NotEnoughEmptySlotsException) {
            InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotSlot();
            animator.Play(opened ? "BuyOpen" : "BuyClose", 0, 0);
            return;
        }
        catch (NotEnoughMoneyException) {
            // Gold shortfalls show the gold alert; any other currency opens the donation popup.
            if (item.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Gold) {
                InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotGold(this);
                animator.Play(opened ? "BuyOpen" : "BuyClose", 0, 0);
            }
            else {
                Singleton<DonatPopup>.Instance.ForceShow(DonatType.DONAT);
                animator.Play(opened ? "BuyOpen" : "BuyClose", 0, 0);
            }

            return;
        }
        SoundsController.instance.PlaySoundUI(AudioTypes.BUY);
    }

    /// <summary>
    /// Only an opened row reacts. Forced collapse jumps to "Closed", stops any height tween and
    /// sets the closed height at once; otherwise ClickPanel animates the close.
    /// </summary>
    public void HideIfOpened(bool force) {
        if (opened) {
            if (force) {
                opened = false;
                animator.Play("Closed");
                animator.Update(Time.deltaTime);
                elementButtonOpened.interactable = opened;
                StopAllCoroutines();
                layoutElement.minHeight = heightInCloseState;
            }
            else {
                ClickPanel();
            }
        }
    }

    public void ClickPanel() {
        // Opening collapses every other open row first; this row is not yet opened, so that call
        // skips it.
        if (!opened) Singleton<NewShopController>.Instance.HideAllDescriptions();
        opened = !opened;
        animator.Play(opened ? "Open" : "Close", 0, 0);
        elementButtonOpened.interactable = opened;
        // Stopping coroutines first keeps an opener and a closer from tweening the height at the
        // same time; they are started by name.
        StopAllCoroutines();
        if (opened) StartCoroutine("AutoOpener");
        else StartCoroutine("AutoCloser");
    }

    private void SetCloseHeight() { layoutElement.minHeight = heightInCloseState; }

    /// <summary>
    /// The viewport band is the scroll rect's y position plus or minus half its height: centre 500
    /// and height 800 give 100 to 900. Leaving it hides the objects and raycasts; coming back
    /// restores them and refreshes the master key label.
    /// </summary>
    void Update() {
        float pos = transform.position.y;
        var scrollRect = Singleton<NewShopController>.Instance.scrollRectTransform;
        
        if (hided) {
            if (pos <= scrollRect.position.y + (scrollRect.sizeDelta.y / 2)) {
                if (pos >= scrollRect.position.y - (scrollRect.sizeDelta.y / 2)) {
                    hided = false;
                    foreach (var image in raycastImages) {
                        image.raycastTarget = true;
                    }

                    if (item is MasterKey) {
                        textButton.text = LanguageManager.Instance.GetTextValue("UI.Shop.BuyButton");
                        if (Singleton<InventoryItemsController>.Instance.IsMasterKeyWasBought()) {
                            textButton.text = LanguageManager.Instance.GetTextValue("UI.Shop.BoughtButton");
                            textButton.transform.parent.GetComponent<Image>().color = new Color(0, 0, 0, 0);
                            buttonImage.raycastTarget = false;
                        }
                    }

                    hideObjects.ForEach(o=>o.SetActive(true));
                }
            }
        }

        if (!hided) {
            if (pos > scrollRect.position.y + (scrollRect.sizeDelta.y / 2) || pos < scrollRect.position.y - (scrollRect.sizeDelta.y / 2)) {
                hideObjects.ForEach((o) => { o.SetActive(false); });
                hided = true;
                foreach (var image in raycastImages) {
                    image.raycastTarget = false;
                }
            }
        }

        // The scroll sound plays once per frame in which y crosses zero in either direction; any
        // frame without a crossing re-arms it.
        if ((lastPos > 0 && pos < 0) || (lastPos < 0 && pos > 0)) {
            if (!wasSounded) {
                SoundsController.instance.PlaySound(AudioTypes.SCROLL, false);
                wasSounded = true;
            }
        }
        else {
            wasSounded = false;
        }

        lastPos = pos;
    }

    /// <summary>
    /// Each frame lerps from the current height toward the closed height with t = elapsed / 0.1,
    /// which eases out; the final line snaps to the exact height after about 0.1 seconds.
    /// </summary>
    IEnumerator AutoCloser() {
        layoutElement.minHeight = heightInOpenedState;
        float elapsedTime = 0.0f;
        Vector3 startingPos = transform.position;
        while (elapsedTime < 0.1f) {
            layoutElement.minHeight =
                Mathf.Lerp(layoutElement.minHeight, heightInCloseState, (elapsedTime / 0.1f));
            elapsedTime += Time.deltaTime;

            yield return null;
        }

        layoutElement.minHeight = heightInCloseState;
    }

    /// <summary>
    /// Mirrors AutoCloser, starting from the closed height and snapping to heightInOpenedState at
    /// the end.
    /// </summary>
    IEnumerator AutoOpener() {
        layoutElement.minHeight = heightInCloseState;
        float elapsedTime = 0.0f;
        Vector3 startingPos = transform.position;
        while (elapsedTime < 0.1f) {
            layoutElement.minHeight =
                Mathf.Lerp(layoutElement.minHeight, heightInOpenedState, (elapsedTime / 0.1f));
            elapsedTime += Time.deltaTime;

            yield return null;
        }

        layoutElement.minHeight = heightInOpenedState;
    }

    public void SetBillingInfo(BillingProduct regProducts) {
        // The store's currency symbol is joined to its price string, so "$" and "0.99" show as
        // "$0.99".
        lbl_price.text = regProducts.CurrencySymbol + regProducts.Price;
        gameObject.SetActive(true);
    }
}
