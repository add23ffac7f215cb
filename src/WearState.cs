/*
 * Ownership of a wearable, saved by name in WearController's list. NotOwned and LOCK are other
 * names the code uses for an item that is not owned yet, so they share NotSold's value.
 */
public enum WearState
{
    NotSold,
    Sold,
    Used,
    NotOwned = NotSold,
    LOCK = NotSold
}
