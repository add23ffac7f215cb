using UnityEngine;
using Xunit;

/// <summary>Treasures, the bag, gold and crystals.</summary>
public class ItemsTests : GameTest
{
    [Fact]
    public void ADugOutTreasureFliesToTheBagWhichKeepsItOverAReloadAndAFullBagRefusesMore()
    {
        StartAndPlay();
        // The template buried treasures in cells (9, 2) and (9, 3).
        var treasure = System.Array.Find(Object.FindObjectsOfType<ItemBehaviour>(), i => i.transform.position.y == -2);
        Assert.Equal(ItemBehaviour.ItemState.Underground, treasure.state);
        Hold(-200, 0, 0.5f);
        Hold(0, -200, 1.4f);
        Host.Run(2f);
        Assert.Equal(ItemBehaviour.ItemState.InBag, treasure.state);
        Assert.Single(BagController.Instance._itemsInBag);
        Assert.Equal(0.1f, Host.FindByPath("HUD/Bag/fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Single(BagController.Instance._itemsInBag);
        Assert.Equal("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", BagController.Instance._itemsInBag[0].iteminside.GuidForObject.ItemGUIDString);

        // A full bag: the next treasure dug out stays where it fell.
        for (int i = 1; i < BagController.Instance.Total; i++) BagController.Instance.PlaceToBag("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", false);
        Assert.False(BagController.Instance.IsEnoughSpace());
        Hold(0, -200, 0.3f);
        Host.Run(2f);
        var second = System.Array.Find(Object.FindObjectsOfType<ItemBehaviour>(), i => i.state != ItemBehaviour.ItemState.InBag);
        Assert.Equal(ItemBehaviour.ItemState.Free, second.state);
        Assert.Equal(10, BagController.Instance._itemsInBag.Count);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void StandingAtTheSellerFillsTheSellBarThenSellsTheBagForGoldByPrice()
    {
        StartAndPlay();
        for (int i = 0; i < 2; i++) BagController.Instance.PlaceToBag("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", false);
        Hold(-200, 0, 3f);
        Assert.True(Host.FindByPath("HUD/SellBar").activeSelf);
        Assert.Equal(2, BagController.Instance._itemsInBag.Count);
        Host.Run(8f);
        Assert.Empty(BagController.Instance._itemsInBag);
        Assert.Equal(500 + 2 * 40, MoneyController.Instance.Money);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GoldAndCrystalsCountUpOnTheHudAndKeepTheirBalancesOverAReload()
    {
        StartAndPlay();
        MoneyController.Instance.AddMoney(100);
        CrystalController.Instance.AddCrystals(3);
        Host.Frame();
        int shown = int.Parse(Text("HUD/Gold"));
        Assert.InRange(shown, 500, 599);
        Host.Run(3f);
        Assert.Equal("600", Text("HUD/Gold"));
        Assert.Equal("9", Text("HUD/Crystals"));

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Equal(600, MoneyController.Instance.Money);
        Assert.Equal(9, CrystalController.Instance.Crystals);
        Assert.Equal("600", Text("HUD/Gold"));
        Assert.Empty(Host.Errors);
    }
}
