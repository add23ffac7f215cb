/*
 * The action a world button runs on tap (see WorldButton.OnClick); WorldButtonSettings gives each
 * its text and icon.
 */
public enum WorldButtonsTypes
{
    SELL,
    SHOP,
    ROLL,
    COLLECTIONS,
    PORTAL_SETPART,
    ACHIEVEMENTS,
    COMICSES,
    DAILY,
    TOP_CHEST,
    UNDERGROUND_CHEST,
    LOCATION_TASK_HOLE,
    GATE,
    TUNNEL
}
