/// <summary>
/// What a map block holds.
/// </summary>
public enum ContainObjectType
{
    None = 0,
    Item,
    Stone,
    CircleStone,
    AdminStone,
    UndigableStone,
    Spike
}
