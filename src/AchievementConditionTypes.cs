/*
 * Kinds of gameplay events an achievement stage can count. Stored by value in the achievement
 * prefabs' conditions.
 */
public enum AchievementConditionTypes
{
    APP_MARK,
    BEACONS_AT_THE_SAME_TIME,
    BUY_ITEM_SHOP,
    COME_TO_HOME_WITH_LOW_ENERGY,
    DIG_CELL,
    DIG_ITEM,
    DROP_STONE,
    ENEMY_GO_OUT_BY_LIGHT,
    FBLOGIN,
    FBSHARE,
    GET_DAILY_BONUS,
    GET_MONEY,
    GO_AWAY_FROM_ENEMY,
    LOOK_FOR_BIRD,
    MISK_EAT,
    PUT_ON_WEAR,
    USE_ITEM
}
