using System;

/// <summary>
/// Thrown by InventoryItemsController.BuyItem when the price cannot be paid.
/// </summary>
public class NotEnoughMoneyException : Exception
{
    public BuyAbleItem.CurrencyType currency;
    public int price;
}
