/*
 * Parameter ids of DBParametrData records, given as enum values.
 * SPECIAL_ACTION is the special offers' record (SaveController.ACTIONS_DATA); the kind of offer
 * (SpecialActionType) is the record's level.
 */
public enum ParametrType
{
    SPECIAL_ACTION = SaveController.ACTIONS_DATA
}
