/*
 * The special offers, used as the level of the SPECIAL_ACTION record. WEEK is the weekly offer;
 * its number follows SaveController's ACTION_WELCOME/ACTION_WEEK pair (5400, 5401).
 */
public enum SpecialActionType
{
    WEEK = 1
}
