/*
 * Parameter ids (DBParametrData.paramid) of world records, matching SaveController's BONUS_DATA
 * and BONUS_ITEMS_1.
 */
public enum WorldEntityType
{
    DailyBonusDate = SaveController.BONUS_DATA,
    DailyBonusItem1 = SaveController.BONUS_ITEMS_1
}
