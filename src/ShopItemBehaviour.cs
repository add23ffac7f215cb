/*
 * Drives one shop row that shows either a purchasable item or a wear. SetToItem or SetToWear fills
 * the icon, title and cost panel, clears the other entry field and caches the cost. Buy later
 * charges that cached cost through the controller picked by the entry's currency, then calls
 * Bought on the entry. Click and Expand open the row and ask the shop controller to close the
 * others, while Constrict plays the closing animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemBehaviour : MonoBehaviour
{
    public Animator Animator;
    public Image Icon;
    public Text Title;
    public Text Description;
    public Text Count;
    public Image TopBG;
    public Image WearButton;
    public Button BuyButton;
    public GameObject CountInBackpackPanel;

    public CostPanelBehaviour CostPanel;

    public Sprite WearBought;
    public Sprite WearDressed;
    
    /// <summary>
    /// SetToItem clears wear and SetToWear clears item, so Buy acts on whichever setter ran last
    /// and throws if neither ran.
    /// </summary>
    private BuyAbleItem item;
    private BuyAbleItem wear;

    // Cost of item/wear
    private int cost;

    /// <summary>
    /// True between Expand and Constrict; Click checks it and ignores clicks on a row that is
    /// already open.
    /// </summary>
    private bool expanded;

    public enum ShopItemType
    {
        Item,
        Crystal,
        Wear
    }

    public void SetToWear(BuyAbleItem wear)
    {
        this.item = null;
        this.wear = wear;
        cost = wear.Cost;
        this.Icon.sprite = wear.Icon;
        this.Title.text = wear.ToString();


        // A wear that is already owned shows a cost of 0 and no buy button, but the cached cost
        // keeps the full price.
        if (Singleton<WearController>.Instance.IsWearBought(wear.ItemGUID.ToString()))
        {
            BuyButton.gameObject.SetActive(false);
            WearButton.gameObject.SetActive(false);
            SetCost(0, wear.Currency);
        }
        else
        {
            BuyButton.gameObject.SetActive(true);
            WearButton.gameObject.SetActive(false);
            SetCost(cost, wear.Currency);
        }
        


        // Wears have no backpack count, and the wear button ends hidden on both branches.
        CountInBackpackPanel.SetActive(false);
        WearButton.gameObject.SetActive(false);
    }

    public void SetToItem(BuyAbleItem item)
    {
        this.wear = null;
        this.item = item;
        cost = item.Cost;
        this.Icon.sprite = item.Icon;
        this.Title.text = item.ToString();

        SetCost(cost, item.Currency);
        WearButton.gameObject.SetActive(false);

        ItemData data = null;

        // Adds up the counts in every inventory slot below the limit whose item maps to this
        // entry. For example, slots 2 and 5 holding 3 and 4 give "7", and no match gives "0".
        for (int i = 0; i < InventoryItemsController.MAX_ITEMS_IN_INVENTORY; i++)
        {
            ItemData slot;
            if (Singleton<InventoryItemsController>.Instance.inventoryItems.TryGetValue(i, out slot) && slot.item.GetBuyAbleParams() == item)
            {
                // The first match only seeds the total with a zero count; its own count is added
                // on the next line.
                if (data == null) data = new ItemData(slot.item, 0);
                data.count += slot.count;
            }
        }

        if (data != null)
        {
            Count.text = data.count.ToString();
        }
        else
        {
            Count.text = "0";
        }

        CountInBackpackPanel.SetActive(true);
    }

    /// <summary>
    /// Sets the cost.
    /// </summary>
    /// <param name="cost">Cost.</param>
    /// <param name="currency">Currency.</param> 
    private void SetCost(int cost, BuyAbleItem.CurrencyType currency)
    {
        CostPanel.Set(cost, currency);
    }

    public void UpdateCount(AbstractItem item, int count)
    {
        // Changes the count text only when this row's item equals what IsBuyable returns for the
        // passed item.
        if (this.item == item.IsBuyable())
        {
            Count.text = count.ToString();
        }
    }

    /// <summary>
    /// The name of ConstrictIfNotThis as a string; keep the two in step if either one is renamed.
    /// </summary>
    public const string CONSTRICT_METHOD = "ConstrictIfNotThis";

    public void ConstrictIfNotThis(ShopItemBehaviour item)
    {
        if (this != item)
        {
            Constrict();
        }
    }

    public void Buy()
    {
        BuyAbleItem itemToBuy = null;

        if (item != null)
        {
            itemToBuy = item;
        }
        else if (wear != null)
        {
            itemToBuy = wear;
        }
        
        if (itemToBuy == null)
        {
            throw new NullReferenceException();
        }

		ICurrencyController currencyController = null;

        // Gold and Crystal map to their controllers and Real throws. Any other value leaves the
        // controller null, so nothing is charged.
        switch (itemToBuy.Currency)
        {
            case BuyAbleItem.CurrencyType.Gold:
				currencyController = Singleton<MoneyController>.Instance;
                break;
            case BuyAbleItem.CurrencyType.Crystal:
				currencyController = Singleton<CrystalController>.Instance;
                break;
            case BuyAbleItem.CurrencyType.Real:
                throw new NotImplementedException();
        }

		// Money is taken and Bought is called only when the controller reports that the cached
		// cost is affordable; otherwise the call does nothing.
		if (currencyController != null && currencyController.CanBuy(cost))
        {
			currencyController.Buy(cost);
            itemToBuy.Bought();
        }

    }

    public void Click()
    {
        if (!expanded)
        {
            Expand();
        }
    }

    /// <summary>
    /// Will constrict itemBehaviour
    /// </summary>
    public void Constrict()
    {
        expanded = false;
        Animator.SetTrigger("Constrict");
    }

    /// <summary>
    /// Will expand itemBehaviour
    /// </summary>
    public void Expand()
    {
        expanded = true;
        Animator.SetTrigger("Expand");
        Singleton<ShopController>.Instance.CloseOther(this);
    }
}
