using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop, the donate window, upgrades and purchases.</summary>
public class ShopTests : GameTest
{
    private static ShopElement[] Rows { get { return NewShopController.Instance.container.GetComponentsInChildren<ShopElement>(); } }

    private static ShopElement Row(string item) { return Rows.First(row => row.item.name == item); }

    /// <summary>Walks the dog to the shop left of the chest and taps its world button.</summary>
    private static void OpenShop()
    {
        Hold(-200, 0, 4.6f);
        Host.Click(Host.FindByPath("Game/Shop/WorldButton(Clone)"));
        Host.Run(1f);
    }

    [Fact]
    public void TheShopListsTheItemsUnderTheirTitlesOpensADescriptionBuysIntoTheInventoryAndCloses()
    {
        StartAndPlay();
        OpenShop();
        Assert.True(NewShopController.Instance.gameObject.activeSelf);
        var content = Enumerable.Range(0, NewShopController.Instance.container.transform.childCount).Select(i => NewShopController.Instance.container.transform.GetChild(i))
            .Select(t => t.GetComponent<ShopElement>() != null ? t.GetComponent<ShopElement>().item.name : t.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(new[] { "UI.Shop.Potions", "HealthPotion", "FoodPotion", "EnergyDrink", "UI.Shop.Tools", "TNT", "Beacon" }, content);

        Host.Click(Row("TNT").transform.Find("Row").gameObject);
        Host.Run(0.3f);
        Assert.True(Row("TNT").elementButtonOpened.interactable);
        Assert.Equal(250, Row("TNT").layoutElement.minHeight);
        // Opening another row closes the first.
        Host.Click(Row("FoodPotion").transform.Find("Row").gameObject);
        Host.Run(0.3f);
        Assert.False(Row("TNT").elementButtonOpened.interactable);
        Assert.Equal(100, Row("TNT").layoutElement.minHeight);

        // The three open slots hold the location's first items: one is emptied for the purchase.
        InventoryItemsController.Instance.ClearSlot(true, 0);
        int gold = MoneyController.Instance.Money;
        Host.Click(Row("EnergyDrink").transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        Assert.Equal(gold - 60, MoneyController.Instance.Money);
        Assert.Equal("EnergyDrink", InventoryItemsController.Instance.inventoryItems[0].item.name);
        Assert.Equal("EnergyDrink", Host.FindByPath("ShopWindow/Window/Bag/Slot0/icon").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Host.Click(Host.FindByPath("ShopWindow/Window/CloseButton/Close"));
        Host.Run(1f);
        Assert.False(NewShopController.Instance.gameObject.activeSelf);
        Assert.False(InterfaceController.instance.IsAnyWindowsOpened());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheShopRefusesWithoutAFreeSlotSellsTheGoldShortForCrystalsAndOpensTheDonateWindowWhenCrystalsAreShort()
    {
        StartAndPlay();
        OpenShop();
        var alert = InterfaceController.instance.UniversalAlertWindow;
        int gold = MoneyController.Instance.Money;
        // The beacon in the inventory is owned: its button says so, and buys nothing.
        Assert.Equal("UI.Shop.BoughtButton", Row("Beacon").textButton.text);
        Host.Click(Row("Beacon").transform.Find("Buy").gameObject);
        Assert.False(alert.gameObject.activeSelf);
        // Every open slot is taken.
        Host.Click(Row("FoodPotion").transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        Assert.True(alert.alertText.gameObject.activeSelf);
        Assert.Equal(gold, MoneyController.Instance.Money);
        Host.Click(Host.FindByPath("AlertWindow/Window/CloseButton/Close"));
        Host.Run(1f);
        Assert.False(alert.gameObject.activeSelf);

        // 30 gold for a 50 gold potion: the 20 missing cost one crystal, which buys 200 gold, and the potion is bought.
        InventoryItemsController.Instance.ClearSlot(true, 0);
        MoneyController.Instance.AddMoney(30 - gold);
        CrystalController.Instance.AddCrystals(1 - CrystalController.Instance.Crystals);
        Host.Click(Row("HealthPotion").transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        Assert.Equal("20", alert.goods.text);
        Assert.Equal("1", alert.price.text);
        Host.Click(Host.FindByPath("AlertWindow/Window/OkButton/Ok"));
        Host.Run(1f);
        Assert.Equal(0, CrystalController.Instance.Crystals);
        Assert.Equal(180, MoneyController.Instance.Money);
        Assert.Equal("HealthPotion", InventoryItemsController.Instance.inventoryItems[0].item.name);

        // Dynamite costs crystals: with none, the donate window opens on its crystal packs, and the game stops meanwhile.
        InventoryItemsController.Instance.ClearSlot(true, 0);
        Host.Click(Row("TNT").transform.Find("Buy").gameObject);
        Host.Run(0.5f);
        Assert.True(DonatPopup.Instance.gameObject.activeSelf);
        Assert.Equal(DonatType.DONAT, DonatPopup.Instance.currentMode);
        Assert.Equal(0f, Time.timeScale);
        Host.Click(Host.FindByPath("DonatWindow/Window/CloseButton/Close"));
        Host.Run(1.5f);
        Assert.False(DonatPopup.Instance.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.Errors);
    }
}
