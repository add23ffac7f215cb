/// <summary>
/// A currency the shop can take a price in (MoneyController, CrystalController).
/// </summary>
public interface ICurrencyController
{
    bool CanBuy(int value);

    void Buy(int value);
}
