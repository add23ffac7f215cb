/// <summary>
/// Components that react to a purchase; BuyAbleItem.Bought calls OnBuy with its default.
/// </summary>
public interface IBuyAble
{
    void OnBuy(bool onlyInventory = true);
}
