/*
 * Offers gold for crystals when a gold-priced item costs more than the player has. InitAndShow
 * works out the smallest whole number of crystals that covers the shortfall and shows the window.
 * Buy spends those crystals, adds the matching gold and then buys the item. Hide only plays the
 * Out clips, and Disable deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughtMoneyWindow : MonoBehaviour
{
    public Text price;
    public Text goods;
    public int moneyForCrystal = 180;

    private GoldAsGoods currentPack;
    private AbstractItem item;
    public Animation animation;
    public Animation okButtonAnimation;
    public Animation closeButtonAnimation;

    int currentCrystals = 0;

    public void InitAndShow(AbstractItem item)
    {
        BuyAbleItem buyParams = item.GetBuyAbleParams();
        // Items priced in any other currency close the window straight away.
        if (buyParams.Currency != BuyAbleItem.CurrencyType.Gold)
        {
            Hide();
            return;
        }
        this.item = item;
        float cost = buyParams.Cost;
        float needed = cost - Singleton<MoneyController>.Instance.Money;
        // Rounds up to whole crystals. With cost 500 and money 100, needed is 400: 400 / 180 is 2,
        // the remainder 40 is above 0, so 3 crystals are asked for and they give 540 gold. The int
        // cast drops any fraction before dividing, but the remainder test uses the unrounded
        // value.
        int crystals = ((int)needed) / moneyForCrystal;
        if ((needed - crystals * moneyForCrystal) > 0)
        {
            crystals++;
        }
        Init(crystals);
        Show();
    }

    public void Init(int crystals)
    {
        currentCrystals = crystals;
        price.text = currentCrystals.ToString();
        goods.text = (currentCrystals*moneyForCrystal).ToString();
    }

    public void Buy()
    {
        // With too few crystals nothing changes and the window stays open.
        if (Singleton<CrystalController>.Instance.Crystals < currentCrystals)
        {
            return;
        }
        Singleton<CrystalController>.Instance.AddCrystals(-currentCrystals);
        Singleton<MoneyController>.Instance.AddMoney(currentCrystals*moneyForCrystal);
        if (item != null)
        {
            // The item is bought after the gold is added, so the purchase sees the new balance.
            Singleton<InventoryItemsController>.Instance.BuyItem(item);
        }
        Hide();
    }
    private void Show()

    {
        gameObject.SetActive(true);
        animation.Play("In");
        okButtonAnimation.Play("In");
        closeButtonAnimation.Play("In");
    }
    public void Hide()
    {
        animation.Play("Out");
        okButtonAnimation.Play("Out");
        closeButtonAnimation.Play("Out");

    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
