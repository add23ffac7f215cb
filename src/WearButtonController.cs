/*
 * Older name for the wear states of the shop button: a Free item is one not yet owned, NotSold.
 */
public static class WearButtonController
{
    public static class WearShopState
    {
        public const WearState Free = WearState.NotSold;
    }
}
