/// <summary>
/// What a worn item changes (BuffEntry.buff); BuffController sums the values per type.
/// </summary>
public enum BuffType
{
    NONE = 0,
    SCAN_BALLS,
    SCAN_CRYSTALS,
    LIGHT,
    FOOD_DEG,
    RUN_SPEED,
    FLY_IMMORTALITY,
    TNT_AND_STONE_IMMORTALITY,
    MORE_GOLD_FOR_ITEM_CELL,
    SCARE_ENEMY,
    BAG_MAX,
    TNT_PRICE,
    ENERGY_DEG
}
