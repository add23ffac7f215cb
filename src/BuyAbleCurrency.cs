/// <summary>
/// Currency names compared with BuyAbleItem.Currency (UniversalAlertWindow).
/// </summary>
public static class BuyAbleCurrency
{
    public const BuyAbleItem.CurrencyType Gold = BuyAbleItem.CurrencyType.Gold;
}
