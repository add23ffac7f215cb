/// <summary>
/// Kind of a useable item placed on the map (DBDataUseableItem.Type, stored as int).
/// </summary>
public enum UseableItemsTypes
{
    BEACON = 0
}
