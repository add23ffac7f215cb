/*
 * Shows an alert popup for three cases: no free slot, too little gold and too little crystals. In
 * the gold case it offers to cover the shortfall with crystals at moneyForCrystal gold each. The
 * ShowAndInit methods reset the callbacks and buy state, choose the skeleton attachments through
 * EnableSlots and which price objects are visible, then call Show to activate the object and play
 * In. Buy spends the crystals, adds the gold, then buys the pending item or runs onBuyGold before
 * Hide plays Out. The object is deactivated only by a Spine event or a Disable call, and OnDisable
 * then runs onclose, which Buy sets when crystals run short.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using SmartLocalization;
using System.Linq;

public class UniversalAlertWindow : MonoBehaviour 
{

    /// <summary>
    /// Gold granted per crystal, and also the divisor that turns a gold shortfall into a crystal
    /// price.
    /// </summary>
    private int moneyForCrystal = 200;

    /// <summary>
    /// Start strips these slots' attachments once, and nothing in this class puts them back.
    /// </summary>
    public List<string> slotsToDisablePermament; 

    /// <summary>
    /// Slots that EnableSlots sets on every call: each one either gets the attachment named in the
    /// paired values list or is cleared.
    /// </summary>
    public List<string> slotsToDisable;
    /// <summary>
    /// Each slot list pairs by index with the values list that follows it, so a values list needs
    /// an entry at every position its slot list uses.
    /// </summary>
    public List<string> notEmptySlot;
    public List<string> notEmptySlotVal;
    public List<string> notGold;
    public List<string> notGoldVal;
    public List<string> notCrystal;
    public List<string> notCrystalVal;

    public List<GameObject> notMoneyObjects; 
    public Text alertText;

    private ShopElement shopElement;

    public Animation okButtonAnimation;
    public Animation closeButtonAnimation; 

    private Action onBuyGold;

    public Text price; 
    public Text goods;
    private GoldAsGoods currentPack;

    private AbstractItem item;

    public SkeletonAnimation animation;


    private int currentCrystals;

    /// <summary>
    /// False for the slot and crystal alerts, where Buy only hides the window.
    /// </summary>
    private bool buyEnabled = true;

    private Action onclose; 
    void Start () {
        animation.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(StateOnEvent);
        slotsToDisablePermament.ForEach(s => animation.skeleton.SetAttachment(s,null));
       
        // Start ends by deactivating the window, so it stays hidden until a ShowAndInit call
        // reaches Show.
        gameObject.SetActive(false);
    }

    private void StateOnEvent(TrackEntry trackEntry, Spine.Event @event) {
        // Every Spine event raised by the skeleton's state deactivates the window, whichever
        // animation raised it; Hide itself never deactivates the object.
        Disable();
    }

    public void ShowAndInitAsNotSlot() {
        onBuyGold = null;
        onclose = null;
        Show();
        EnableSlots(notEmptySlot,notEmptySlotVal);
        buyEnabled = false;
        notMoneyObjects.ForEach(o =>o.SetActive(false));
        alertText.gameObject.SetActive(true);
        alertText.text = LanguageManager.Instance.GetTextValue("UI.Alert.NoSlot");
    }

    public void ShowAndInitAsNotGold(ShopElement item) {
        onBuyGold = null;
        onclose = null;
        shopElement = item;
        notMoneyObjects.ForEach(o =>o.SetActive(true));
        alertText.gameObject.SetActive(false);
        buyEnabled = true;

        BuyAbleItem buyAbleItem = item.item.GetBuyAbleParams();
        // Only gold-priced items get an exchange offer; anything else plays the Out animations and
        // returns without Show.
        if(buyAbleItem.Currency != BuyAbleCurrency.Gold) {
            Debug.Log("Not Gold. Hide");
            Hide();
            return;
        }
        this.item = item.item;
        shopElement = item; 

        float needCost = buyAbleItem.Cost;

        float result = needCost - MoneyController.Instance.Money;

        goods.text = result.ToString();

        // Rounds the shortfall up to whole crystals: cost 750 with 100 gold gives 650, and 650/200
        // = 3 with 50 left, so 4 crystals, which Buy turns into 800 gold. A fractional 600.5 also
        // gives 4, and a shortfall of -50 gives 0.
        int crystals = (int)result / moneyForCrystal;
        if(result - crystals * moneyForCrystal > 0) {
            crystals++;
        }

        okButtonAnimation.Play("In");
        okButtonAnimation.gameObject.SetActive(true);
        Init(crystals);
        Show();
        EnableSlots(notGold, notGoldVal);
    }

    public void ShowAndInitAsNotGold(AbstractItem item) {
        onBuyGold = null;
        onclose = null;
        // No shop element to refresh after a purchase in this variant.
        shopElement = null;
        notMoneyObjects.ForEach(o => o.SetActive(true));
        alertText.gameObject.SetActive(false);
        buyEnabled = true;

        BuyAbleItem buyAbleItem = item.GetBuyAbleParams();
        if(buyAbleItem.Currency != BuyAbleCurrency.Gold) {
            Debug.Log("Not Gold. Hide");
            Hide();
            return;
        }
        this.item = item;

        float needCost = buyAbleItem.Cost;

        float result = needCost - MoneyController.Instance.Money;

        goods.text = result.ToString();

        int crystals = (int)result / moneyForCrystal;
        if(result - crystals * moneyForCrystal > 0) {
            crystals++;
        }

        okButtonAnimation.Play("In");
        okButtonAnimation.gameObject.SetActive(true);
        Init(crystals);
        Show();
        EnableSlots(notGold,notGoldVal);
    }

    public void ShowAndInitAsNotGold(float goldNeed, Action onbuy = null) {
        onclose = null;
        // With item cleared, Buy skips the purchase step and only adds gold and runs onbuy.
        item = null;
        notMoneyObjects.ForEach(o => o.SetActive(true));
        alertText.gameObject.SetActive(false);
        buyEnabled = true;

        float result = goldNeed - MoneyController.Instance.Money;

        goods.text = result.ToString();

        int crystals = (int)result / moneyForCrystal;
        if(result - crystals * moneyForCrystal > 0) {
            crystals++;
        }


        Init(crystals);
        Show();
        EnableSlots(notGold,notGoldVal);

        okButtonAnimation.Play("In");
        okButtonAnimation.gameObject.SetActive(true);
        // Assigned last because Show activates the object and OnEnable then clears onBuyGold; set
        // earlier, it would be lost whenever the window started inactive.
        this.onBuyGold = onbuy;
    }

    private void EnableSlots(List<string> slots, List<string> values) {
        foreach(string slot in this.slotsToDisable) {
            if(slots.Contains(slot)) {
                // Looks up the attachment name at the slot's own position in the paired list.
                animation.skeleton.FindSlot(slot).Attachment = animation.skeleton.GetAttachment(slot, values[slots.IndexOf(slot)]);
            }else {
                animation.skeleton.FindSlot(slot).Attachment = null;
            }
        }
    }

    public void ShowAndInitAsNotCrystal() {
        onBuyGold = null;
        onclose = null;
        EnableSlots(notCrystal, notCrystalVal);


        buyEnabled = false;
        notMoneyObjects.ForEach(o => o.SetActive(false));
        alertText.gameObject.SetActive(true);
        alertText.text = "Не хватает кристаллов\nдля покупки";
        Show();
    }

    public void Init(int crystals) {
        currentCrystals = crystals;
        price.text = currentCrystals.ToString();
    }

    /// <summary>
    /// Set once a purchase goes through and cleared in OnDisable, so further Buy presses during the
    /// Out animation do nothing.
    /// </summary>
    private bool disableButtonBeforeDisableWindow = false;

    void OnEnable() {
        onBuyGold = null;
    }

    public void Buy()
    {
        if(disableButtonBeforeDisableWindow) {
            return;
        }
        if(!buyEnabled) {
            Hide();
            return;
        }

        // Short on crystals: BlurBG's disableInNextTime is cleared and onclose is set, so the
        // donation popup opens from OnDisable once the window is deactivated.
        if(CrystalController.Instance.Crystals < currentCrystals) {
            GetComponent<BlurBG>().disableInNextTime = false;

            onclose = () => { DonatPopup.Instance.ForceShow(DonatType.DONAT); };
            Hide();
            return;
        }
        else
            CrystalController.Instance.AddCrystals(-currentCrystals);

        // Grants the whole rounded-up amount, so the player can end with more gold than the item
        // needs.
        MoneyController.Instance.AddMoney(currentCrystals * moneyForCrystal);

        disableButtonBeforeDisableWindow = true;

        // Wearables go through WearShopController and other items through
        // InventoryItemsController; a shop element is refreshed only when one is set.
        if(item != null) {
            if(item is WearBehaviour) {
                WearShopController.Instance.ActionForWear(item as WearBehaviour);
            }else
                InventoryItemsController.Instance.BuyItem(item);

            if(shopElement) {
                shopElement.Reinit();
            }
        }


        if(this.onBuyGold != null) {
            this.onBuyGold();
        }
            

        Hide();
    }

    private void Show() {
        animation.state.SetAnimation(0, "In", false);
        closeButtonAnimation.Play("In");
        closeButtonAnimation.gameObject.SetActive(true);

        gameObject.SetActive(true);

        SoundsController.instance.PlaySoundUI(AudioTypes.LACKS, 0);
    }

    public void Hide() {
        animation.state.SetAnimation(0, "Out", false);
        okButtonAnimation.Play("Out");
        closeButtonAnimation.Play("Out");
    }

    public void ForceDisable() {
        // Clearing onclose keeps OnDisable from running a pending callback such as the donation
        // popup.
        onclose = null;
        animation.AnimationName = "Out";
        gameObject.SetActive(false);
        okButtonAnimation.gameObject.SetActive(false);
    }

    public void Disable() {    
        gameObject.SetActive(false);
        okButtonAnimation.gameObject.SetActive(false);
    }

    void OnDisable() {
        // Re-arms Buy for the next opening; onclose is not cleared, so it runs again on later
        // deactivations until a ShowAndInit or ForceDisable clears it.
        disableButtonBeforeDisableWindow = false;
        if(onclose != null)
            onclose(); 
    }
}
