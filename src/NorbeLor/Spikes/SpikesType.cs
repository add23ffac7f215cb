/*
 * Four sides in clockwise order, with top fixed at 0.
 */
namespace NorbeLor.Spikes
{
    public enum SpikesType
    {
        top = 0,
        right,
        down,
        left
    }
}
