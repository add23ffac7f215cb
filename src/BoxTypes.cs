/// <summary>
/// Kind of a box (DBDataBox.type, stored as int). It selects the box sprites in ChestController
/// and the loot in UseableItemController; the values come from the saved boxes and the inspector.
/// </summary>
public enum BoxTypes
{
}
