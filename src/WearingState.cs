/*
 * Older name for the wear states: an item that the player does not have is NotSold.
 */
public static class WearingState
{
    public const WearState NotExist = WearState.NotSold;
}
