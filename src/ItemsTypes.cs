/// <summary>
/// Kind of a saved world item (DBDateItem.ItemType, stored as int). ItemBehaviour.Save writes
/// COLLECTION and USEABLE, ItemsController.LoadIfPossible reads SIMPLE and USEABLE_FREE, so those
/// pairs share their value.
/// </summary>
public enum ItemsTypes
{
    SIMPLE = 0,
    ACHIEVEMENT = 1,
    USEABLE_FREE = 2,
    COLLECTION = SIMPLE,
    USEABLE = USEABLE_FREE
}
