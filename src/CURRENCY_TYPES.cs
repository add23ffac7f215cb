/// <summary>
/// Currency names compared with BuyAbleItem.Currency (DonatWindowElement).
/// </summary>
public static class CURRENCY_TYPES
{
    public const BuyAbleItem.CurrencyType Gold = BuyAbleItem.CurrencyType.Gold;
}
