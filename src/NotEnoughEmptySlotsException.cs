using System;

/// <summary>
/// Thrown by InventoryItemsController when no inventory or chest slot is free.
/// </summary>
public class NotEnoughEmptySlotsException : Exception
{
}
