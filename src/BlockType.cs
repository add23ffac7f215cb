/// <summary>
/// Kind of a saved map cell (DBDataUBlock.BlockType, stored as an int; 0 is a filled block).
/// </summary>
public enum BlockType
{
    FILLED = 0,
    EMPTY = 1
}
